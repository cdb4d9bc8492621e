/*
 * Keeps video colour and enhancement settings in step with values under the "MediaKeys" registry
 * key. Each ColorData holds one slider's value and range. It loads its current value from the
 * registry when it is built, and it writes back on every accepted Set, optionally through a
 * float-to-integer encoding. VideoColor builds one ColorData per setting with fixed defaults and
 * ranges. VideoFeatures keeps a bit mask of supported features, seeded from the platform query,
 * and its toggles also write enable flags to the registry. VideoInterface exposes both through
 * static instances, so every VideoInterface object reads and changes the same state.
 */
using System;
using System.Linq;
using IXROREL.CommonLibrary.Model.Settings;
using IXROREL.CommonLibrary.Logging;
using Microsoft.Win32;
using IXROREL.CommonLibrary.Model.Bridge;
using vSettings = IXROREL.CommonLibrary.Model.Settings.VideoSettings;

namespace MIVOVEX.ML.BackgroundSysTray
{
    /// <summary>
    /// Holds one slider's current value plus the range and step the UI uses. ColorData hands out
    /// this same instance from GetData, so any change made through it is shared.
    /// </summary>
    public class ColorSettings
    {
        public float Value;         // current user value
        public float Default;       // Factory Default Value
        public float Min;           // Minimum value for the slider
        public float Max;           // Maximum value for the slider
        public float Steps;         // Steps to increase/decrease
    }

    public class ColorData
    {
        /// <summary>
        /// When true, values go through DataTypeConversion.Float2Hex on write and Hex2Float on
        /// read. When false, the float is truncated to a plain integer. Settings with fractional
        /// steps such as Hue use true.
        /// </summary>
        private bool _float2hex;
        private ColorSettings _colorSetting = new ColorSettings();
        /// <summary>
        /// Registry value name under "MediaKeys". When it is empty, Set updates only the in-memory
        /// value and skips the write.
        /// </summary>
        private string _regKeyName = string.Empty;
        /// <summary>
        /// The arguments are stored first, then ReadReg overwrites Value. After construction Value
        /// holds the registry value, or Default if the value is absent; curData survives only when
        /// the read throws.
        /// </summary>
        public ColorData(float curData, float defData, float minData, float maxData, float stepsData, string regString, bool convert2Hex = false)
        {
            _colorSetting.Value = curData;
            _colorSetting.Default = defData;
            _colorSetting.Min = minData;
            _colorSetting.Max = maxData;
            _colorSetting.Steps = stepsData;
            _regKeyName = regString;
            _float2hex = convert2Hex;
            ReadReg();
        }

        /// <summary>
        /// The bounds are inclusive, and out-of-range input is dropped with no write and no error.
        /// For example, for Hue (-180 to 180) Set(200) changes nothing, while Set(180) is stored
        /// and written.
        /// </summary>
        public void Set(float colorVal)
        {
            if (colorVal < _colorSetting.Min || colorVal > _colorSetting.Max)
            {
                return;  // Invalid range
            }

            // The cached value is updated before the registry write, so Get returns the new value
            // even if the write below throws.
            _colorSetting.Value = colorVal;

            try
            {
                if (!String.IsNullOrEmpty(_regKeyName))
                {

                    // Without conversion the float is truncated toward zero, so 160.7 is stored as
                    // 160.
                    int value = (int)colorVal;
                    if (true == _float2hex)
                    {
                        value = global::IXROREL.CommonLibrary.Util.DataTypeConversion.Float2Hex(colorVal);
                    }
                    RegistryService.WriteHKLM("MediaKeys", _regKeyName, value, RegistryValueKind.DWord);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so the caller cannot tell that the registry
                // write was lost.
                LoggingServices.Instance.WriteLine<ColorData>("Set. Exception:" + e.Message + e.InnerException,LogLevel.Error);
            }
        }

        /// <summary>
        /// Returns the cached value only; it does not read the registry again.
        /// </summary>
        public float Get() { return _colorSetting.Value; }

        /// <summary>
        /// Reads the registry value, decodes it according to _float2hex, caches it and returns it.
        /// If an exception occurs, the previous cached value is returned unchanged.
        /// </summary>
        public float ReadReg()
        {

            try
            {

                object floatValue = RegistryService.ReadHKLM("MediaKeys", _regKeyName);
                if (floatValue != null)
                {
                    if (true == _float2hex)
                    {
                          // Hex2Float is the read-side counterpart of the Float2Hex encoding used
                          // in Set, so a value written by Set reads back as the same float.
                          floatValue = global::IXROREL.CommonLibrary.Util.DataTypeConversion.Hex2Float((int)floatValue);
                          _colorSetting.Value = (float)floatValue;
                    }
                    else
                    {
                          // The unboxing cast needs the stored object to be an int. Any other type
                          // throws, and the catch below leaves Value as it was.
                          _colorSetting.Value = (int)floatValue;

                    }
                }
                else
                {
                    // A missing value resets to Default, e.g. Saturation reads back as 1.0.
                    _colorSetting.Value = _colorSetting.Default;
                }

            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<ColorData>("ReadReg. Exception:" + e.Message + e.InnerException,LogLevel.Error);
            }
            return _colorSetting.Value;
        }

        /// <summary>
        /// Returns the live ColorSettings instance, not a copy. Assigning to its fields bypasses
        /// the range check in Set and writes nothing to the registry.
        /// </summary>
        public ColorSettings GetData()
        {
            return _colorSetting;
        }
    }

