/*
 * Serializable records of one graphics adapter as the driver layer reports it: identity strings,
 * its LUID, product and core family, pipe count, GOP version, and a nested video-memory record.
 * VideoMemoryInfo pairs each memory size with a flag. The adapter record starts with its own empty
 * VideoMemoryInfo, so the nested object is never null until something replaces it.
 */
using System;
using IXROREL.CommonLibrary.Model.System;
using MIVOVEX.ML.BackgroundSysTray;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    /// <summary>
    /// One graphics adapter as the driver layer reports it (EscapeCall.GetGraphicsAdapters).
    /// </summary>
    [Serializable]
    public class GraphicsAdapterInfoPayload
    {
        public GFX_PRODUCT_FAMILY ProductFamily { get; set; }
        public string DeviceID { get; set; }
        public string VendorID { get; set; }
        public string RevisionID { get; set; }
        public string AdapterName { get; set; }
        public string AdapterPath { get; set; }
        public LUID AdapterID { get; set; }
        public VideoMemoryInfo VideoMemoryInfo { get; set; } = new VideoMemoryInfo();
        /// <summary>
        /// CorePowerManager.GetAllInitializationFeatures keeps only the adapters where this flag is
        /// true.
        /// </summary>
        public bool bIntelAdapter { get; set; }
        public uint MaxSupportedPipes { get; set; }
        public string GfxGOPVersion { get; set; }
        public CoreFamily GenCoreFamily { get; set; }
    }

    [Serializable]
    public class VideoMemoryInfo
    {
        public bool IsSharedVidMemoryInMB { get; set; }
        public bool IsDedicatedVidMemoryinMB { get; set; }
        public double SharedVidMemorySize { get; set; }
        public double DedicatedVidMemorySize { get; set; }
    }
}
