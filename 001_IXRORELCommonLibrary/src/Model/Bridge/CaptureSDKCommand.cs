/*
 * Two capture commands. START and StartDVR are aliases with the value of START_STREAMING, 0.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum CaptureSDKCommand
    {
        START_STREAMING = 0,
        STOP_STREAMING = 1,
        START = START_STREAMING,
        StartDVR = START_STREAMING
    }
}
