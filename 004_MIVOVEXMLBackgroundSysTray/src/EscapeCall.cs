/*
 * Base of the driver escape interfaces. GetEscapeInterface() probes the driver once with the Gen9
 * escape version query and caches the interface that answered; callers get null when no driver
 * answers. Most members a generation does not override answer NotSupported (or false / empty), which is
 * what the callers treat as "feature absent". Also holds the colour matrices and AVI infoframe
 * constants shared by the generations, and the adapter list used by the PZC-style callers.
 */
namespace MIVOVEX.ML.BackgroundSysTray
{
    using System;
    using System.Collections.Generic;
    using global::IXROREL.CommonLibrary.Logging;
    using global::IXROREL.CommonLibrary.Model.Display;
    using global::IXROREL.CommonLibrary.Model.Power;
    using Newtonsoft.Json;
    using PellaRel.ZALSAREL.CoreLibrary.Driver;
    using NativeAdapterInfo = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.GraphicsAdapterInfoPayload;

    public class EscapeCall : IEscapeInterface
    {
        /// <summary>
        /// Guards both _escapeInterface and _adapters. GetGraphicsAdapters calls GetEscapeInterface
        /// while already holding this lock; C# locks are reentrant on the same thread, so that
        /// nested lock does not block.
        /// </summary>
        private static readonly object _sync = new object();
        /// <summary>
        /// Stays null until a probe succeeds. After a failed probe, every later call builds a new
        /// EscapeCallGen9, probes it again and logs the error again.
        /// </summary>
        private static EscapeCall _escapeInterface;
        /// <summary>
        /// Null until the first GetGraphicsAdapters call. The list object itself is returned, not a
        /// copy, so every caller shares one instance until a refresh assigns a new list. References
        /// taken earlier keep the old list.
        /// </summary>
        private static List<NativeAdapterInfo> _adapters;

        /// <summary>Version pair reported by the driver (DetectHardware).</summary>
        protected CUI_ESC_GET_VERSION_ARGS m_escapeVersion;
        /// <summary>
        /// Keyed by the (charge, plan) pair. In this class nothing adds entries, so the base
        /// getters hand out empty dictionaries unless a subclass fills them.
        /// </summary>
        protected readonly Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> _supportedFeatures = new Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features>();
        protected readonly Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> _enabledFeatures = new Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features>();

        // AVI infoframe: identifies the HDMI/DP AVI payload; the aspect ratio word holds the supported
        // ratios in its high half and the current one in its low half.
        protected internal static readonly Guid CUI_ESC_AVI_INFOFRAME_GUID = new Guid("4a2ee2d0-6c0d-4a47-9a5e-6f4e8c3bd1a7");
        /// <summary>
        /// Example: for an aspect ratio word of 0x00070002, AND with this mask and shift right by
        /// 16 to get the supported set 0x0007.
        /// </summary>
        protected const uint CUI_ESC_AVIFRAME_INFO_PAR_SUPPORTED_VALUES = 0xFFFF0000;
        /// <summary>
        /// For the same word 0x00070002, AND with this mask gives the current ratio 0x0002
        /// directly, with no shift.
        /// </summary>
        protected const uint CUI_ESC_AVIFRAMEINFO_CURRENT_VALUE_MASK = 0x0000FFFF;

        // BT.709 / BT.601 YCbCr <-> RGB and BT.709 RGB -> CIE XYZ (D65).
        protected readonly float[,] YUV_To_RGB_709 = { { 1f, 0f, 1.5748f }, { 1f, -0.1873f, -0.4681f }, { 1f, 1.8556f, 0f } };
        /// <summary>
        /// The first row holds the luma weights, which sum to 1.0 (0.2126 + 0.7152 + 0.0722). The
        /// second row of XYZ_709SOURCEGAMUT repeats them, because CIE Y is the same luma.
        /// </summary>
        protected readonly float[,] RGB_To_YUV_709 = { { 0.2126f, 0.7152f, 0.0722f }, { -0.1146f, -0.3854f, 0.5f }, { 0.5f, -0.4542f, -0.0458f } };
        /// <summary>
        /// Each row yields R, G or B from (Y, Cb, Cr), and the first column of 1 passes Y through
        /// unchanged. Example: Y = 0.5 with Cb = Cr = 0 gives grey 0.5, 0.5, 0.5. A Cr of 0.1 adds
        /// 0.1402 to R.
        /// </summary>
        protected readonly float[,] YUV_To_RGB_601 = { { 1f, 0f, 1.402f }, { 1f, -0.344136f, -0.714136f }, { 1f, 1.772f, 0f } };
        /// <summary>
        /// The rows give X, Y and Z. RGB white (1, 1, 1) sums each row to X = 0.9505, Y = 1.0 and Z
        /// = 1.089, which is the D65 white point.
        /// </summary>
        protected readonly float[,] XYZ_709SOURCEGAMUT = { { 0.4124f, 0.3576f, 0.1805f }, { 0.2126f, 0.7152f, 0.0722f }, { 0.0193f, 0.1192f, 0.9505f } };