    /// <summary>
    /// Every field's construction triggers a registry read. The arguments are, in order: current
    /// value, default, minimum, maximum, step, registry name and encode flag.
    /// </summary>
    public class VideoColor
    {
        /// <summary>
        /// Hue, saturation, contrast and brightness use fractional steps, so they are stored
        /// through the float encoding.
        /// </summary>
        public ColorData Hue = new ColorData(0.0f, 0.0f, -180.0f, 180.0f, 0.1f, "ProcAmpHue", true);
        public ColorData Saturation = new ColorData(1.0f, 1.0f, 0.0f, 10.0f, 0.01f, "ProcAmpSaturation", true);
        public ColorData Contrast = new ColorData(1.0f, 1.0f, 0.0f, 10.0f, 0.01f, "ProcAmpContrast", true);
        public ColorData Brightness = new ColorData(0.0f, 0.0f, -100.0f, 100.0f, 0.1f, "ProcAmpBrightness", true);
        /// <summary>
        /// The six colour saturation factors are whole numbers from 0 to 255, stored as plain
        /// integers.
        /// </summary>
        public ColorData Red = new ColorData(160.0f, 160.0f, 0.0f, 255.0f, 1.0f, "SatFactorRed", false);
        public ColorData Green = new ColorData(160.0f, 160.0f, 0.0f, 255.0f, 1.0f, "SatFactorGreen", false);
        public ColorData Blue = new ColorData(160.0f, 160.0f, 0.0f, 255.0f, 1.0f, "SatFactorBlue", false);
        public ColorData Yellow = new ColorData(160.0f, 160.0f, 0.0f, 255.0f, 1.0f, "SatFactorYellow", false);
        public ColorData Cyan = new ColorData(160.0f, 160.0f, 0.0f, 255.0f, 1.0f, "SatFactorCyan", false);
        public ColorData Magenta = new ColorData(160.0f, 160.0f, 0.0f, 255.0f, 1.0f, "SatFactorMagenta", false);
        /// <summary>
        /// Sharpness and noise reduction move in whole steps but are still stored through the float
        /// encoding, so their registry values are not plain integers.
        /// </summary>
        public ColorData Sharpness = new ColorData(44.0f, 44.0f, 0.0f, 64.0f, 1.0f, "SharpnessFactor", true);
        public ColorData SkinTone = new ColorData(3.0f, 3.0f, 0.0f, 9.0f, 1.0f, "SkinTone", false);
        public ColorData NoiseReduction = new ColorData(0.0f, 0.0f, 0.0f, 64.0f, 1.0f, "NoiseReductionFactor", true);
        public ColorData ContrastEnhancement = new ColorData(5.0f, 5.0f, 0.0f, 9.0f, 1.0f, "AceLevel", false);
    }

    public class VideoFeatures
    {
        /// <summary>
        /// Fallback mask used when the platform query throws or reports zero.
        /// </summary>
        private const uint DefaultVideoFeatures = VideoSettings.cSupportedFeatures_FMD |
                                                  VideoSettings.cSupportedFeatures_NRFMD |
                                                  VideoSettings.cSupportedFeatures_ACE | VideoSettings.cSupportedFeatures_STE;
        /// <summary>
        /// TCC has no VideoSettings constant here, so this bit is tested and toggled directly.
        /// </summary>
        private const uint SupportedFeaturesTCC = 128;
        /// <summary>
        /// The feature mask. Each *Supported setter changes one bit and saves only that feature's
        /// own flag; the mask itself is never written back.
        /// </summary>
        private uint _featureSupported;
        /// <summary>
        /// Starts at Full and is never read from the registry, so the getter reports Full until a
        /// value is set in this process.
        /// </summary>
        private VideoInputRangeEnum _inputRangeValue = VideoInputRangeEnum.Full;

