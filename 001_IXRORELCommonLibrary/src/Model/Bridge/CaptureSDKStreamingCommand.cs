/*
 * Streaming commands with fixed values 0 through 3 for start, stop, pause and resume.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum CaptureSDKStreamingCommand
    {
        Start = 0,
        Stop = 1,
        Pause = 2,
        Resume = 3
    }
}
