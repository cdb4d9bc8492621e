/*
 * Collects a snapshot of the machine's hardware and software (processor, OS and memory, disks,
 * chassis type, monitor, base board and each graphics adapter), mostly through WMI queries plus
 * native adapter and sysman calls. GetPlatformInfo is the entry point: it runs the private Set*
 * helpers in a fixed order, and each one writes into the single shared _platformInfo object,
 * before it builds one GraphicsPayloadInfo per adapter. Every Set* helper catches and logs its own
 * exceptions, so a failed query leaves its fields at their earlier or default values and the later
 * helpers still run. The result is cached: m_bDirty is cleared only after a full pass completes,
 * and after that the same object is returned without gathering again. The other public methods are
 * separate lookups for platform ID, core family and a registry setting, plus a fire-and-forget
 * system-change notification.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using GraphicsAdapterInfoPayload = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.GraphicsAdapterInfoPayload;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using System.Globalization;
using IXROREL.CommonLibrary.Constants;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.System;
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;

using static IXROREL.CommonLibrary.Constants.Constants;
using MIVOVEX.ML.BackgroundSysTray.ServiceModel.PlatformInfo;
using MIVOVEX.ML.BackgroundSysTray.Sysman;

namespace MIVOVEX.ML.BackgroundSysTray.SystemInformationHandler
{
    /// <summary>
    /// Dependency is present on WMI services. 
    /// If in case any of the WMI service fails, please confirm that the same has nt been disabled by Customer/System Admin/Third Party Agent
    /// </summary>
    public class PlatformInformation
    {
        /// <summary>
        /// Device ID of TGL-LP processors
        /// </summary>
        private readonly HashSet<string> _tglDeviceIDs = new HashSet<string>() { "9A49", "9AC9", "9A78", "9AF8", "9AC0", "9A40" };

        /// <summary>
        /// Declared async void, so callers cannot await it or observe a failure; any exception from
        /// the awaited send is caught below and only logged. It sends the fixed pair
        /// "UpdateSystem"/"SystemChange" with an empty third argument through the shared
        /// SystrayAppContext instance.
        /// </summary>
        public static async void UpdateSystemChange()
        {
            try
            {
                await SystrayAppContext.Instance.SendDataToMIVOVEXApp("UpdateSystem","SystemChange","");
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("ProcessDisplayChange. Exception:" + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
        }

        /// <summary>
        /// Builds a new SystemInfoManager on every call and stores the result in the public
        /// m_PlatformID field before returning it, so the field holds the last value fetched rather
        /// than a cached one.
        /// </summary>
        public string GetPlatformID()
        {
            m_PlatformID = new PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SystemInfoManager().GetPlatformID();
            return m_PlatformID;
        }

        /// <summary>
        /// Creates a fresh PlatformInfoService for each call and returns its answer directly; no
        /// state in this class is read or changed.
        /// </summary>
        public CoreFamilyInfo GetCoreFamilyInfo()
        {
            IPlatformInfoService platformInfoService = new PlatformInfoService();
            return platformInfoService.GetCoreFamilyInfo();
        }

        /// <summary>
        /// To send system information from system tray application
        /// </summary>
        /// <returns></returns>
        public PlatformInfo GetPlatformInfo(PlatformPayload payload)
        {
            // When m_bDirty is false, the whole gather is skipped and the cached _platformInfo
            // from an earlier successful pass is returned, whatever the new payload holds.
            if (m_bDirty)
            {
                try
                {
                    // The ArgumentNullException thrown here is caught by the catch at the end of
                    // this block, so a null payload is logged twice and the call returns the
                    // existing _platformInfo with m_bDirty still true.
                    if (payload == null)
                    {
                        LoggingServices.Instance.WriteLine<PlatformInfo>("GetPlatformInfo. Null", LogLevel.ERROR);
                        throw new ArgumentNullException(nameof(payload));
                    }
                    string localizedGB = payload.LocalizedGB;
                    string localizedMB = payload.LocalizedMB;
                    string localizedMHz = payload.LocalizedMHz;
                    string appFolder = payload.AppFolder;

                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetPlatformInfo. Initiating", LogLevel.INFO);
                    // GraphicsInfo is replaced with an empty dictionary at the start of every
                    // pass, so adapters from an earlier pass that failed partway do not carry
                    // over.
                    _platformInfo.GraphicsInfo = new Dictionary<string, GraphicsPayloadInfo>();
                    // CoreFamily is only assigned later in the adapter loop, so this log shows the
                    // value from an earlier pass, or the default on the first one.
                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetPlatformInfo. Gen - " + _platformInfo.CoreFamily.ToString(), LogLevel.DEBUG);

                    // The helpers run in this order and each writes into _platformInfo; they catch
                    // their own exceptions, so one failing WMI query does not stop the ones after
                    // it.
                    SetProcessorVars(localizedMHz);
                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetPlatformInfo. Processor info done", LogLevel.INFO);

                    SetOSVars(localizedGB);
                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetPlatformInfo. OS info done", LogLevel.INFO);

                    SetHardDiskName(localizedGB);
                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetPlatformInfo. Hard disk info done", LogLevel.INFO);

                    SetComputerInfo();
                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetPlatformInfo. computer info done", LogLevel.INFO);

                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetPlatformInfo. Graphics info done", LogLevel.INFO);

                    SetDesktopMonitor(payload.LocalizedDisplayName);

                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetPlatformInfo. monitor info done", LogLevel.INFO);
                    SetBaseBoardVars();

                    #region Graphics Adapter

                    // The adapter list is fetched once and used by both loops below; the second
                    // loop looks adapters up by the names the first loop assigns.
                    List<GraphicsAdapterInfoPayload> graphicsAdapters = new EscapeCall().GetGraphicsAdapters(false);
                    Dictionary<string, GraphicsAdapterInfoPayload> dicGraphicsAdapter = new Dictionary<string, GraphicsAdapterInfoPayload>();

                    #region Sysman Data
                    // Status starts false, so if no adapter matches the families below, the sysman
                    // result stays unsupported and no renaming or sysman payload assignment
                    // happens later.
                    SysmanAllPayloadInfo sysmanAllPayloadInfo = new SysmanAllPayloadInfo();
                    sysmanAllPayloadInfo.Status = false;
                    foreach (var adaptorData in graphicsAdapters)
                    {
                        // GetDataFromSysman is called once for every adapter in these four
                        // families, and each call replaces the previous result, so only the last
                        // call's result is used. GetAwaiter().GetResult() blocks this thread until
                        // it finishes; an exception from it goes to the outer catch and ends the
                        // pass with m_bDirty still true.
                        if (adaptorData.ProductFamily == GFX_PRODUCT_FAMILY.IGFX_DG1 ||
                            adaptorData.ProductFamily == GFX_PRODUCT_FAMILY.IGFX_XE_HP ||
                            adaptorData.ProductFamily == GFX_PRODUCT_FAMILY.IGFX_JASPERLAKE ||
                            adaptorData.ProductFamily == GFX_PRODUCT_FAMILY.IGFX_TIGERLAKE_LP)
                        {
                            sysmanAllPayloadInfo = SysmanSvc.GetDataFromSysman().GetAwaiter().GetResult();
                        }
                    }

                    // The returned object may be null, which is why this check and every later use
                    // test for null first; Supported is set only when the returned Status is true.
                    if(sysmanAllPayloadInfo != null && sysmanAllPayloadInfo.Status)
                    {
                        sysmanAllPayloadInfo.Supported = true;
                    }

                    #endregion

                    // One counter is shared across all duplicate names, not kept per name. For
                    // adapters named A, A, B, B the keys become "A", "A : 1", "B" and "B : 2".
                    var dicModifiedName = 1;
                    foreach (GraphicsAdapterInfoPayload adapter in graphicsAdapters)
                    {
                        if(adapter.ProductFamily == GFX_PRODUCT_FAMILY.IGFX_TIGERLAKE_LP || adapter.ProductFamily == GFX_PRODUCT_FAMILY.IGFX_JASPERLAKE)
                        {
                            // The lookup uses the HashSet's default ordinal, case-sensitive
                            // comparer, so DeviceID must match the upper-case entries exactly.
                            if(_tglDeviceIDs.Contains(adapter.DeviceID))
                            {
                                // Renaming needs a supported sysman result that holds an entry for
                                // this exact DeviceID; otherwise the adapter keeps the name the
                                // native call reported.
                                if(sysmanAllPayloadInfo != null && sysmanAllPayloadInfo.Supported && sysmanAllPayloadInfo.SysmanAllPayloads.Count > 0 && sysmanAllPayloadInfo.SysmanAllPayloads.ContainsKey(adapter.DeviceID))
                                {
                                    bool IsUHD = false;
                                    // Check For EU96 Dual Channel
                                    if(sysmanAllPayloadInfo.SysmanAllPayloads.TryGetValue(adapter.DeviceID, out var payLoad))
                                    {
                                        var sysmanProps = payLoad.DevicePropertiesPayload;
                                        var sysmanMemory = payLoad.SysmanMemoryPayload;
                                        // The sysman memory dictionary is expected to hold a "0"
                                        // key once Count > 0; the lookup below reads only that
                                        // entry.
                                        if(sysmanProps != null && sysmanMemory != null && sysmanMemory.Count > 0)
                                        {
                                            var numEU = sysmanProps.NumberEUs;
                                            // With 96 or 80 EUs, the adapter counts as UHD only if
                                            // the first memory entry's BusWidth text contains
                                            // "64". For example, "96" with a BusWidth of "128"
                                            // gives false, which leads to the dual-channel name.
                                            if (numEU == "96" || numEU == "80") // TGL has 80 and 96 EU's
                                            {
                                                if (sysmanMemory["0"].BusWidth.Contains("64"))  //Memory "Bus width in bytes"
                                                {
                                                    IsUHD = true;
                                                }
                                                else
                                                {
                                                    IsUHD = false;
                                                }
                                            }
                                            // Any numeric EU count below 80 forces UHD regardless
                                            // of bus width. A count of 80 or more other than 80
                                            // and 96, or a non-numeric count, leaves IsUHD false.
                                            if(int.TryParse(numEU, out int number))
                                            {
                                                if(number < 80)
                                                {
                                                    IsUHD = true;
                                                }
                                            }
                                            
                                            if (IsUHD)
                                            {
                                                // The localized single-channel string from the
                                                // payload is used when present; the literal below is
                                                // the fallback when the payload leaves it empty.
                                                if (!string.IsNullOrEmpty(payload.LocalizedSingleChannel))
                                                {
                                                    adapter.AdapterName = payload.LocalizedSingleChannel;
                                                }
                                                else
                                                {
                                                    adapter.AdapterName = "Intel® UHD Graphics";
                                                }
                                            }
                                            else
                                            {
                                                // The dual-channel name follows the same rule:
                                                // localized payload text first, otherwise the
                                                // built-in literal.
                                                if (!string.IsNullOrEmpty(payload.LocalizedDualChannel))
                                                {
                                                    adapter.AdapterName = payload.LocalizedDualChannel;
                                                }
                                                else
                                                {
                                                    adapter.AdapterName = "Intel® Iris® Xe Graphics";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        string adapterName = adapter.AdapterName;
                        // Adapters with a null name are skipped completely, so they get no
                        // GraphicsInfo entry and no later processing.
                        if (adapterName != null)
                        {
                            if (dicGraphicsAdapter.ContainsKey(adapterName))
                            {
                                StringBuilder sb = new StringBuilder(adapterName);
                                sb.Append(" : ");
                                sb.Append(dicModifiedName.ToString());
                                adapterName = sb.ToString();
                                dicModifiedName += 1;
                            }
                            // Both dictionaries get the same key here, which lets the next loop
                            // index dicGraphicsAdapter with every GraphicsInfo key without a
                            // missing-key lookup.
                            _platformInfo.GraphicsInfo[adapterName] = new GraphicsPayloadInfo();
                            dicGraphicsAdapter[adapterName] = adapter;
                        }
                    }

                    foreach (KeyValuePair<string, GraphicsPayloadInfo> keyValuePair in _platformInfo.GraphicsInfo)
                    {
                        // When the payload's AppFolder is null, every entry stays a default
                        // GraphicsPayloadInfo with only its key set; no IDs, versions or sizes are
                        // filled in.
                        if (appFolder != null)
                        {
                            ((BaseBridgeModel)_platformInfo.GraphicsInfo[keyValuePair.Key]).AdapterID = new LUIDPayload()
                            {
                                LowPart = dicGraphicsAdapter[keyValuePair.Key].AdapterID.LowPart,
                                HighPart = dicGraphicsAdapter[keyValuePair.Key].AdapterID.HighPart
                            };

                            // Each size gets its own unit string from its MB flag. For example, a
                            // shared size of 128 with IsSharedVidMemoryInMB set becomes "128 "
                            // followed by localizedMB.
                            string sharedMemString = dicGraphicsAdapter[keyValuePair.Key].VideoMemoryInfo.IsSharedVidMemoryInMB ? localizedMB : localizedGB;
                            string dedicatedMemString = dicGraphicsAdapter[keyValuePair.Key].VideoMemoryInfo.IsDedicatedVidMemoryinMB ? localizedMB : localizedGB;
                            _platformInfo.GraphicsInfo[keyValuePair.Key].GfxVendorID = dicGraphicsAdapter[keyValuePair.Key].VendorID;
                            _platformInfo.GraphicsInfo[keyValuePair.Key].GfxDeviceID = dicGraphicsAdapter[keyValuePair.Key].DeviceID;
                            _platformInfo.GraphicsInfo[keyValuePair.Key].GfxRevisionID = dicGraphicsAdapter[keyValuePair.Key].RevisionID;
                            // The subsystem ID is taken from the adapter path by regex; on no
                            // match it is an empty string.
                            _platformInfo.GraphicsInfo[keyValuePair.Key].GfxSubsytemID = GetGfxSubsystemId(dicGraphicsAdapter[keyValuePair.Key].AdapterPath);
                            // This reads GfxDeviceID from the entry, so it must stay after the
                            // line that assigns GfxDeviceID; otherwise the driver lookup gets an
                            // empty or stale ID.
                            _platformInfo.GraphicsInfo[keyValuePair.Key].GfxDriverVersion = GetDriverVersion(_platformInfo.GraphicsInfo[keyValuePair.Key].GfxDeviceID);
                            // GfxName is the dictionary key, so a duplicate adapter carries its
                            // suffixed name such as "A : 1", not the raw adapter name.
                            _platformInfo.GraphicsInfo[keyValuePair.Key].GfxName = keyValuePair.Key;
                            _platformInfo.GraphicsInfo[keyValuePair.Key].SharedMemorySize = dicGraphicsAdapter[keyValuePair.Key].VideoMemoryInfo.SharedVidMemorySize.ToString(CultureInfo.InvariantCulture) + " " + sharedMemString;
                            _platformInfo.GraphicsInfo[keyValuePair.Key].DedicatedMemorySize = dicGraphicsAdapter[keyValuePair.Key].VideoMemoryInfo.DedicatedVidMemorySize.ToString(CultureInfo.InvariantCulture) + " " + dedicatedMemString;
                            LoggingServices.Instance.WriteLine<PlatformInformation>("Device:  " + _platformInfo.GraphicsInfo[keyValuePair.Key].GfxDeviceID, LogLevel.DEBUG);
                            LoggingServices.Instance.WriteLine<PlatformInformation>("Vendor:  " + _platformInfo.GraphicsInfo[keyValuePair.Key].GfxVendorID, LogLevel.DEBUG);
                            LoggingServices.Instance.WriteLine<PlatformInformation>("Revision:  " + _platformInfo.GraphicsInfo[keyValuePair.Key].GfxRevisionID, LogLevel.DEBUG);
                            _platformInfo.GraphicsInfo[keyValuePair.Key].IsIntelAdapter = dicGraphicsAdapter[keyValuePair.Key].bIntelAdapter;

                            // Only adapters with bIntelAdapter set get API versions, pipe count,
                            // GOP version and core family. For the others the version fields are
                            // set to empty strings, and GOP version and GenCoreFamily keep their
                            // defaults.
                            if (dicGraphicsAdapter[keyValuePair.Key].bIntelAdapter)
                            {
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxDirectXVersion = DirectX.GetVersion(appFolder);
                                LUID adapterID = new LUID
                                {
                                    LowPart = dicGraphicsAdapter[keyValuePair.Key].AdapterID.LowPart,
                                    HighPart = dicGraphicsAdapter[keyValuePair.Key].AdapterID.HighPart
                                };
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxShaderVersion = DirectX.GetShaderVersion(adapterID);
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxOpenGLVersion = OpenGL.GetVersion();
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxOpenCLVersion = OpenCL.GetVersion(false);
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxVulkanVersion = Vulkan.GetVersion();
                                // _platformInfo.CoreFamily is shared across adapters, so when
                                // several flagged adapters exist, the one enumerated last sets it.
                                _platformInfo.CoreFamily = JsonConvert.DeserializeObject<CoreFamily>(JsonConvert.SerializeObject(dicGraphicsAdapter[keyValuePair.Key].GenCoreFamily));
                                LoggingServices.Instance.WriteLine<PlatformInformation>("DX:      " + _platformInfo.GraphicsInfo[keyValuePair.Key].GfxDirectXVersion, LogLevel.DEBUG);
                                LoggingServices.Instance.WriteLine<PlatformInformation>("Shader:  " + _platformInfo.GraphicsInfo[keyValuePair.Key].GfxShaderVersion, LogLevel.DEBUG);
                                LoggingServices.Instance.WriteLine<PlatformInformation>("Open GL: " + _platformInfo.GraphicsInfo[keyValuePair.Key].GfxOpenGLVersion, LogLevel.DEBUG);
                                LoggingServices.Instance.WriteLine<PlatformInformation>("Open CL: " + _platformInfo.GraphicsInfo[keyValuePair.Key].GfxOpenCLVersion, LogLevel.DEBUG);
                                LoggingServices.Instance.WriteLine<PlatformInformation>("Vulkan : " + _platformInfo.GraphicsInfo[keyValuePair.Key].GfxVulkanVersion, LogLevel.DEBUG);
                                _platformInfo.GraphicsInfo[keyValuePair.Key].MaxSupportedPipes = dicGraphicsAdapter[keyValuePair.Key].MaxSupportedPipes.ToString(CultureInfo.InvariantCulture);
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxGOPVersion = dicGraphicsAdapter[keyValuePair.Key].GfxGOPVersion;
                                // This assignment runs after the JSON round trip above, so it
                                // gives the value CoreFamily keeps; the native enum is carried
                                // over as its uint number.
                                _platformInfo.CoreFamily = (CoreFamily)(uint)dicGraphicsAdapter[keyValuePair.Key].GenCoreFamily;
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GenCoreFamily = (CoreFamily)(uint)dicGraphicsAdapter[keyValuePair.Key].GenCoreFamily;
                            }
                            else
                            {
                                // Empty strings, not null, mark the API versions and pipe count as
                                // not applicable for this adapter.
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxDirectXVersion = String.Empty;
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxShaderVersion =  String.Empty;
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxOpenGLVersion =  String.Empty;
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxOpenCLVersion =  String.Empty;
                                _platformInfo.GraphicsInfo[keyValuePair.Key].GfxVulkanVersion =  String.Empty;
                                _platformInfo.GraphicsInfo[keyValuePair.Key].MaxSupportedPipes = String.Empty;
                            }

                            //Get graphics sysman data
                            if (sysmanAllPayloadInfo != null && sysmanAllPayloadInfo.Supported && dicGraphicsAdapter[keyValuePair.Key].ProductFamily == GFX_PRODUCT_FAMILY.IGFX_DG1)
                            {
                                _platformInfo.GraphicsInfo[keyValuePair.Key].SysmanPayload = sysmanAllPayloadInfo.SysmanAllPayloads[keyValuePair.Value.GfxDeviceID];
                            }
                        }
                    }

                    #endregion

                    // HasIntelAdapter comes from a separate capability check, not from the
                    // bIntelAdapter flags gathered above.
                    _platformInfo.HasIntelAdapter = PlatformCapability.IsIntelAdapterPresent();
                    // This is reached only if nothing above threw to the outer catch. Nothing in
                    // this class sets m_bDirty back to true, so later calls return this cached
                    // object unchanged.
                    m_bDirty = false; //finished platform gathering
                }
                catch (Exception ex)
                {
                    LoggingServices.Instance.WriteLine<PlatformInformation>("GetPlatformInfo. " + ex.Message + ex.InnerException, LogLevel.ERROR);
                }
            }

            // The same instance is returned on every call, so all callers share one object and see
            // any changes made to it.
            return _platformInfo;
        }

        /// <summary>
        /// Starts as Invalid and stays Invalid if the registry read throws, so callers always get a
        /// payload back.
        /// </summary>
        public CorporateUserSettingPayload GetCorporateUserSetting()
        {
            CorporateUserSettingPayload userSettingPayload = new CorporateUserSettingPayload();
            userSettingPayload.IsGamingEnabled = UserModesEnum.Invalid;
            try
            {
                int ShowGamingVal = RegistryService.GetRegDriverInfo<int>("ShowGaming", Microsoft.Win32.RegistryValueKind.DWord);
                // A -1 from the registry helper is treated as "no setting" and maps to Invalid.
                if (ShowGamingVal == -1)
                {
                    userSettingPayload.IsGamingEnabled = UserModesEnum.Invalid; // It means ignore the value.
                }
                else
                {
                    // Only 1 means Enable; any other value, such as 0 or 2, maps to Disable.
                    userSettingPayload.IsGamingEnabled = ShowGamingVal == 1 ? UserModesEnum.Enable : UserModesEnum.Disable;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetCorporateUserSetting. " + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
            return userSettingPayload;
        }

        /// <summary>
        /// Asks the management-object wrapper, built for this device ID, for the
        /// Win32_VideoController DriverVersion value; any failure is logged and an empty string is
        /// returned.
        /// </summary>
        private static string GetDriverVersion(string deviceId)
        {
            string driverVersion = String.Empty;
            try
            {
                WindowsManagementObject windowsManagementObject = new WindowsManagementObject(deviceId);
                driverVersion = windowsManagementObject.GetManagementObjectString("Win32_VideoController", "DriverVersion");
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetDriverVersion Failed. " + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
            return driverVersion;
        }

        /// <summary>
        /// Runs "SELECT * FROM" the given class and reads one property from every instance, so with
        /// several instances the last one's value wins. With no instances, or if the query fails
        /// before any read, the result is string.Empty.
        /// </summary>
        private static object GetMgmtObjProperty(string objClass, string propName)
        {
            object propertyValue = string.Empty;

            // The class name is joined directly into the WQL text, so it must be a bare WMI class
            // name.
            string query = "SELECT * FROM " + objClass;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    try
                    {
                        // The inner catch covers enumeration and property reads, so a failure
                        // partway keeps whatever value was read before it.
                        using (ManagementObjectCollection managementObjectCollection = searcher.Get())
                        foreach (ManagementObject managementObjects in managementObjectCollection)
                        {
                            propertyValue = managementObjects[propName];
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingServices.Instance.WriteLine<PlatformInformation>("Get ManagementBaseObject Propety failed. " + ex.InnerException + ex.Message, LogLevel.ERROR);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetMgmtObjProperty failed. " + ex.InnerException + ex.Message, LogLevel.ERROR);
            }

            return propertyValue;
        }

        /// <summary>
        /// To set OS related information
        /// </summary>
        private void SetOSVars(string localizedGB)
        {
            try
            {
                // Every Win32_OperatingSystem instance writes the same fields, so the last one
                // enumerated decides the result.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                {
                    using (ManagementObjectCollection managementObjectCollection = searcher.Get())
                    {
                        try
                        {
                            foreach (ManagementBaseObject obj in managementObjectCollection)
                            {
                                // ToString on a missing value throws; the inner catch logs it and
                                // keeps any fields already set for this instance.
                                _platformInfo.OSName = obj["Caption"].ToString();
                                _platformInfo.OSVersion = obj["Version"].ToString();
                                // The direct unboxing cast needs the WMI value to arrive as a
                                // boxed ulong; any other type throws into the inner catch.
                                ulong systemMemory = (ulong)obj["TotalVisibleMemorySize"];

                                // Convert from KB into GB for Win SystemMemory
                                double systemMemGB = (systemMemory / 1024d / 1024d);
                                // Example: 16,642,000 KB / 1024 / 1024 = 15.871..., which rounds
                                // to 15.87, giving "15.87 GB DDR4" with the localized GB string
                                // and a DDR4 memory type.
                                systemMemGB = Math.Round(systemMemGB, 2);

                                // When GetRAMType finds no known type it returns an empty string,
                                // so the text ends in a trailing space.
                                _platformInfo.SysMemory = systemMemGB.ToString(CultureInfo.InvariantCulture) + " " + localizedGB + " " + GetRAMType();
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggingServices.Instance.WriteLine<PlatformInformation>("Set OS Vars Failed. " + ex.InnerException + ex.Message, LogLevel.ERROR);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("SetOSVars failed. " + ex.InnerException + ex.Message, LogLevel.ERROR);
            }
        }

        /// <summary>
        /// To set processor related information
        /// </summary>
        private void SetProcessorVars(string localizedMHz)
        {
            try
            {
                // With more than one Win32_Processor instance, such as on multi-socket machines,
                // the last instance enumerated supplies every processor field.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
                {
                    using (ManagementObjectCollection managementObjectCollection = searcher.Get())
                    {
                        try
                        {
                            foreach (ManagementObject obj in managementObjectCollection)
                            {
                                _platformInfo.SysProcessor = obj["Name"].ToString();
                                _platformInfo.SysProcessorCoreCount = obj["NumberOfCores"].ToString();
                                // Only MaxClockSpeed is null-guarded. A null speed gives just a
                                // space and the localized unit; for example, 2800 becomes "2800
                                // MHz".
                                _platformInfo.SysProcessorSpeed = obj["MaxClockSpeed"]?.ToString() + " " + localizedMHz;
                                _platformInfo.SysProcessorMfgr = obj["SystemName"].ToString();
                                // SysProcessorMfgr ends up holding the Manufacturer value, which
                                // is the last assignment to it.
                                _platformInfo.SysProcessorMfgr = obj["Manufacturer"].ToString();
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggingServices.Instance.WriteLine<PlatformInformation>("Set Processor Vars Failed. " + ex.InnerException + ex.Message, LogLevel.ERROR);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("Get Win32 Processor Vars Failed. " + ex.InnerException + ex.Message, LogLevel.ERROR);
            }
        }

        private void SetBaseBoardVars()
        {
            try
            {
                // The last Win32_BaseBoard instance supplies both fields; a null Manufacturer or
                // SerialNumber throws into the inner catch, after any field already assigned.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard"))
                {
                    using (ManagementObjectCollection managementObjectCollection = searcher.Get())
                    {
                        try
                        {
                            foreach (ManagementObject obj in managementObjectCollection)
                            {
                                _platformInfo.BoardManufacturer = obj["Manufacturer"].ToString();
                                _platformInfo.BoardSerialNumber = obj["SerialNumber"].ToString();
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggingServices.Instance.WriteLine<PlatformInformation>("SetBaseBoardVars Failed. " + ex.InnerException + ex.Message, LogLevel.ERROR);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("Get Win32 BaseBoard Vars Failed. " + ex.InnerException + ex.Message, LogLevel.ERROR);
            }
        }

        /// <summary>
        /// To Set the ComputerInfo
        /// </summary>
        private void SetComputerInfo()
        {
            try
            {
                // When the WMI lookup returns its string.Empty default, Convert.ToUInt32 throws a
                // FormatException that the catch below logs, so SysType keeps its earlier value. A
                // null value converts to 0, which gives "Unknown".
                uint pcType = Convert.ToUInt32(GetMgmtObjProperty("Win32_ComputerSystem", "PCSystemType"), CultureInfo.InvariantCulture);
                // SysIsMobile is reset before the switch so that only the case for 2 can set it
                // true on this pass.
                _platformInfo.SysIsMobile = false;
                switch (pcType)
                {
                    case 0:
                        _platformInfo.SysType = "Unknown";
                        break;
                    case 1:
                        _platformInfo.SysType = "Desktop";
                        break;
                    case 2:
                        _platformInfo.SysType = "Mobile";
                        _platformInfo.SysIsMobile = true;
                        break;
                    case 3:
                        _platformInfo.SysType = "Workstation";
                        break;
                    case 4:
                        _platformInfo.SysType = "Server";
                        break;
                    // Any code above 4 falls into "Other"; 2 is the only value that marks the
                    // system as mobile.
                    default:
                        _platformInfo.SysType = "Other";
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("Set Computer Info Failed. " + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
        }

        private void SetHardDiskName(string localizedGB)
        {
            StringBuilder hardDiskName = new StringBuilder();
            StringBuilder tempHardDiskName = new StringBuilder();

            int count = 0;
            // Cleared up front, so a pass that finds no disk with a caption leaves an empty string
            // instead of the previous text.
            _platformInfo.SysHardDisk = String.Empty;

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive"))
                {
                    try
                    {
                        using (ManagementObjectCollection managementObjectCollection = searcher.Get())
                        foreach (ManagementObject obj in managementObjectCollection)
                        {
                            ulong hardDiskSize = 0;

                            // Both builders are reused across disks and cleared for each one, so
                            // no caption text leaks into the next disk.
                            hardDiskName.Clear();
                            tempHardDiskName.Clear();

                            if (obj == null)
                            {
                                // A null entry ends the whole method at once and keeps whatever
                                // text was built for the earlier disks.
                                return;
                            }

                            if (obj.GetPropertyValue("Caption") != null)
                            {
                                hardDiskName.Append(obj["Caption"].ToString());
                            }

                            if (obj.GetPropertyValue("Size") != null)
                            {
                                // The direct cast needs Size as a boxed ulong. The integer
                                // divisions truncate: 512,110,190,592 bytes gives 476, not 476.94.
                                hardDiskSize = (ulong)obj["Size"];
                                // Convert from Byte into GB for HD
                                hardDiskSize = (hardDiskSize / 1024 / 1024 / 1024);
                            }
                            else
                            {
                                hardDiskSize = 0;
                            }

                            // Disks with an empty or missing caption are skipped and do not
                            // advance count, so they get no number in the list.
                            if (!string.IsNullOrEmpty(hardDiskName.ToString()))
                            {
                                if (hardDiskName.ToString().Length > 8)
                                {
                                    // Captions are cut to their first 8 characters; "ABCDEFGHIJK"
                                    // becomes "ABCDEFGH".
                                    tempHardDiskName.Append(hardDiskName.ToString().Substring(0, 8));
                                }
                                else
                                {
                                    tempHardDiskName.Append(hardDiskName.ToString());
                                }

                                // A single disk is shown without a number. When a second disk
                                // appears, the first line is given a "1: " prefix. Example:
                                // "ABCDEFGH 476 GB" becomes "1: ABCDEFGH 476 GB", a new line, and
                                // "2: XYZ 931 GB"; a third disk adds a new line and "3: ...".
                                if (count > 0)
                                {
                                    if (count == 1)
                                    {
                                        _platformInfo.SysHardDisk = count.ToString(CultureInfo.InvariantCulture) + ": " + _platformInfo.SysHardDisk + Environment.NewLine;
                                    }
                                    else
                                    {
                                        _platformInfo.SysHardDisk += Environment.NewLine;
                                    }
                                    _platformInfo.SysHardDisk += (count + 1).ToString(CultureInfo.InvariantCulture) + ": " + tempHardDiskName + " " + hardDiskSize.ToString(CultureInfo.InvariantCulture) + " " + localizedGB;
                                }
                                else
                                {
                                    _platformInfo.SysHardDisk = tempHardDiskName + " " + hardDiskSize.ToString(CultureInfo.InvariantCulture) + " " + localizedGB;
                                }
                                count += 1;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while enumerating clears all partial disk text, unlike the
                        // null-entry return above, which keeps it.
                        _platformInfo.SysHardDisk = String.Empty;
                        LoggingServices.Instance.WriteLine<PlatformInformation>("Set Hard Disk names Failed. " + ex.Message + ex.InnerException, LogLevel.ERROR);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("SetHardDiskName Failed. " + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
        }

        /// <summary>
        /// Public and written only by GetPlatformID; it stays empty until that method is called.
        /// </summary>
        public string m_PlatformID = String.Empty;

        private void SetDesktopMonitor(string localizedBuiltInName)
        {
            try
            {
                // The localized display name from the payload is passed through, and the display
                // manager builds the whole monitor string.
                _platformInfo.DispMonitor = Display.DisplayManager.GetMonitorNameString(localizedBuiltInName);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("SetDesktopMonitor. " + ex.Message + ex.InnerException, LogLevel.ERROR);
            }
        }

        private string GetRAMType()
        {
            int RAMType = 0;
            try
            {
                // With several memory modules, the last one enumerated decides the type. If there
                // are no modules or the query fails, RAMType stays 0, which maps to an empty
                // string.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory"))
                {
                    try
                    {
                        using (ManagementObjectCollection managementObjectCollection = searcher.Get())
                        foreach (ManagementObject managementObject in managementObjectCollection)
                        {
                            RAMType = Convert.ToInt32(managementObject["MemoryType"], CultureInfo.InvariantCulture);
                        }
                    }
                    catch (Exception)
                    {
                        LoggingServices.Instance.WriteLine<PlatformInformation>("GetRAMType PhysicalMemory failed.", LogLevel.ERROR);
                    }
                }
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetRAMType failed.", LogLevel.ERROR);
            }

            return RamType(RAMType);
        }


        /// <summary>
        /// Maps the numeric MemoryType code to a label; 0, 1 and any code above 26 fall to the
        /// default and return an empty string.
        /// </summary>
        private string RamType(int type)
        {
            string RAMType;
            switch (type)
            {
                case 2:
                    RAMType = "DRAM";
                    break;
                case 3:
                    RAMType = "Synchronous DRAM";
                    break;
                case 4:
                    RAMType = "Cache DRAM";
                    break;
                case 5:
                    RAMType = "EDO";
                    break;
                case 6:
                    RAMType = "EDRAM";
                    break;
                case 7:
                    RAMType = "VRAM";
                    break;
                case 8:
                    RAMType = "SRAM";
                    break;
                case 9:
                    RAMType = "RAM";
                    break;
                case 10:
                    RAMType = "ROM";
                    break;
                case 11:
                    RAMType = "Flash";
                    break;
                case 12:
                    RAMType = "EEPROM";
                    break;
                case 13:
                    RAMType = "FEPROM";
                    break;
                case 14:
                    RAMType = "EPROM";
                    break;
                case 15:
                    RAMType = "CDRAM";
                    break;
                case 16:
                    RAMType = "3DRAM";
                    break;
                case 17:
                    RAMType = "SDRAM";
                    break;
                case 18:
                    RAMType = "SGRAM";
                    break;
                case 19:
                    RAMType = "RDRAM";
                    break;
                case 20:
                    RAMType = "DDR";
                    break;
                case 21:
                    RAMType = "DDR2";
                    break;
                case 22:
                    RAMType = "DDR2 FB-DIMM";
                    break;
                case 23:
                    // Code 23 has no named type here, so the label keeps the number.
                    RAMType = "Undefined 23";
                    break;
                case 24:
                    RAMType = "DDR3";
                    break;
                case 25:
                    RAMType = "FBD2";
                    break;
                case 26:
                    RAMType = "DDR4";
                    break;
                default:
                    RAMType = string.Empty;
                    break;
            }
            return RAMType;
        }

        /// <summary>
        /// Upper-cases the adapter path, matches it against the shared SubsystemIdPattern and
        /// returns the first capture group. No match gives an empty string, and a null path throws
        /// inside the try and also returns empty.
        /// </summary>
        private string GetGfxSubsystemId(string adapterPath)
        {
            string GfxSubsytemID = string.Empty;

            try
            {
                Regex r = new Regex(Constants.SubsystemIdPattern);
                Match result = r.Match(adapterPath.ToUpperInvariant());
                if(result.Success)
                GfxSubsytemID = result.Groups[1].Value;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformInformation>("GetGfxSubsystemId failed. Exception: " + ex.Message + ex.InnerException, LogLevel.ERROR);
            }

            return GfxSubsytemID;
        }

        /// <summary>
        /// One instance lives as long as this object; every pass overwrites its fields in place, so
        /// anything a helper fails to set keeps its value from the last successful write.
        /// </summary>
        private readonly PlatformInfo _platformInfo = new PlatformInfo(); //platform agnostic structure - to be sent to the interface

        /// <summary>
        /// Starts true so the first GetPlatformInfo call performs a full gather; GetPlatformInfo
        /// clears it only after a gather with no exception reaching its outer catch.
        /// </summary>
        private bool m_bDirty = true;
    }
}