        /// <summary>
        /// Queries the platform once. Any exception is logged, and a zero or failed result falls
        /// back to DefaultVideoFeatures.
        /// </summary>
        public VideoFeatures()
        {
            try
            {

                if (0 == _featureSupported)
                {
                    _featureSupported = SystemInformationHandler.PlatformCapability.GetSupportedVideoFeatures();
                }

            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<VideoFeatures>("VideoFeatures. Video feature issue:" + e.Message+e.InnerException, LogLevel.Error);
            }

            // For example, if the platform reports 0, the mask becomes FMD | NRFMD | ACE | STE,
            // and only the getters testing those bits return true.
            if (0 == _featureSupported)
            {
                _featureSupported = DefaultVideoFeatures;
            }
        }

        /// <summary>
        /// All the toggles follow the same pattern: the getter tests a bit in the in-memory mask
        /// only, and the setter flips that bit and writes 1 or 0 to its own registry value.
        /// </summary>
        public bool ProcampSupported
        {
            get { return (_featureSupported & VideoSettings.cSupportedFeatures_ProcAmp) != 0; }
            set
            {
                if (value) { _featureSupported |= VideoSettings.cSupportedFeatures_ProcAmp; }
                else { _featureSupported &= ~VideoSettings.cSupportedFeatures_ProcAmp; }
                Save("ProcAmpApplyAlways", value);
            }
        }

        /// <summary>
        /// Limited writes only InputYUVRangeApplyAlways = 0 and leaves InputYUVRange untouched. Any
        /// other value writes the flag as 1 together with the enum's integer value.
        /// </summary>
        public VideoInputRangeEnum InputRangeValue
        {
            get { return _inputRangeValue; }

            set
            {
                _inputRangeValue = value;
                if (VideoInputRangeEnum.Limited == value)
                {
                    Save("InputYUVRangeApplyAlways", false);
                }
                else
                {
                    Save("InputYUVRangeApplyAlways", true);
                    Save("InputYUVRange", (int)_inputRangeValue);
                }
            }
        }

        /// <summary>
        /// Uses the raw SupportedFeaturesTCC bit, persisted as "EnableTCC".
        /// </summary>
        public bool TCCSupported
        {
            get { return (_featureSupported & SupportedFeaturesTCC) != 0; }

            set
            {
                if (value) { _featureSupported |= SupportedFeaturesTCC; }
                else { _featureSupported &= ~SupportedFeaturesTCC; }
                Save("EnableTCC", value);
            }
        }

        public bool SharpnessSupported
        {
            get { return (_featureSupported & VideoSettings.cSupportedFeatures_Sharpness) != 0; }
            set
            {
                if (value) { _featureSupported |= VideoSettings.cSupportedFeatures_Sharpness; }
                else { _featureSupported &= ~VideoSettings.cSupportedFeatures_Sharpness; }
                Save("SharpnessEnabledAlways", value);
            }
        }

        public bool STESupported
        {
            get { return (_featureSupported & VideoSettings.cSupportedFeatures_STE) != 0; }

            set
            {
                if (value) { _featureSupported |= VideoSettings.cSupportedFeatures_STE; }
                else { _featureSupported &= ~VideoSettings.cSupportedFeatures_STE; }
                Save("EnableSTE", value);
            }
        }

        public bool NoiseReductionSupported
        {
            get { return (_featureSupported & VideoSettings.cSupportedFeatures_NRFMD) != 0; }
            set
            {
                if (value) { _featureSupported |= VideoSettings.cSupportedFeatures_NRFMD; }
                else { _featureSupported &= ~VideoSettings.cSupportedFeatures_NRFMD; }
                Save("NoiseReductionEnabledAlways", value);
            }
        }

