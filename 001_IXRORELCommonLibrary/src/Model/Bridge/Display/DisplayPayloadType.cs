/*
 * Enumerates kinds of display payload and declares IDisplayPayload, which pairs a Type with a
 * DeviceId string. The later names, such as Mode, Hue and ColorGamut, are aliases of earlier
 * members. The AdaptiveSync names are likewise equal to the Adpative-spelled members, so either
 * spelling gives the same value.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    public enum DisplayPayloadType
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
        AdpativeSyncHighFPS,
        AdpativeSyncLowFPS,
        HueSaturationColorGamut,
        ColorFormat,
        ColorDepth,
        Mode = Resolution,
        Hue = HueSaturation,
        ColorGamut = HueSaturationColorGamut,
        AdaptiveSync = AdpativeSync,
        AdaptiveSyncHighFps = AdpativeSyncHighFPS,
        AdaptiveSyncLowFps = AdpativeSyncLowFPS,
    }

    public interface IDisplayPayload
    {
        DisplayPayloadType Type { get; }

        string DeviceId { get; }
    }
}
