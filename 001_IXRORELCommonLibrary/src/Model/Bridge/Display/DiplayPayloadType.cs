/*
 * Display setting categories, numbered 0 to 16 in declaration order.
 */
namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    /// <summary>
    /// The display payload type enum
    /// </summary>
    public enum DiplayPayloadType
    {
        Resolution,
        RefreshRate,
        Orientation,
        Scaling,
        Brightness,
        Contrast,
        HueSaturation,
        YCbCr,
        Generic,
        AdpativeSync,
        DisplayProcessing,
        QuantizationRange,
        AspectRatio,
        ColorAccuracy,
        CustomScaling,
        /// <summary>
        /// Numbers follow position, so inserting a member earlier shifts every later value, such as
        /// AdpativeSyncHighFPS at 15.
        /// </summary>
        AdpativeSyncHighFPS,
        AdpativeSyncLowFPS
    }
}