        /// <summary>
        /// The escape interface of the installed driver, or null when no driver answers the version
        /// query. Only a successful probe is cached.
        /// </summary>
        public static EscapeCall GetEscapeInterface()
        {
            // Serialises the first probe, so two threads cannot both probe and then overwrite each
            // other's cached result.
            lock (_sync)
            {
                if (_escapeInterface == null)
                {
                    // A fresh Gen9 object is built for each probe attempt. Only an accepted object
                    // is kept.
                    EscapeCallGen9 gen9 = new EscapeCallGen9();
                    // Both tests must pass. A driver that returns Success but reports a version
                    // other than the Gen9 constant is treated as absent.
                    if (gen9.DetectHardware() == NativeMethods.NTStatus.Success && gen9.m_escapeVersion.EscapeVersion == EscapeCallGen9.CUI_ESCAPE_VERSION)
                    {
                        _escapeInterface = gen9;
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<SystrayAppContext>("GetEscapeInterface: no driver answered the escape version query.", LogLevel.Error);
                    }
                }
                // Returns null after a failed probe. Callers must check for null before using the
                // result.
                return _escapeInterface;
            }
        }

        /// <summary>
        /// The display ID is ignored. Every display gets the same cached interface, or null.
        /// </summary>
        public IEscapeInterface GetEscapeInterface(int displayUID) => GetEscapeInterface();

        /// <summary>
        /// The adapter ID is ignored as well, so all adapters share the single probed interface.
        /// </summary>
        public IEscapeInterface GetEscapeInterface(LUID adapterID) => GetEscapeInterface();

        /// <summary>
        /// Graphics adapters present; refresh re-reads them instead of using the list of the last call.
        /// </summary>
        public List<NativeAdapterInfo> GetGraphicsAdapters(bool refresh)
        {
            lock (_sync)
            {
                if (_adapters == null || refresh)
                {
                    // A new empty list is stored before the adapter is read. If
                    // GetAdapterDescription fails, the cache holds an empty list, and calls
                    // without refresh return it without retrying.
                    _adapters = new List<NativeAdapterInfo>();
                    GfxDeviceAdapter.AdapterDescription desc;
                    // Without a driver, sysInfo keeps whatever a new MIVOVEXSystemInformation
                    // holds. The status returned by GetSystemInformation is also discarded.
                    EscapeCall escape = GetEscapeInterface();
                    // Only one adapter description is read, so the list never holds more than one
                    // entry.
                    if (GfxDeviceAdapter.GetAdapterDescription(out desc))
                    {
                        MIVOVEXSystemInformation sysInfo = new MIVOVEXSystemInformation();
                        if (escape != null)
                        {
                            escape.GetSystemInformation(ref sysInfo);
                        }
                        NativeAdapterInfo info = new NativeAdapterInfo();
                        info.AdapterID = desc.AdapterID;
                        info.AdapterName = desc.Name;
                        info.AdapterPath = desc.DevicePath;
                        info.VendorID = desc.VendorID;
                        info.DeviceID = desc.DeviceID;
                        info.RevisionID = desc.RevisionID;
                        // This is an exact string comparison, so a vendor ID written in any other
                        // form gives false.
                        info.bIntelAdapter = desc.VendorID == "8086";
                        // Taken from the Gen9 constant even when no driver answered the probe.
                        info.MaxSupportedPipes = EscapeCallGen9.CUI_ESC_MAX_PATHS;
                        info.ProductFamily = sysInfo.MivovexPlatformInfo.ProductFamily;
                        info.GfxGOPVersion = sysInfo.GOPVersion;
                        // Read from the platform capability handler, not from the driver's system
                        // information.
                        info.GenCoreFamily = SystemInformationHandler.PlatformCapability.GetCoreFamily();
                        // DVMT sizes are in bytes: the pre-allocated (minimum) size is the dedicated
                        // memory, the maximum the shared memory; each in GB from 1 GB up, else in MB.
                        double dedicatedMB = sysInfo.DVMTMemSize.ulMinVidMemSize / 1048576.0;
                        double sharedMB = sysInfo.DVMTMemSize.ulMaxVidMemSize / 1048576.0;
                        // Example: a minimum of 134217728 bytes is 128 MB, which is under 1024, so
                        // the MB flag is true and the size is 128. A maximum of 4294967296 bytes
                        // is 4096 MB, so its flag is false and the size is 4 (GB). Exactly 1024 MB
                        // already counts as 1 GB.
                        info.VideoMemoryInfo.IsDedicatedVidMemoryinMB = dedicatedMB < 1024;
                        info.VideoMemoryInfo.DedicatedVidMemorySize = dedicatedMB < 1024 ? dedicatedMB : dedicatedMB / 1024;
                        info.VideoMemoryInfo.IsSharedVidMemoryInMB = sharedMB < 1024;
                        info.VideoMemoryInfo.SharedVidMemorySize = sharedMB < 1024 ? sharedMB : sharedMB / 1024;
                        _adapters.Add(info);
                    }
                }
                return _adapters;
            }
        }

