/*
 * Identifies a driver setting to apply, from None at 0 to AsyncCompute at 7. The values are
 * implicit, so inserting a member shifts every later number.
 */
namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    public enum ApplyDriverSettings
    {
        None,
        PixelScaling,
        AdaptiveTessellation,
        AdaptiveSync, //// CFPS
        AdaptiveSyncHighFPS,    //// VRR-High FPS
        AdaptiveSyncLowFPS, //// VRR-Low FPS
        CFPS,
        AsyncCompute,
    }
}
