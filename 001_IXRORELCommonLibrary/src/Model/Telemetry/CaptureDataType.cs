/*
 * Gathers string keys for capture settings and capture actions as constants. Each value comes from
 * nameof, so the string is exactly the constant's identifier, for example Capture_Titan_Width
 * holds "Capture_Titan_Width". Renaming a constant therefore changes the string it yields, and
 * anything matching on the old text stops matching.
 */
namespace IXROREL.CommonLibrary.Model.Telemetry
{
    public static class CaptureDataType
    {
        public const string Capture_Titan_AudioBitrate = nameof(Capture_Titan_AudioBitrate);
        public const string Capture_Titan_AudioDevice = nameof(Capture_Titan_AudioDevice);
        public const string Capture_Titan_Bitrate = nameof(Capture_Titan_Bitrate);
        public const string Capture_Titan_EnableAudioCapture = nameof(Capture_Titan_EnableAudioCapture);
        public const string Capture_Titan_EnableMouse = nameof(Capture_Titan_EnableMouse);
        public const string Capture_Titan_EnableScreenCapture = nameof(Capture_Titan_EnableScreenCapture);
        public const string Capture_Titan_EnableStreaming = nameof(Capture_Titan_EnableStreaming);
        public const string Capture_Titan_FileName = nameof(Capture_Titan_FileName);
        public const string Capture_Titan_FileType = nameof(Capture_Titan_FileType);
        public const string Capture_Titan_FolderPath = nameof(Capture_Titan_FolderPath);
        /// <summary>
        /// The trailing underscore is part of the value, so this key is "Capture_Titan_FPS_", not
        /// "Capture_Titan_FPS"; the same holds for TypeOfCapture_ and VideoResolution_ below.
        /// </summary>
        public const string Capture_Titan_FPS_ = nameof(Capture_Titan_FPS_);
        public const string Capture_Titan_Height = nameof(Capture_Titan_Height);
        public const string Capture_Titan_ScreenToCapture = nameof(Capture_Titan_ScreenToCapture);
        public const string Capture_Titan_StreamURL = nameof(Capture_Titan_StreamURL);
        public const string Capture_Titan_TypeOfCapture_ = nameof(Capture_Titan_TypeOfCapture_);
        public const string Capture_Titan_VideoResolution_ = nameof(Capture_Titan_VideoResolution_);
        public const string Capture_Titan_Width = nameof(Capture_Titan_Width);
        /// <summary>
        /// From here on the keys name actions rather than Titan settings, and their text has no
        /// Titan segment.
        /// </summary>
        public const string Capture_StartRecording = nameof(Capture_StartRecording);
        public const string Capture_StopRecording = nameof(Capture_StopRecording);
        public const string Capture_StartStreaming = nameof(Capture_StartStreaming);
        public const string Capture_StopStreaming = nameof(Capture_StopStreaming);
        public const string Capture_RestoreToDefaults = nameof(Capture_RestoreToDefaults);
        public const string Capture_CreateProfile = nameof(Capture_CreateProfile);
        /// <summary>
        /// Show and Hide are separate keys, so the two directions of toggling advanced settings can
        /// be told apart.
        /// </summary>
        public const string Capture_AdvancedSettings_Show = nameof(Capture_AdvancedSettings_Show);
        public const string Capture_AdvancedSettings_Hide = nameof(Capture_AdvancedSettings_Hide);

    }
}