        /// <summary>
        /// Serialises the same shared list, with the same refresh rules. When no adapter was found,
        /// the result is an empty JSON array.
        /// </summary>
        public string GetGraphicsAdapterData(bool refresh) => JsonConvert.SerializeObject(GetGraphicsAdapters(refresh));

        /// <summary>
        /// Goes through the virtual IsLaceSupported, so a generation's override decides the answer;
        /// the base answers false.
        /// </summary>
        protected bool LACESupported() => IsLaceSupported();

        #region Driver functions (overridden per generation)
        /// <summary>
        /// The base answers NotSupported. The probe only asks the Gen9 subclass, whose override
        /// must also fill m_escapeVersion for the version test to pass.
        /// </summary>
        public virtual NativeMethods.NTStatus DetectHardware() => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus GetDisplayHDMIInfo(UInt32 DisplayId, ref HDMIData data) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus GetDisplayHDCPInfo(UInt32 DisplayId, ref HDCPConstants hDCPEnabled) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus GetSystemInformation(ref MIVOVEXSystemInformation mivovexSystemInfo) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus GetRegistryDWORD(MIVOVEXRegAccess regDword, ref UInt32 retValue) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetRegistryDWORD(MIVOVEXRegAccess regDword, UInt32 value) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus GetRegistryBinary(MIVOVEXRegAccess regBinary, ref byte[] retValue) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetRegistryBinary(MIVOVEXRegAccess regBinary, byte[] value) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus GetEDID(int displayID, uint blockNum, ref byte[] edid) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus DetectDisplays(ref uint numDevice) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus QueryModeTable(ref Display.DriverModeTable driverModeTable) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus GetCollageStatus(ref Boolean bEnable) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetCollageStatus(Boolean bEnable) => NativeMethods.NTStatus.NotSupported;
        public virtual bool IsCollageSupported() => false;
        /// <summary>
        /// Returns an object with only displayID set, so the caller gets its ID back and every
        /// other field is left at its default.
        /// </summary>
        public virtual CustomScaling GetCustomScaling(int displayID) => new CustomScaling { displayID = displayID };
        public virtual NativeMethods.NTStatus SetCustomScaling(CustomScaling scaling, ScalingOps scalingOps) => NativeMethods.NTStatus.NotSupported;
        public virtual bool AdaptiveSyncDisplayPresent(int uDisplayID = -1) => false;
        public virtual NativeMethods.NTStatus GetAdaptiveSyncInfo(int displayID, ref AdaptiveSync vrrInfo) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetAdaptiveSync(int displayID, bool bEnable) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetAdaptiveSyncLowFPS(int displayID, bool bEnable) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetAdaptiveSyncHighFPS(int displayID, bool bEnable) => NativeMethods.NTStatus.NotSupported;
        /// <summary>
        /// An empty feature set, which callers read as no colour feature available.
        /// </summary>
        public virtual DisplayColorFeatures GetDisplayColorsFeatures(int displayID) => new DisplayColorFeatures();
        public virtual NativeMethods.NTStatus SetHueSaturation(DisplayColorData dispColorData) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetBrightnessContrast(DisplayColorData dispColorData) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetYCbCr(DisplayColorData dispColorData) => NativeMethods.NTStatus.NotSupported;
        public virtual bool GetYCbCr(int displayID) => false;
        public virtual bool GetColorAccuracyValue(int displayID) => false;
        public virtual NativeMethods.NTStatus SetColorAccuracyValue(DisplayColorData dispColorData) => NativeMethods.NTStatus.NotSupported;
        /// <summary>
        /// The hue, saturation and gamut level are ignored. colorData is forwarded to
        /// SetHueSaturation and its status is dropped, so a generation that overrides only
        /// SetHueSaturation still gets this path.
        /// </summary>
        public virtual void SetHueSaturationWG(DisplayColorData colorData, float hue, float saturation, int gamutExpansionLevel) => SetHueSaturation(colorData);
        public virtual DispModeError AddCustomResolution(Display.EscapeCustomMode escapeCustomMode) => DispModeError.UNSUCCESSFUL;
        public virtual DispModeError RemoveDriverCustomResolution(int displayID, ushort width, ushort height) => DispModeError.UNSUCCESSFUL;
        /// <summary>
        /// Reports zero modes and leaves customModes untouched.
        /// </summary>
        public virtual uint GetCustomModes(int displayID, ref Display.EscapeCustomMode[] customModes) => 0;
        public virtual bool GetD3DGlobalSettings(ref D3DGlobalSettings d3DGlobalSettings) => false;
        public virtual bool SetD3DGlobalSettings(D3DGlobalSettings d3DGlobalSettings) => false;
        public virtual NativeMethods.NTStatus GetHDMIConectorInfo(int displayID, ref Display.ConnectorFeatures connector) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetHDMIConectorInfo(int displayID, Display.ConnectorFeatures connector) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetDRRS(bool value) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetLace(bool enable) => NativeMethods.NTStatus.NotSupported;
        public virtual NativeMethods.NTStatus SetDRRSLevel(uint value) => NativeMethods.NTStatus.NotSupported;
        public virtual bool IsLaceSupported() => false;
        public virtual bool GetLace() => false;
        public virtual bool GetConnectedStandbyStatus() => false;
        /// <summary>
        /// chargeType is ignored, and the shared dictionary itself is returned, so callers see, and
        /// can alter, the same instance.
        /// </summary>
        public virtual Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetSupportedFeatures(PowerCharge chargeType) => _supportedFeatures;
        /// <summary>
        /// Same as GetSupportedFeatures: the argument is ignored and the shared enabled-features
        /// dictionary is returned.
        /// </summary>
        public virtual Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> GetEnabledFeatures(PowerCharge chargeType) => _enabledFeatures;
        #endregion

