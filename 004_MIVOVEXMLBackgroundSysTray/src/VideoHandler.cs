/*
 * Answers video requests with a new VideoInterface in every method, so this class keeps no state
 * between calls and each call reads or writes what VideoInterface reports at that moment.
 * GetMediaFeatures copies each feature's supported flag and current values into one
 * AllVideoSettings and adds the platform's media capability list. Each single-feature setter
 * writes the enable flag first, then writes the values only when enabled, and judges success by
 * reading those values back. SetAllVideoSettings parses JSON into AllVideoSettings, runs the
 * setter of each section present in a fixed order, and combines their results.
 */
using System;
using System.Threading.Tasks;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using MIVOVEX.ML.BackgroundSysTray.SystemInformationHandler;
using Newtonsoft.Json;

namespace MIVOVEX.ML.BackgroundSysTray
{
    /// <summary>
    /// Video requests: the media features the driver supports with the current values, and the
    /// settings of a video profile applied through VideoInterface. A setter succeeds when the value
    /// reads back as given (VideoInterface drops out-of-range values); a missing payload fails.
    /// </summary>
    public static class VideoHandler
    {
        /// <summary>
        /// All work is synchronous, and Task.FromResult only wraps the finished payload. Film mode
        /// detection reports just its supported flag and input range just its value, so neither has
        /// a flag-and-value pair like the other features.
        /// </summary>
        public static async Task<MediaFeaturesPayload> GetMediaFeatures()
        {
            VideoInterface video = new VideoInterface();
            // Every feature payload reads from the same VideoInterface. The supported flag comes
            // first, then the current values: four for SCC and six for TCC.
            MediaFeaturesPayload payload = new MediaFeaturesPayload
            {
                Features = PlatformCapability.GetMediaCapability(),
                Settings = new AllVideoSettings
                {
                    ContrastEnhancement = new VideoContrastEnhancementPayload(video.ContrastEnhancementSupported, video.ContrastEnhancement),
                    SCC = new VideoStandardColorCorrectionPayload(video.StandardColorCorrectionSupported, video.Brightness, video.Contrast, video.Hue, video.Saturation),
                    TCC = new VideoTotalColorCorrectionPayload(video.TotalColorCorrectionSupported, video.Red, video.Green, video.Blue, video.Cyan, video.Magenta, video.Yellow),
                    Sharpness = new VideoSharpnessPayload(video.SharpnessSupported, video.Sharpness),
                    SkinTone = new VideoSkinToneEnhancementPayload(video.SkinToneEnhancementSupported, video.SkinToneEnhancement),
                    NoiseReduction = new VideoNoiseReductionPayload(video.NoiseReductionSupported, video.NoiseReduction),
                    FilmModeDetection = new VideoFilmModeDetectionPayload(video.FilmModeDetectionSupported),
                    InputRange = new VideoInputRangePayload(video.InputRangeValue),
                },
            };
            return await Task.FromResult(payload);
        }

