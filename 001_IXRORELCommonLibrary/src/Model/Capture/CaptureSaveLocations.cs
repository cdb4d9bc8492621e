/*
 * Capture destinations: Desktop is 0 and Stream is 1.
 */
namespace IXROREL.CommonLibrary.Model.Capture
{

    public enum CaptureSaveLocations
    {
        Desktop = 0,
        Stream
    }
}
