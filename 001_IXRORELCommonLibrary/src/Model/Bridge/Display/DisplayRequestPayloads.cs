/*
 * Defines the request and result shapes for display settings. Each set-request class derives from
 * BaseDisplaySetMode and fixes its DisplayPayloadType in a parameterless constructor. That
 * constructor passes null as the device id, so the caller must assign DeviceId (or DeviceIds for
 * refresh rate) before the request is sent. The enums give the outcome codes and the numeric
 * orientation and scaling values the payloads carry. The remaining classes group per-display data
 * such as colour features, new positions, collage layouts and identify labels.
 */
using System;
using System.Collections.Generic;
using IXROREL.CommonLibrary.Model.Display;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    /// <summary>
    /// Outcome code of a display setting request; Ok is 0.
    /// </summary>
    public enum Result
    {
        Ok = 0,
        Fail = 1,
        /// <summary>
        /// Success is an alias of Ok, so both names have the value 0 and compare equal; code may
        /// test either one.
        /// </summary>
        Success = Ok
    }

    /// <summary>
    /// Rotation of a display, numbered as the display configuration rotation (1 = none).
    /// </summary>
    public enum DisplayOrientation
    {
        /// <summary>
        /// Numbering starts at 1, so a default-initialized DisplayOrientation (0) matches no named
        /// member and must be set before use.
        /// </summary>
        Landscape = 1,
        Portrait = 2,
        LandscapeFlipped = 3,
        PortraitFlipped = 4
    }

    /// <summary>
    /// Scaling of a display, numbered as the display configuration scaling.
    /// </summary>
    public enum DisplayScaling
    {
        /// <summary>
        /// As with orientation, 0 is not a named scaling; an unset Scale field in a request holds
        /// 0, not Identity.
        /// </summary>
        Identity = 1,
        Centered = 2,
        Stretched = 3,
        AspectRatio = 4,
        CustomScaling = 5
    }

    /// <summary>
    /// Colour features of one display as shown to the app.
    /// </summary>
    [Serializable]
    public class DisplayColorFeatureData
    {
        /// <summary>
        /// The Supported flags say whether a feature exists on the display, while
        /// YCbCrEnablePreference and LACEValue hold its current state.
        /// </summary>
        public bool HueSaturationSupported { get; set; }
        public bool YCbCrSupport { get; set; }
        public bool YCbCrEnablePreference { get; set; }
        public bool ColorAccuracySupported { get; set; }
        public bool LACESupported { get; set; }
        public bool LACEValue { get; set; }
    }

    /// <summary>
    /// Moves the display named by DisplayName so that its desktop origin becomes XPos, YPos.
    /// </summary>
    [Serializable]
    public class DisplaySetNewPosition
    {
        /// <summary>Display UID.</summary>
        public string DisplayName { get; set; }
        public int XPos { get; set; }
        public int YPos { get; set; }
    }

    [Serializable]
    public class DisplaySetNewPositionPayload
    {
        /// <summary>
        /// All moved displays travel in one list, so a whole new layout is sent in one request
        /// rather than one display at a time.
        /// </summary>
        public List<DisplaySetNewPosition> NewPositions { get; set; }
    }

    /// <summary>
    /// One display to label with its number (Identify_Monitors).
    /// </summary>
    [Serializable]
    public class IdentifyDisplaysItem
    {
        /// <summary>
        /// TargetID names the display on the adapter given by AdapterId, and MonitorNum is the
        /// number it is labelled with.
        /// </summary>
        public string TargetID { get; set; }
        public int MonitorNum { get; set; }
        public LUIDPayload AdapterId { get; set; }
    }

    [Serializable]
    public class CollageModePayload
    {
        public CollageType CollageType { get; set; }
        public List<CollageChildInfo> ChildInfo { get; set; }
        public CollageBezelInfo BezelInfo { get; set; }
    }

    [Serializable]
    public class CollageMonitorDeviceNamePayload
    {
        /// <summary>
        /// Names the monitors of a collage by device name instead of by child info, for the given
        /// CollageType.
        /// </summary>
        public CollageType CollageType { get; set; }
        public List<string> MonitorDeviceNames { get; set; }
    }

    /// <summary>
    /// Read from the Get_All_InitializationFeatures request; the tray reads none of its fields.
    /// </summary>
    [Serializable]
    public class BezelRegistry
    {
    }

    [Serializable]
    public class DisplaySetColorElement
    {
        /// <summary>
        /// Brightness and contrast each carry separate red, green and blue values.
        /// </summary>
        public DisplayColorElements BrightnessDisplayColorElements { get; set; }
        public DisplayColorElements ContrastDisplayColorElements { get; set; }
    }

    [Serializable]
    public class DisplaySetModeResolutionPayload : BaseDisplaySetMode
    {
        public DisplaySetModeResolutionPayload() : base(DisplayPayloadType.Resolution, null) { }
        public int Width { get; set; }
        public int Height { get; set; }
        public int RefreshRate { get; set; }
    }

    [Serializable]
    public class DisplaySetModeRefreshRatePayload : BaseDisplaySetMode
    {
        public DisplaySetModeRefreshRatePayload() : base(DisplayPayloadType.RefreshRate, null) { }
        /// <summary>
        /// DeviceIds lets one request name several displays, while the inherited DeviceId stays
        /// null unless it is set as well.
        /// </summary>
        public IEnumerable<string> DeviceIds { get; set; }
        public int RefreshRate { get; set; }
        public bool Interlaced { get; set; }
    }

    [Serializable]
    public class DisplaySetModeOrientationPayload : BaseDisplaySetMode
    {
        public DisplaySetModeOrientationPayload() : base(DisplayPayloadType.Orientation, null) { }
        public DisplayOrientation Orientation { get; set; }
    }

    [Serializable]
    public class DisplaySetScalingPayload : BaseDisplaySetMode
    {
        public DisplaySetScalingPayload() : base(DisplayPayloadType.Scaling, null) { }
        public DisplayScaling Scale { get; set; }
    }

    [Serializable]
    public class DisplaySetColorPayload : BaseDisplaySetMode
    {
        /// <summary>
        /// Type is Brightness even though the element also carries contrast, so a handler that
        /// dispatches on Type treats both kinds of change as a Brightness request.
        /// </summary>
        public DisplaySetColorPayload() : base(DisplayPayloadType.Brightness, null) { }
        public DisplaySetColorElement Element { get; set; }
    }

    [Serializable]
    public class DisplayHueSaturationPayload : BaseDisplaySetMode
    {
        public DisplayHueSaturationPayload() : base(DisplayPayloadType.HueSaturation, null) { }
        public float Hue { get; set; }
        public float Saturation { get; set; }
    }

    [Serializable]
    public class DisplayYCbCrPayload : BaseDisplaySetMode
    {
        public DisplayYCbCrPayload() : base(DisplayPayloadType.YCbCr, null) { }
        public bool YCbCr { get; set; }
    }

    [Serializable]
    public class DisplayColorAccuracyPayload : BaseDisplaySetMode
    {
        public DisplayColorAccuracyPayload() : base(DisplayPayloadType.ColorAccuracy, null) { }
        public bool ColorAccuracy { get; set; }
    }

    [Serializable]
    public class DisplayHueSaturationColorGamutPayload : BaseDisplaySetMode
    {
        /// <summary>
        /// The separate HueSaturationColorGamut type lets a handler tell this request from
        /// DisplayHueSaturationPayload, which has no gamut level.
        /// </summary>
        public DisplayHueSaturationColorGamutPayload() : base(DisplayPayloadType.HueSaturationColorGamut, null) { }
        public float Hue { get; set; }
        public float Saturation { get; set; }
        public int GamutExpansionLevel { get; set; }
    }

    [Serializable]
    public class DisplaySetAdaptiveSyncPayload : BaseDisplaySetMode
    {
        public DisplaySetAdaptiveSyncPayload() : base(DisplayPayloadType.AdpativeSync, null) { }
        /// <summary>
        /// Values turns adaptive sync on (true) or off (false) for the display named by DeviceId.
        /// </summary>
        public bool Values { get; set; }
    }

    [Serializable]
    public class DisplaySetDisplayProcessingPayload : BaseDisplaySetMode
    {
        public DisplaySetDisplayProcessingPayload() : base(DisplayPayloadType.DisplayProcessing, null) { }
        public bool Enable { get; set; }
    }

    [Serializable]
    public class DisplaySetQuantizationRangePayload : BaseDisplaySetMode
    {
        public DisplaySetQuantizationRangePayload() : base(DisplayPayloadType.QuantizationRange, null) { }
        /// <summary>
        /// Because QRange.Default is 0, a request whose Range is never assigned sends Default.
        /// </summary>
        public QRange Range { get; set; }
    }

    [Serializable]
    public class DisplaySetAspectRatioPayload : BaseDisplaySetMode
    {
        public DisplaySetAspectRatioPayload() : base(DisplayPayloadType.AspectRatio, null) { }
        public AspectRatioFlags Value { get; set; }
    }

    [Serializable]
    public class DisplayColorFormatPayload : BaseDisplaySetMode
    {
        public DisplayColorFormatPayload() : base(DisplayPayloadType.ColorFormat, null) { }
        /// <summary>
        /// Colour format and colour depth are separate request types, so each override can be sent
        /// on its own without the other.
        /// </summary>
        public OverrideOutputEncoding ColorFormat { get; set; }
    }

    [Serializable]
    public class DisplayColorDepthPayload : BaseDisplaySetMode
    {
        public DisplayColorDepthPayload() : base(DisplayPayloadType.ColorDepth, null) { }
        public OverrideOutputBPC ColorDepth { get; set; }
    }
}
