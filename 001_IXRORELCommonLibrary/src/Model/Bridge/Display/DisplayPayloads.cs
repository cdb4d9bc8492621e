using System;
using System.Collections.Generic;
using IXROREL.CommonLibrary.Model.Display;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    /// <summary>
    /// One display as listed to the app; DeviceId is the id later display requests target.
    /// </summary>
    [Serializable]
    public class DisplayPayload
    {
        public string DeviceId { get; set; }
        public string DisplayName { get; set; }
        public string OSDeviceName { get; set; }
        public DCVideoOutputTechnology ConnectorType { get; set; }
        public bool IntelAdapter { get; set; }
        public bool Active { get; set; }
        public bool Primary { get; set; }
        public int XPos { get; set; }
        public int YPos { get; set; }
        public string OperationMode { get; set; }
        public DisplayModePayload CurrentMode { get; set; }
        public DisplayModePayload OptimalMode { get; set; }
        public List<DisplayModePayload> Modes { get; set; }
    }

    /// <summary>
    /// One display mode; Scaling and Orientation hold the display configuration values, and
    /// SupportedScaling the scaling choices of the mode as flags.
    /// </summary>
    [Serializable]
    public class DisplayModePayload
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int RefreshRate { get; set; }
        public bool Interlaced { get; set; }
        public bool IsCustom { get; set; }
        public int Scaling { get; set; }
        public int Orientation { get; set; }
        public int SupportedScaling { get; set; }
    }

    [Serializable]
    public class DisplayPayloadCollection
    {
        public List<DisplayPayload> DisplayPayloads { get; set; }
    }

    /// <summary>
    /// Result of a display request: Result is the status code (0 means done), Success the outcome.
    /// </summary>
    [Serializable]
    public class DisplayResultPayload
    {
        public int Result { get; set; }

        public bool Success { get; set; }
    }

    /// <summary>
    /// Base of the display set requests: the kind of request and the display it targets.
    /// </summary>
    [Serializable]
    public class BaseDisplaySetMode : IDisplayPayload
    {
        public BaseDisplaySetMode(DisplayPayloadType type, string deviceName)
        {
            this.Type = type;
            this.DeviceId = deviceName;
        }

        public DisplayPayloadType Type { get; set; }

        public string DeviceId { get; set; }
    }

    /// <summary>
    /// Types of the display information (EDID) request and answer.
    /// </summary>
    public static class DisplayEDIDPayload
    {
        [Serializable]
        public class DisplayEDIDRequestPayload
        {
            public bool ForceEnumeration { get; set; }
        }

        [Serializable]
        public class DisplayEDIDPayloadCollection
        {
            public List<GeneralInformation> DisplayEDIDPayloads { get; set; }
        }

        public enum DisplayType
        {
            Digital,
            Analog
        }

        [Serializable]
        public class GeneralInformation
        {
            public int DisplayId { get; set; }
            public bool IntelAdapter { get; set; }
            public DCVideoOutputTechnology ConnectorType { get; set; }
            public string FullEDID { get; set; }
            public string SerialNo { get; set; }
            public DisplayType DisplayType { get; set; }
            public bool DDC2Protocol { get; set; }
            public double Gamma { get; set; }
            public double HorizontalSize { get; set; }
            public double VerticalSize { get; set; }
            public bool DPMSStandby_Supported { get; set; }
            public bool DPMSSuspend_Supported { get; set; }
            public bool DPMSActiveOff_Supported { get; set; }
            public string DisplayName { get; set; }
            public AdaptiveSyncInfo AdaptiveSyncInfo { get; set; }
            public List<SupportedMode> SupportedModes { get; set; }
            public HDCPConstants HDCPEnabled { get; set; }
        }

        [Serializable]
        public class SupportedMode
        {
            public int Width { get; set; }
            public int Height { get; set; }
            public int RefreshRate { get; set; }
            public SCAN_LINE_ORDER bInterlaced { get; set; }
        }

        [Serializable]
        public class AdaptiveSyncInfo
        {
            public bool Supported { get; set; }
            public int MaxRefreshRate { get; set; }
            public int MinRefreshRate { get; set; }
        }
    }
}
