// Stand-in for Windows.Storage.StorageFile and NameCollisionOption: a file of the file system.
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Storage
{
    public enum NameCollisionOption { ReplaceExisting = 1 }

    public sealed class StorageFile
    {
        public string Path { get; }

        public string Name => System.IO.Path.GetFileName(Path);

        private StorageFile(string path) { Path = path; }

        /// <summary>The file at an existing path; FileNotFoundException otherwise.</summary>
        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path)
        {
            return new AsyncOperation<StorageFile>(Task.Run(() =>
            {
                if (!File.Exists(path))
                    throw new FileNotFoundException("The file does not exist.", path);
                return new StorageFile(System.IO.Path.GetFullPath(path));
            }));
        }

        /// <summary>Copies the file into the folder under the name; an existing file is replaced only with ReplaceExisting.</summary>
        public IAsyncOperation<StorageFile> CopyAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            return new AsyncOperation<StorageFile>(Task.Run(() =>
            {
                var target = System.IO.Path.Combine(destinationFolder.Path, desiredNewName);
                File.Copy(Path, target, option == NameCollisionOption.ReplaceExisting);
                return new StorageFile(target);
            }));
        }

        /// <summary>Moves the file into the folder under the name; an existing file is replaced only with ReplaceExisting.</summary>
        public IAsyncAction MoveAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            return new AsyncAction(Task.Run(() =>
            {
                var target = System.IO.Path.Combine(destinationFolder.Path, desiredNewName);
                if (option == NameCollisionOption.ReplaceExisting && File.Exists(target) && target != Path)
                    File.Delete(target);
                File.Move(Path, target);
            }));
        }

        public IAsyncAction DeleteAsync()
        {
            return new AsyncAction(Task.Run(() =>
            {
                if (!File.Exists(Path))
                    throw new FileNotFoundException("The file does not exist.", Path);
                File.Delete(Path);
            }));
        }
    }
}
