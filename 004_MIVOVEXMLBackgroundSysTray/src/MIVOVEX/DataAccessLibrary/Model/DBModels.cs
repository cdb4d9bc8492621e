namespace MIVOVEX.DataAccessLibrary.Model
{
    /// <summary>
    /// One row of the PreferencesSettings table. Id is 0 when the row is not stored yet.
    /// </summary>
    public class PreferencesTable
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// One row of the HotKeySettings table; Name is the HotKeyActionID name, IntValue the Keys
    /// value and StrValue its name.
    /// </summary>
    public class HotKeyTable
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int KeyboardModifier { get; set; }
        public int IntValue { get; set; }
        public string StrValue { get; set; }
    }

    /// <summary>
    /// One video profile of the VideoSettings table; flags are 1 for enabled, InputRange is
    /// 0 auto, 1 full, 2 limited.
    /// </summary>
    public class VideoSettingsTable
    {
        public int isActive { get; set; }
        public int ContrastEnhancementEnabled { get; set; }
        public float ContrastEnhancementValue { get; set; }
        public int StandardColorCorrectionEnabled { get; set; }
        public float StandardColorCorrectionBrighntess { get; set; }
        public float StandardColorCorrectionContrast { get; set; }
        public float StandardColorCorrectionHue { get; set; }
        public float StandardColorCorrectionSaturation { get; set; }
        public int TotalColorCorrectionEnabled { get; set; }
        public float TotalColorCorrectionRed { get; set; }
        public float TotalColorCorrectionGreen { get; set; }
        public float TotalColorCorrectionBlue { get; set; }
        public float TotalColorCorrectionCyan { get; set; }
        public float TotalColorCorrectionMagenta { get; set; }
        public float TotalColorCorrectionYellow { get; set; }
        public int SharpnessEnabled { get; set; }
        public float SharpnessValue { get; set; }
        public int SkinToneEnhancementEnabled { get; set; }
        public float SkinToneEnhancementValue { get; set; }
        public int NoiseReductionEnabled { get; set; }
        public float NoiseReductionValue { get; set; }
        public int FilmModeDetectionEnabled { get; set; }
        public int InputRange { get; set; }
    }

    /// <summary>
    /// One row of the UpdateSetting table, keyed by Type and NewVersion.
    /// </summary>
    public class UpdateModel
    {
        public string NewVersion { get; set; }
        public string CurrentVersion { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string ReleaseDate { get; set; }
        public string ShortDescription { get; set; }
        public string FullDescription { get; set; }
        public string DownloadURL { get; set; }
        public int ShowNotification { get; set; }
        public int IsCurrent { get; set; }
    }

    /// <summary>
    /// Values of the int state flags of a capture settings row.
    /// </summary>
    public enum ActiveState
    {
        Inactive = 0,
        Active = 1
    }

    /// <summary>
    /// One capture (recording/streaming) profile of the CaptureSettings table; flags hold
    /// ActiveState values, FPS an IXROREL.CommonLibrary.Model.Capture.FPS value, AudioBitrate kbit/s.
    /// </summary>
    public class CaptureSettingsTable
    {
        public int IsActive { get; set; }
        public int EnableMouse { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int EnableStreaming { get; set; }
        public int FPS { get; set; }
        public int Bitrate { get; set; }
        public int EnableScreenCapture { get; set; }
        public int EnableAudioCapture { get; set; }
        public string StreamURL { get; set; }
        public string FolderPath { get; set; }
        public string FileName { get; set; }
        public int AudioBitrate { get; set; }
    }

    /// <summary>
    /// One row of the AgsGameInfo table read by the Detection library; TitleName and GameJson are
    /// stored encrypted (DBProtection.DataProtection).
    /// </summary>
    public class AGSGameInfoModel
    {
        public int TitleId { get; set; }
        public string TitleName { get; set; }
        public int Status { get; set; }
        public string GameJson { get; set; }
    }
}
