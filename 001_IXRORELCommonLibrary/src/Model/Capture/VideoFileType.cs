/*
 * Video container types. Default is an alias equal to MP4, which is 1.
 */
namespace IXROREL.CommonLibrary.Model.Capture
{
    public enum VideoFileType
    {
        FLV = 0,
        MP4 = 1,
        Default = MP4,
    }
}
