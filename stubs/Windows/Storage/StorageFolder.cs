// Stand-in for Windows.Storage.StorageFolder: a folder of the file system.
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Storage
{
    public sealed class StorageFolder
    {
        public string Path { get; }

        public StorageFolder(string path) { Path = path; }

        /// <summary>The folder at an existing path; FileNotFoundException otherwise.</summary>
        public static IAsyncOperation<StorageFolder> GetFolderFromPathAsync(string path)
        {
            return new AsyncOperation<StorageFolder>(Task.Run(() =>
            {
                if (!Directory.Exists(path))
                    throw new FileNotFoundException("The folder does not exist.", path);
                return new StorageFolder(System.IO.Path.GetFullPath(path));
            }));
        }

        /// <summary>Deletes the folder with all it holds.</summary>
        public IAsyncAction DeleteAsync()
        {
            return new AsyncAction(Task.Run(() => Directory.Delete(Path, true)));
        }
    }
}
