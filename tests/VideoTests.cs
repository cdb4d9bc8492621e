/*
 * Sends video bridge commands through TrayRequest.Send, either as typed payloads serialized to
 * JSON or as raw JSON strings passed unchanged. Setting tests then read the value back with
 * RegistryService.ReadHKLM under "MediaKeys", and other tests read the result through another
 * request, such as Video_GetMediaFeatures or Video_IsAutoProcessingEnabled.
 */
using IXROREL.CommonLibrary.Model.Bridge;
using MIVOVEX.ML.BackgroundSysTray;
using MIVOVEX.ML.BackgroundSysTray.Display;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Video jobs: media features from the simulated driver's feature bits, settings written to the
    /// driver's "MediaKeys" registry values (Mono's registry under MONO_REGISTRY_PATH).
    /// </summary>
    public class VideoTests
    {
        [Fact]
        public void MediaFeaturesAreTheDriversFeatureBits()
        {
            var result = (MediaFeaturesPayload)TrayRequest.Send(BridgeCommand.Video_GetMediaFeatures).Result;

            // The last assertion shows that gamut compression and expansion are reported absent,
            // not that every bit is set.
            Assert.True(result.Features.FaceModeDetection && result.Features.Denoise && result.Features.StandardColorCorrection);
            Assert.True(result.Features.Sharpness && result.Features.SkinToneEnhancement && result.Features.AutoContrastEnhancement);
            Assert.False(result.Features.GamutCompression || result.Features.GamutExpansion);
        }

        [Fact]
        public void AllSettingsAreAppliedAndReadBack()
        {
            // The readback checks only hue and sharpness of the values sent in one request.
            var all = new AllVideoSettings { SCC = new VideoStandardColorCorrectionPayload(true, -20, 2, 90.5f, 0.5f), Sharpness = new VideoSharpnessPayload(true, 10) };

            Assert.True(((VideoResultPayload)TrayRequest.Send(BridgeCommand.Video_AllSettings, all).Result).Success);
            var settings = ((MediaFeaturesPayload)TrayRequest.Send(BridgeCommand.Video_GetMediaFeatures).Result).Settings;
            Assert.Equal(90.5f, settings.SCC.Hue);
            Assert.Equal(10f, settings.Sharpness.Value);
        }

        // Float-encoded values are the IEEE-754 bits of the float (e.g. 30f = 0x41F00000).
        [Theory]
        [InlineData(BridgeCommand.Video_SCC, "{\"bEnabled\":false,\"Brightness\":0,\"Contrast\":1,\"Hue\":0,\"Saturation\":1}", "ProcAmpApplyAlways", 0)]
        [InlineData(BridgeCommand.Video_TCC, "{\"bEnabled\":true,\"Red\":100,\"Green\":1,\"Blue\":1,\"Cyan\":1,\"Magenta\":1,\"Yellow\":1}", "SatFactorRed", 100)]
        [InlineData(BridgeCommand.Video_Sharpness, "{\"bEnabled\":true,\"Value\":30}", "SharpnessFactor", 1106247680)]
        [InlineData(BridgeCommand.Video_SkinToneEnhancement, "{\"bEnabled\":true,\"Value\":7}", "SkinTone", 7)]
        [InlineData(BridgeCommand.Video_NoiseReduction, "{\"bEnabled\":true,\"Value\":20}", "NoiseReductionFactor", 1101004800)]
        [InlineData(BridgeCommand.Video_ContrastEnhancement, "{\"bEnabled\":true,\"Value\":8}", "AceLevel", 8)]
        [InlineData(BridgeCommand.Video_FilmModeDetection, "{\"bEnabled\":false}", "EnableFMD", 0)]
        [InlineData(BridgeCommand.Video_InputRange, "{\"InputRange\":2}", "InputYUVRange", 2)]
        [InlineData(BridgeCommand.Video_SplitScreen, "true", "SplitDemoPara", 32)]
        public void SettingWritesItsMediaKey(BridgeCommand command, string payload, string mediaKey, int expected)
        {
            // Each JSON string is sent as request_payload unchanged. Float-valued keys compare
            // with their bits, so noise reduction 20f is 0x41A00000, which is 1101004800.
            Assert.True(((VideoResultPayload)TrayRequest.Send(command, payload).Result).Success);
            Assert.Equal(expected, RegistryService.ReadHKLM("MediaKeys", mediaKey));
        }

        [Theory]
        [InlineData(BridgeCommand.Video_Sharpness, "{\"bEnabled\":true,\"Value\":65}")]
        [InlineData(BridgeCommand.Video_SCC, "{\"bEnabled\":true,\"Brightness\":0,\"Contrast\":1,\"Hue\":200,\"Saturation\":1}")]
        [InlineData(BridgeCommand.Video_TCC, null)]
        public void OutOfRangeOrMissingValueFails(BridgeCommand command, string payload)
        {
            // The TCC row has a null payload, so the request carries no request_payload at all.
            Assert.False(((VideoResultPayload)TrayRequest.Send(command, payload).Result).Success);
        }

        [Fact]
        public void MissingMediaKeyReadsAsDefault()
        {
            // The expected 1.0f equals the second constructor argument, read for a value name that
            // isn't in the registry.
            Assert.Equal(1.0f, new ColorData(0.0f, 1.0f, 0.0f, 10.0f, 0.01f, "NoSuchMediaKey", true).Get());
        }

        [Fact]
        public void AdapterIsPresentOnceDisplaysAreEnumerated()
        {
            // Displays are enumerated before the adapter status is requested.
            DisplayManager.EnumDisplayDevicesAsync(false);

            Assert.True((bool)TrayRequest.Send(BridgeCommand.Video_IntelAdapterStatus).Result);
        }

        [Fact]
        public void AutoProcessingFollowsTheUserVideoSetting()
        {
            // Both values are set in turn, so the reply has to follow a change each way.
            foreach (bool enabled in new[] { true, false })
            {
                RegistryService.EnableAutoEnhancePlayback(enabled);
                Assert.Equal(enabled, (bool)TrayRequest.Send(BridgeCommand.Video_IsAutoProcessingEnabled).Result);
            }
        }
    }
}
