namespace IXROREL.CommonLibrary.Model.Settings
{
    /// <summary>
    /// Bits of the driver's supported media feature word (system information escape),
    /// the same bits as the tray's MEDIA_FEATURE_SUPPORTED; bits 5 (NLAS) and 7 (TCC) have no constant here.
    /// </summary>
    public static class VideoSettings
    {
        public const uint cSupportedFeatures_HVS = 0x1;
        public const uint cSupportedFeatures_FMD = 0x4;
        public const uint cSupportedFeatures_NRFMD = 0x8;
        public const uint cSupportedFeatures_ProcAmp = 0x10;
        public const uint cSupportedFeatures_Sharpness = 0x40;
        public const uint cSupportedFeatures_STE = 0x100;
        public const uint cSupportedFeatures_ACE = 0x200;
        public const uint cSupportedFeatures_IS = 0x400;
        public const uint cSupportedFeatures_GCom = 0x800;
        public const uint cSupportedFeatures_GExp = 0x1000;
    }
}
