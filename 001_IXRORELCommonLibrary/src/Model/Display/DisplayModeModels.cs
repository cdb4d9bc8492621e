using System;

namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// Result of a display mode or driver display call; zero is success under both spellings.
    /// </summary>
    public enum DispModeError
    {
        NO_ERROR = 0,
        GENERAL_ERR = 1,
        PARAMETERS_INVALID = 2,
        UNSUCCESSFUL = 3,
        ALREADY_ENABLED = 4,
        NO_MATCHING_TIMING_AVAILABLE = 5,
        Success = NO_ERROR,
        Failed = GENERAL_ERR,
        BadParam = PARAMETERS_INVALID
    }

    /// <summary>
    /// HDMI RGB quantization range (numbered as the driver's AVI infoframe value).
    /// </summary>
    public enum QRange
    {
        Default = 0,
        Limited = 1,
        Full = 2
    }

    /// <summary>
    /// Custom scaling operations. SetCustomScaling applies the X/Y values (ToggleOn),
    /// DisableCustomScaling switches custom scaling off (ToggleOff), EnableCustomScaling switches it
    /// on without new values.
    /// </summary>
    public enum ScalingOps
    {
        ToggleOn = 0,
        ToggleOff = 1,
        EnableCustomScaling = 2,
        SetCustomScaling = ToggleOn,
        DisableCustomScaling = ToggleOff
    }

    [Serializable]
    public struct DisplayColorElements
    {
        public int lRed;
        public int lGreen;
        public int lBlue;
    }

    /// <summary>
    /// Gamma ramp of one display (Red, Green and Blue tables of usValidEntries entries).
    /// </summary>
    public struct MIVOVEX_Gamma
    {
        public uint[] Red;
        public uint[] Green;
        public uint[] Blue;
        public uint usValidEntries;
        public bool LoadDefault;
    }

    /// <summary>
    /// Colour features the driver reports for one display.
    /// </summary>
    public struct DisplayColorFeatures
    {
        public bool HueSaturationSupported;
        public bool HueSaturationConfigRGB;
        public bool YCbCrSupport;
        public bool YCbCrEnablePreference;
        public bool xvYCCSupport;
        public bool ColorSpaceSupported;
        public bool NarrowGamutSupported;
        public bool NarrowGamutEnabled;
        public bool WideGamutSuported;
        public bool WideGamutEnabled;
        public bool GamutExpansionSupported;
        public bool CustomCSC;
        public bool DisplayLACESupported;
        public MIVOVEX_Gamma GammaData;
    }

    /// <summary>
    /// Colour state kept per display.
    /// </summary>
    public struct DisplayColorData
    {
        public int DisplayID;
        public DisplayColorFeatures ColorFeatures;
        public DisplayColorElements Brightness;
        public DisplayColorElements Contrast;
        public DisplayColorElements Gamma;
        public float Hue;
        public float Saturation;
        public bool YCbCrValue;
        public bool ColorAccuracyValue;
        public bool LACEValue;
    }
}