        public bool ACESupported
        {
            get { return (_featureSupported & VideoSettings.cSupportedFeatures_ACE) != 0; }

            set
            {
                if (value)
                { _featureSupported |= VideoSettings.cSupportedFeatures_ACE; }
                else
                { _featureSupported &= ~VideoSettings.cSupportedFeatures_ACE; }
                Save("EnableACE", value);
            }
        }
        public bool FMDSupported
        {
            get { return (_featureSupported & VideoSettings.cSupportedFeatures_FMD) != 0; }

            set
            {
                if (value) { _featureSupported |= VideoSettings.cSupportedFeatures_FMD;}
                else { _featureSupported &= ~VideoSettings.cSupportedFeatures_FMD; }
                Save("EnableFMD", value);
            }
        }

        /// <summary>
        /// Stores a bool as DWord 1 or 0 under "MediaKeys". There is no try/catch here, so registry
        /// errors reach whoever assigned the property.
        /// </summary>
        private void Save(string regKeyName, bool enable)
        {
            RegistryService.WriteHKLM("MediaKeys", regKeyName, enable ? 1 : 0, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Integer variant, used to persist enum values such as the input range.
        /// </summary>
        private void Save(string regKeyName, int uRegVal)
        {
            RegistryService.WriteHKLM("MediaKeys", regKeyName, uRegVal, RegistryValueKind.DWord);
        }

    }

    /// <summary>
    /// Both fields are static. They are created once, when the type is first used, and shared by
    /// every instance, so the registry is read only at that point.
    /// </summary>
    public class VideoInterface
    {
        /// <summary>
        /// Building VideoColor reads all fourteen registry values in one step.
        /// </summary>
        static VideoColor _videoColor = new VideoColor();
        static VideoFeatures _videoFeatures = new VideoFeatures();

        /// <summary>
        /// Maps to the ProcAmp bit of the shared feature mask.
        /// </summary>
        public bool StandardColorCorrectionSupported
        {
            get { return _videoFeatures.ProcampSupported; }
            set { _videoFeatures.ProcampSupported = value; }
        }
        /// <summary>
        /// The *Data properties return the live ColorSettings for a slider's range and step. The
        /// plain float properties below go through ColorData.Get and Set, which range-check the
        /// value and write the registry.
        /// </summary>
        public ColorSettings BrighnessData
        {
            get { return _videoColor.Brightness.GetData(); }

        }

        public ColorSettings ContrastData
        {
            get { return _videoColor.Contrast.GetData(); }
        }

        public ColorSettings HueData
        {
            get { return _videoColor.Hue.GetData(); }

        }
        public ColorSettings SaturationData
        {
            get { return _videoColor.Saturation.GetData(); }

        }

        public float Brightness
        {
            get { return _videoColor.Brightness.Get(); }
            set { _videoColor.Brightness.Set(value); }
        }

        public float Contrast
        {
            get { return _videoColor.Contrast.Get(); }
            set { _videoColor.Contrast.Set(value); }
        }

        public float Hue
        {
            get { return _videoColor.Hue.Get(); }
            set { _videoColor.Hue.Set(value); }
        }

        public float Saturation
        {
            get { return _videoColor.Saturation.Get(); }
            set { _videoColor.Saturation.Set(value); }
        }

        public VideoInputRangeEnum InputRangeValue
        {
            get { return _videoFeatures.InputRangeValue; }
            set { _videoFeatures.InputRangeValue = value; }
        }
        /// <summary>
        /// Maps to the TCC bit (SupportedFeaturesTCC) of VideoFeatures.
        /// </summary>
        public bool TotalColorCorrectionSupported
        {
            get { return _videoFeatures.TCCSupported; }
            set { _videoFeatures.TCCSupported = value; }
        }

        public float Red
        {
            get { return _videoColor.Red.Get(); }
            set { _videoColor.Red.Set(value); }
        }

        public float Cyan
        {
            get { return _videoColor.Cyan.Get(); }
            set { _videoColor.Cyan.Set(value); }
        }

        public float Magenta
        {
            get { return _videoColor.Magenta.Get(); }
            set { _videoColor.Magenta.Set(value); }
        }

        public float Yellow
        {
            get { return _videoColor.Yellow.Get(); }
            set { _videoColor.Yellow.Set(value); }
        }

        public float Blue
        {
            get { return _videoColor.Blue.Get(); }
            set { _videoColor.Blue.Set(value); }
        }

        public float Green
        {
            get { return _videoColor.Green.Get(); }
            set { _videoColor.Green.Set(value); }
        }

        public ColorSettings RedData
        {
            get { return _videoColor.Red.GetData(); }

        }

        public ColorSettings CyanData
        {
            get { return _videoColor.Cyan.GetData(); }

        }

        public ColorSettings MagentaData
        {
            get { return _videoColor.Magenta.GetData(); }

        }
        public ColorSettings YellowData
        {
            get { return _videoColor.Yellow.GetData(); }

        }
        public ColorSettings BlueData
        {
            get { return _videoColor.Blue.GetData(); }

        }

        public ColorSettings GreenData
        {
            get { return _videoColor.Green.GetData(); }

        }
        public bool SharpnessSupported
        {
            get { return _videoFeatures.SharpnessSupported; }
            set { _videoFeatures.SharpnessSupported = value; }
        }

        public ColorSettings SharpnessData
        {
            get { return _videoColor.Sharpness.GetData(); }

        }

        public float Sharpness
        {
            get {return _videoColor.Sharpness.Get(); }
            set { _videoColor.Sharpness.Set(value); }
        }

        /// <summary>
        /// Maps to the STE bit.
        /// </summary>
        public bool SkinToneEnhancementSupported
        {
            get { return _videoFeatures.STESupported; }
            set { _videoFeatures.STESupported = value; }
        }

        public float SkinToneEnhancement
        {
            get { return _videoColor.SkinTone.Get(); }
            set { _videoColor.SkinTone.Set(value); }
        }

        public ColorSettings SkinToneEnhancementData
        {
            get { return _videoColor.SkinTone.GetData(); }
        }

        public bool NoiseReductionSupported
        {
            get { return _videoFeatures.NoiseReductionSupported; }
            set { _videoFeatures.NoiseReductionSupported = value; }
        }
        public float NoiseReduction
        {
            get { return _videoColor.NoiseReduction.Get(); }
            set { _videoColor.NoiseReduction.Set(value); }
        }

        public ColorSettings NoiseReductionData
        {
            get { return _videoColor.NoiseReduction.GetData(); }
        }

        /// <summary>
        /// Maps to the ACE bit.
        /// </summary>
        public bool ContrastEnhancementSupported
        {
            get { return _videoFeatures.ACESupported; }
            set { _videoFeatures.ACESupported = value; }
        }
        public float ContrastEnhancement
        {
            get { return _videoColor.ContrastEnhancement.Get(); }
            set { _videoColor.ContrastEnhancement.Set(value); }
        }

        public ColorSettings ContrastEnhancementData
        {
            get { return _videoColor.ContrastEnhancement.GetData(); }
        }
        /// <summary>
        /// Only an on/off flag; there is no slider value for this feature.
        /// </summary>
        public bool FilmModeDetectionSupported
        {
            get { return _videoFeatures.FMDSupported; }
            set { _videoFeatures.FMDSupported = value; }
        }

        /// <summary>
        /// Applies a standard colour correction payload. A null payload is logged and then rejected
        /// with ArgumentNullException.
        /// </summary>
        public void SetSCC(VideoStandardColorCorrectionPayload setSCC)
        {
            if (null == setSCC)
            {
                LoggingServices.Instance.WriteLine<VideoStandardColorCorrectionPayload>("SetSCC. Null", LogLevel.Error);
                throw new ArgumentNullException("setSCC");
            }

            // Only an enabled payload sets the ProcAmp bit and pushes the four values through
            // ColorData.Set, with range checks and encoding. A disabled payload leaves the bit and
            // the cached values as they were.
            if (setSCC.bEnabled)
            {
                StandardColorCorrectionSupported = setSCC.bEnabled;
                Brightness = setSCC.Brightness;
                Contrast = setSCC.Contrast;
                Hue = setSCC.Hue;
                Saturation = setSCC.Saturation;
            }
            else
            {
                setSCC.bEnabled = false;
            }

            // Runs in both branches. When enabled, the four values were already written,
            // range-checked and encoded, by the Set calls above; when disabled, only this bit is written.
            RegistryService.WriteHKLM("MediaKeys", "ProcAmpApplyAlways", StandardColorCorrectionSupported, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Enabling writes 32 to SplitDemoPara and disabling writes 0. SplitDemoPos is written as 1
        /// in both cases.
        /// </summary>
        public void SplitScreenPreview(bool bEnable)
        {
            uint preview = 0;

            if (bEnable)
            {
                preview = 32;
            }

            RegistryService.WriteHKLM("MediaKeys", "SplitDemoPara", preview, RegistryValueKind.DWord);
            RegistryService.WriteHKLM("MediaKeys", "SplitDemoPos", 1, RegistryValueKind.DWord);

        }
    }
}