        #region IEscapeInterface (features of later generations: the output format goes to the driver's output-format interface; Gen9 offers lock display)
        /// <summary>
        /// Unlike the driver members above, this calls the native output-format entry point even in
        /// the base class, so it works without a generation override.
        /// </summary>
        public virtual PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus GetOverrideOutputFormat(uint displayUID, ref PellaRel.ZALSAREL.CoreLibrary.Display.Model.OverrideOutputFormatPayload payload)
            => PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.GetOverrideOutputFormat(displayUID, ref payload);
        public virtual PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus SetOverrideOutputFormat(uint displayUID, PellaRel.ZALSAREL.CoreLibrary.Display.Model.OverrideOutputFormatPayload payload)
            => PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.SetOverrideOutputFormat(displayUID, payload);
        /// <summary>
        /// Does nothing here, so a rotation is only reported to the driver when a generation
        /// overrides this.
        /// </summary>
        public virtual void NotifyRotationChangeToDriver()
        {
        }
        /// <summary>
        /// Serialises a default LockDisplayData, so callers receive a default configuration rather
        /// than an error.
        /// </summary>
        public virtual string GetLockDisplayConfigData() => JsonConvert.SerializeObject(new Display.LockDisplayData());
        /// <summary>
        /// The incoming data is ignored, and the same default LockDisplayData is returned as JSON.
        /// </summary>
        public virtual string SetLockDisplayConfigData(string data) => JsonConvert.SerializeObject(new Display.LockDisplayData());
        #endregion
    }

    /// <summary>
    /// Names of the later-generation escape functions, used only to name a failed escape in the log;
    /// this tray drives no later-generation escape, so no function is listed.
    /// </summary>
    public static class EscapeCallGen11
    {
        /// <summary>
        /// The enum has no members, so any escape code cast to it has no name, and its ToString
        /// yields the plain number.
        /// </summary>
        public enum DD_ESCAPE_FUNC : uint
        {
        }
    }
}