        /// <summary>
        /// Applies every setting present in the AllVideoSettings JSON; succeeds when all of them do.
        /// </summary>
        public static async Task<VideoResultPayload> SetAllVideoSettings(string allSettingsJson)
        {
            // Success starts false and becomes true only when the JSON gives a non-null object.
            // For example, the literal null fails, while {} succeeds without running any setter
            // because every section is null.
            bool success = false;
            try
            {
                AllVideoSettings settings = JsonConvert.DeserializeObject<AllVideoSettings>(allSettingsJson);
                success = settings != null;
                // The &= operator keeps a false once one setter fails. Its right side is still
                // evaluated, so every present section is applied even after an earlier failure.
                // The ?. guards skip everything when settings is null.
                if (settings?.SCC != null)
                {
                    success &= SetSCC(settings.SCC).Success;
                }
                if (settings?.TCC != null)
                {
                    success &= SetTCC(settings.TCC).Success;
                }
                if (settings?.ContrastEnhancement != null)
                {
                    success &= SetContrastEnhancement(settings.ContrastEnhancement).Success;
                }
                if (settings?.Sharpness != null)
                {
                    success &= SetSharpness(settings.Sharpness).Success;
                }
                if (settings?.SkinTone != null)
                {
                    success &= SetSkinToneEnhancement(settings.SkinTone).Success;
                }
                if (settings?.NoiseReduction != null)
                {
                    success &= SetNoiseReduction(settings.NoiseReduction).Success;
                }
                // Film mode detection cannot turn the result false, because its setter succeeds
                // whenever a payload is present.
                if (settings?.FilmModeDetection != null)
                {
                    success &= SetFilmModeDetection(settings.FilmModeDetection).Success;
                }
                if (settings?.InputRange != null)
                {
                    success &= SetInputRange(settings.InputRange).Success;
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON and any exception thrown by a setter end up here. The whole
                // request then fails, but settings applied before the throw are not undone.
                LoggingServices.Instance.WriteLine<VideoInterface>("SetAllVideoSettings. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                success = false;
            }
            return await Task.FromResult(new VideoResultPayload { Success = success });
        }

        /// <summary>
        /// Unlike the other setters, this one always passes the values to VideoInterface.SetSCC,
        /// even when the payload is disabled. A disabled payload then succeeds without comparing
        /// anything. Example: an enabled payload with Brightness 50 succeeds only if Brightness
        /// reads back as 50 and Contrast, Hue and Saturation also match.
        /// </summary>
        public static VideoResultPayload SetSCC(VideoStandardColorCorrectionPayload payload)
        {
            if (payload == null)
            {
                return Result(false);
            }
            VideoInterface video = new VideoInterface();
            video.StandardColorCorrectionSupported = payload.bEnabled;
            video.SetSCC(payload);
            return Result(!payload.bEnabled || (video.Brightness == payload.Brightness && video.Contrast == payload.Contrast && video.Hue == payload.Hue && video.Saturation == payload.Saturation));
        }

        /// <summary>
        /// When enabled, the six colour channels are written one at a time and every one must read
        /// back unchanged. A disabled payload only clears the flag and succeeds without touching
        /// the channels.
        /// </summary>
        public static VideoResultPayload SetTCC(VideoTotalColorCorrectionPayload payload)
        {
            if (payload == null)
            {
                return Result(false);
            }
            VideoInterface video = new VideoInterface();
            video.TotalColorCorrectionSupported = payload.bEnabled;
            if (payload.bEnabled)
            {
                video.Red = payload.Red;
                video.Green = payload.Green;
                video.Blue = payload.Blue;
                video.Cyan = payload.Cyan;
                video.Magenta = payload.Magenta;
                video.Yellow = payload.Yellow;
                return Result(video.Red == payload.Red && video.Green == payload.Green && video.Blue == payload.Blue
                    && video.Cyan == payload.Cyan && video.Magenta == payload.Magenta && video.Yellow == payload.Yellow);
            }
            return Result(true);
        }

        /// <summary>
        /// Example: an enabled payload with Value 3 succeeds only when ContrastEnhancement then
        /// reads 3. A disabled payload succeeds regardless of the value, because that value is
        /// never written.
        /// </summary>
        public static VideoResultPayload SetContrastEnhancement(VideoValuePayload payload)
        {
            if (payload == null)
            {
                return Result(false);
            }
            VideoInterface video = new VideoInterface();
            video.ContrastEnhancementSupported = payload.bEnabled;
            if (payload.bEnabled)
            {
                video.ContrastEnhancement = payload.Value;
            }
            return Result(!payload.bEnabled || video.ContrastEnhancement == payload.Value);
        }

        /// <summary>
        /// Follows the same flag-then-value read-back as SetContrastEnhancement, applied to
        /// Sharpness.
        /// </summary>
        public static VideoResultPayload SetSharpness(VideoValuePayload payload)
        {
            if (payload == null)
            {
                return Result(false);
            }
            VideoInterface video = new VideoInterface();
            video.SharpnessSupported = payload.bEnabled;
            if (payload.bEnabled)
            {
                video.Sharpness = payload.Value;
            }
            return Result(!payload.bEnabled || video.Sharpness == payload.Value);
        }

        /// <summary>
        /// Follows the same flag-then-value read-back, applied to SkinToneEnhancement.
        /// </summary>
        public static VideoResultPayload SetSkinToneEnhancement(VideoValuePayload payload)
        {
            if (payload == null)
            {
                return Result(false);
            }
            VideoInterface video = new VideoInterface();
            video.SkinToneEnhancementSupported = payload.bEnabled;
            if (payload.bEnabled)
            {
                video.SkinToneEnhancement = payload.Value;
            }
            return Result(!payload.bEnabled || video.SkinToneEnhancement == payload.Value);
        }

        /// <summary>
        /// Follows the same flag-then-value read-back, applied to NoiseReduction.
        /// </summary>
        public static VideoResultPayload SetNoiseReduction(VideoValuePayload payload)
        {
            if (payload == null)
            {
                return Result(false);
            }
            VideoInterface video = new VideoInterface();
            video.NoiseReductionSupported = payload.bEnabled;
            if (payload.bEnabled)
            {
                video.NoiseReduction = payload.Value;
            }
            return Result(!payload.bEnabled || video.NoiseReduction == payload.Value);
        }

        /// <summary>
        /// Only the flag is written, and it is not read back, so any payload that is present
        /// succeeds.
        /// </summary>
        public static VideoResultPayload SetFilmModeDetection(VideoFilmModeDetectionPayload payload)
        {
            if (payload == null)
            {
                return Result(false);
            }
            new VideoInterface().FilmModeDetectionSupported = payload.bEnabled;
            return Result(true);
        }

        /// <summary>
        /// Input range has no enable flag, so the value is always written and success depends only
        /// on reading it back.
        /// </summary>
        public static VideoResultPayload SetInputRange(VideoInputRangePayload payload)
        {
            if (payload == null)
            {
                return Result(false);
            }
            VideoInterface video = new VideoInterface();
            video.InputRangeValue = payload.InputRange;
            return Result(video.InputRangeValue == payload.InputRange);
        }

        /// <summary>
        /// Builds the reply for every single-feature setter. A null payload reaches this method as
        /// false before any VideoInterface is created.
        /// </summary>
        private static VideoResultPayload Result(bool success)
        {
            return new VideoResultPayload { Success = success };
        }
    }
}
