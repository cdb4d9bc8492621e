/*
 * Names five file operations, numbered from Copy at 0 to DeleteFolder at 4.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum FileOperations
    {
        Copy = 0,
        Move,
        Extract,
        DeleteFile,
        DeleteFolder,
    }
}
