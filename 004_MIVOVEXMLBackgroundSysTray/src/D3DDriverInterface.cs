/*
 * Turns a saved per-game profile into a binary driver application-settings record and a cached set
 * of global driver settings. SetD3DDriverProfile starts from default application settings and maps
 * each profile choice (tessellation, anisotropic level, vertical sync, MSAA/CMAA pair, texture
 * filter) onto driver enum values. SetD3DApplicationSettings then pushes the cached globals
 * through an escape call and writes the marshaled bytes under a "3D" registry key in both HKCU and
 * HKLM. One field holds the global settings for every method: the constructor loads it from the
 * driver, and each change mutates that field and resends the whole record. DriverInterface<T>
 * marshals structs to and from bytes and wraps a header plus payload into one buffer for
 * D3DKMTEscape, copying the driver's reply back into the caller's value.
 */
using System;
using MIVOVEX.DataAccessLibrary;
using MIVOVEX.DataAccessLibrary.Model;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using static IXROREL.CommonLibrary.Model.Game.D3DModel;
using IXROREL.CommonLibrary.Model.Settings;
using Microsoft.Win32;
using System.IO;
using IXROREL.CommonLibrary.Model.System;

namespace MIVOVEX.ML.BackgroundSysTray
{
    /// <summary>
    /// Holds one cached copy of the driver's global 3D settings, and the platform's feature flags,
    /// for the lifetime of the instance.
    /// </summary>
    public class D3DDriverInterface
    {
        #region Private Variable


        #endregion
        #region Public Method

        /// <summary>
        /// Constructor
        /// Initializes D3D Global Settings
        /// </summary>
        public D3DDriverInterface()
        {
            // The features must be read before GetD3DGlobalSettings, because its fallback path
            // calls GetD3DDefaultGlobalSettings, which reads _gfxFeatures.AdaptiveTessellation.
            _gfxFeatures = SystemInformationHandler.PlatformCapability.GetD3DFeatures();
            // Fills _globalSettings from the driver. If the query fails, it stores defaults and
            // sends them straight back, so the cache and the driver agree from the start.
            GetD3DGlobalSettings();
        }
        /// <summary>
        /// Read once at construction. When AdaptiveTessellation is false, every tessellation setter
        /// and getter in this class does nothing or returns false.
        /// </summary>
        private readonly D3DFeatures _gfxFeatures;
        /// <summary>
        /// Shared state for all global-setting methods: callers change a field here, then
        /// SetD3DGlobalSettings sends the entire struct, so an unsent change is lost on the next
        /// GetD3DGlobalSettings refresh.
        /// </summary>
        private D3DGlobalSettings _globalSettings;

        /// <summary>
        /// Set D3D driver.
        /// </summary>
        /// <param name="profileTable">Profile (Profile DB) table.</param>
        /// <returns>D3DDriverPayload</returns>
        public D3DDriverPayload SetD3DDriverProfile(ProfileTable profileTable)
        {
            // The payload only reports Status; it stays false unless the whole try block runs to
            // the end.
            D3DDriverPayload d3DDriverPayload = new D3DDriverPayload();
            bool resultStatus = false;

            try
            {
                // The ArgumentNullException thrown here is caught by the catch below, so a null
                // profile ends with a logged error and Status false rather than propagating to the
                // caller.
                if (profileTable is null)
                {
                    LoggingServices.Instance.WriteLine<D3DDriverPayload>("SetD3DDriverProfile. Null", LogLevel.Error);
                    throw new ArgumentNullException(nameof(profileTable));
                }

                // This flag is set on the cache before either send below (SetAdaptiveTessellation
                // or SetD3DApplicationSettings), so whichever one reaches the driver first carries
                // it.
                _globalSettings.ApplicationProfileExist = true;
                D3DApplicationSettings appSettings = GetD3DDefaultApplicationSettings();

                // Only the value 1 enables tessellation; 0 or any other number disables it. On a
                // platform without the feature the call changes nothing.
                if (profileTable.AdaptiveTessellation == 1)
                {
                    SetAdaptiveTessellation(true);
                }
                else
                {
                    SetAdaptiveTessellation(false);
                }

                // The level is only consulted when filtering is ForcedOn; for example ForcedOn
                // with X8 gives the 8X value, while ForcedOff with X16 still gives application
                // choice.
                appSettings.AnisotropicFilteringValue = SetAnisotropicValues(profileTable.AnisotropicFiltering, profileTable.AnisotropicFilteringLevel);
                appSettings.VerticalSyncValue = GetVerticalSyncValue(profileTable.VerticalSync);

                // The result must be assigned back: D3DApplicationSettings is a value type (it
                // satisfies DriverInterface<T>'s struct constraint), so the method changes its own
                // copy and returns it.
                appSettings = SetAntialiasingValues(appSettings, profileTable.AntiAliasing, profileTable.AntiAliasingType);

                // Any mode other than Quality, including unknown enum values, ends up as the
                // performance trilinear filter.
                switch (profileTable.TextureFilteringMode)
                {
                    case TextureFilterMode.Performance:
                        appSettings.TextureFilterMode = TEXTUREFILTER.TRILINEAR_FILTER_PERFORMANCE;
                        break;
                    case TextureFilterMode.Quality:
                        appSettings.TextureFilterMode = TEXTUREFILTER.TRILINEAR_FILTER_QUALITY;
                        break;
                    default:
                        appSettings.TextureFilterMode = TEXTUREFILTER.TRILINEAR_FILTER_PERFORMANCE;
                        break;
                }

                string appName = string.Empty;
                // An executable path wins over a game name. For "C:\Games\foo.exe" the record
                // stores the full path while the registry value is named "foo.exe"; a relative
                // path is resolved against the current working directory, and an invalid one
                // throws into the catch below.
                if ((!string.IsNullOrEmpty(profileTable.ExecutableLocation)))
                {
                    appSettings.strApplicationName = Path.GetFullPath(profileTable.ExecutableLocation);
                    appName = Path.GetFileName(profileTable.ExecutableLocation);
                }
                else if (!string.IsNullOrEmpty(profileTable.GameName))
                {
                    // Without an executable, a game named "Foo" is stored as "Foo" inside the
                    // record and under the registry value name "Foo.demo".
                    appName = profileTable.GameName + ".demo";
                    appSettings.strApplicationName = profileTable.GameName;
                }

                // With neither an executable nor a name, nothing is written to the registry, yet
                // Status still ends up true and the tessellation change above has already been
                // sent.
                if (!string.IsNullOrEmpty(appName))
                {
                    SetD3DApplicationSettings(appName, appSettings);
                }
                else
                {
                    LoggingServices.Instance.WriteLine<D3DDriverInterface>($"SetD3DDriverProfile. Program name and Program EXE is empty: could be demo mode.", LogLevel.Error);
                }

                resultStatus = true;

            }
            catch (Exception ex)
            {
                // Every failure, including the null-argument case, ends here; the exception is
                // logged, not rethrown, and the caller sees it only through Status false.
                if (ex.InnerException != null)
                {
                    LoggingServices.Instance.WriteLine<D3DDriverInterface>($"SetD3DDriverProfile. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                }
                else
                {
                    LoggingServices.Instance.WriteLine<D3DDriverInterface>($"SetD3DDriverProfile. Exception:{ex.Message}", LogLevel.Error);
                }
            }

            d3DDriverPayload.Status = resultStatus;
            return d3DDriverPayload;
        }

        /// <summary>
        /// Get vertical sync value.
        /// </summary>
        /// <param name="type">Vertical sync value.</param>
        /// <returns>Vertical sync</returns>
        private D3D_VERTICAL_SYNC GetVerticalSyncValue(VerticalSync type)
        {
            // Default and any unrecognized value both leave vertical sync to the application.
            switch (type)
            {
                case VerticalSync.AlwaysOff:
                    return D3D_VERTICAL_SYNC.CUSTOM_VSYNC_ALWAYS_OFF;
                case VerticalSync.AlwaysOn:
                    return D3D_VERTICAL_SYNC.CUSTOM_VSYNC_ALWAYS_ON;
                case VerticalSync.Default:
                    return D3D_VERTICAL_SYNC.CUSTOM_VSYNC_APPLICATION_CHOICE;
                default:
                    return D3D_VERTICAL_SYNC.CUSTOM_VSYNC_APPLICATION_CHOICE;
            }
        }

        /// <summary>
        /// Set anisotropic value.
        /// </summary>
        /// <param name="anisotropicFiltering">Anisotropic filtering.</param>
        /// <param name="anisotropicFilterLevel">Anisotropic filter level.</param>
        /// <returns>Anisotropic.</returns>
        private D3D_ANISOTROPIC_FILTERING SetAnisotropicValues(AnisotropicFiltering anisotropicFiltering, AnisotropicFilterLevel anisotropicFilterLevel)
        {
            D3D_ANISOTROPIC_FILTERING anisotropic;
            // ForcedOff and Default both map to application choice; no value forces filtering off,
            // so "off" means the driver does not override the game.
            switch (anisotropicFiltering)
            {
                case AnisotropicFiltering.ForcedOff:
                    anisotropic = D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_APPLICATION_CHOICE;
                    break;

                case AnisotropicFiltering.ForcedOn:
                    switch (anisotropicFilterLevel)
                    {
                        case AnisotropicFilterLevel.X2:
                            anisotropic = D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_2X;
                            break;
                        case AnisotropicFilterLevel.X4:
                            anisotropic = D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_4X;
                            break;
                        case AnisotropicFilterLevel.X8:
                            anisotropic = D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_8X;
                            break;
                        case AnisotropicFilterLevel.X16:
                            anisotropic = D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_16X;
                            break;
                        default:
                            anisotropic = D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_APPLICATION_CHOICE;
                            break;
                    }
                    break;

                case AnisotropicFiltering.Default:
                    anisotropic = D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_APPLICATION_CHOICE;
                    break;

                default:
                    anisotropic = D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_APPLICATION_CHOICE;
                    break;
            }
            return anisotropic;
        }

        /// <summary>
        /// Set anti aliasing values.
        /// </summary>
        /// <param name="appSettings">Application settings.</param>
        /// <param name="antiAliasing">Anti aliasing settings.</param>
        /// <param name="antiAliasingTypes">anti aliasing type.</param>
        /// <returns>D3DApplicationSettings.</returns>
        private D3DApplicationSettings SetAntialiasingValues(D3DApplicationSettings appSettings, AntiAliasing antiAliasing, AntiAliasingTypes antiAliasingTypes)
        {
            // MSAA and CMAA are always set as a pair. If antiAliasing matches none of the three
            // branches, the values passed in are returned unchanged, which from
            // SetD3DDriverProfile are the defaults (MSAA application choice, CMAA off).
            if (antiAliasing == AntiAliasing.ForcedOff)
            {
                appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_DISABLED;
                appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_SETTING_TURN_OFF;
            }
            else if (antiAliasing == AntiAliasing.Default)
            {
                appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_APPLICATION_CHOICE;
                appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_ENHANCE_APPLICATION;
            }
            else if (antiAliasing == AntiAliasing.ForcedOn)
            {
                switch (antiAliasingTypes)
                {
                    // Custom leaves multisampling to the application but overrides it with CMAA;
                    // every explicit sampling level below turns CMAA off so the two are never
                    // combined.
                    case AntiAliasingTypes.Custom:
                        appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_APPLICATION_CHOICE;
                        appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_OVERRIDE_APPLICATION;
                        break;

                    case AntiAliasingTypes.SamplingX2:
                        appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_2X;
                        appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_SETTING_TURN_OFF;
                        break;

                    case AntiAliasingTypes.SamplingX4:
                        appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_4X;
                        appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_SETTING_TURN_OFF;
                        break;

                    case AntiAliasingTypes.SamplingX8:
                        appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_8X;
                        appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_SETTING_TURN_OFF;
                        break;

                    case AntiAliasingTypes.SamplingX16:
                        appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_16X;
                        appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_SETTING_TURN_OFF;
                        break;

                    // An unknown type under ForcedOn falls back to the same pair as
                    // AntiAliasing.Default.
                    default:
                        appSettings.MSAAValue = D3D_MSAA.CUSTOM_MSAA_APPLICATION_CHOICE;
                        appSettings.CMAAValue = D3D_CMAA.D3D_CMAA_ENHANCE_APPLICATION;
                        break;
                }
            }

            return appSettings;
        }

        /// <summary>
        /// Delete the driver profile.
        /// </summary>
        /// <param name="profileName">Name of the profile.</param>
        /// <returns>D3DDeleteDriverPayload.</returns>
        public D3DDeleteDriverPayload DeleteD3DDriverProfile(string profileName)
        {
            D3DDeleteDriverPayload deleteDriverPayload = new D3DDeleteDriverPayload();
            bool resultStatus = false;

            // A null or empty name touches nothing and reports Status false. Only the HKLM value
            // under "3D" is deleted; the name must match the value name SetD3DDriverProfile wrote,
            // such as "foo.exe" or "Foo.demo".
            if (!string.IsNullOrEmpty(profileName))
            {
                RegistryService.DeleteHKLM("3D", profileName, true);
                resultStatus = true;
            }

            deleteDriverPayload.Status = resultStatus;
            return deleteDriverPayload;
        }

        #endregion
        #region Private Driver Profile Method

        /// <summary>
        /// Get the D3D default application settings.
        /// </summary>
        /// <returns>Default application settings.</returns>
        private D3DApplicationSettings GetD3DDefaultApplicationSettings()
        {
            // Baseline record with everything left to the application and CMAA off.
            // TextureFilterMode and strApplicationName keep the type's default values here;
            // SetD3DDriverProfile overwrites them.
            D3DApplicationSettings appSettings = new D3DApplicationSettings
            {
                AnisotropicFilteringValue = D3D_ANISOTROPIC_FILTERING.CUSTOM_ANISOTROPIC_APPLICATION_CHOICE,
                VerticalSyncValue = D3D_VERTICAL_SYNC.CUSTOM_VSYNC_APPLICATION_CHOICE,
                MSAAValue = D3D_MSAA.CUSTOM_MSAA_APPLICATION_CHOICE,
                CMAAValue = D3D_CMAA.D3D_CMAA_SETTING_TURN_OFF
            };

            return appSettings;
        }

        /// <summary>
        /// Get the D3D application settings.
        /// </summary>
        /// <param name="appName">Application name</param>
        /// <returns>D3DApplicationSettings</returns>
        private D3DApplicationSettings GetD3DApplicationSettings(string appName)
        {
            try
            {
                D3DApplicationSettings appSettings;
                object rawData = null;

                // A missing value yields null and falls back to defaults; an existing value is
                // taken to be binary, and a non-binary value makes the cast throw into the catch.
                rawData = RegistryService.ReadHKLM("3D", appName, true, false);
                if (rawData == null)
                {
                    appSettings = GetD3DDefaultApplicationSettings();
                }
                else
                {
                    byte[] adaptiveRawData = (byte[])rawData;
                    // GetStructure returns default(D3DApplicationSettings) instead of throwing
                    // when the stored bytes are shorter than the struct.
                    appSettings = DriverInterface<D3DApplicationSettings>.GetStructure(adaptiveRawData);
                }

                return appSettings;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<D3DDriverInterface>($"GetD3DApplicationSettings. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                // After logging, the caller receives a new plain Exception, so only the log keeps
                // the original message.
                throw new Exception();
            }
        }

        /// <summary>
        /// Get D3D default settings.
        /// </summary>
        /// <returns>D3D DefaultSettingModel.</returns>
        public DefaultSettingModel GetD3DDefaultSettings()
        {
            // These are profile-level defaults, not driver values. Fed through
            // SetD3DDriverProfile, they give application-choice anisotropy, vsync and MSAA, CMAA
            // enhancing the application, performance filtering and, since AdaptiveTessellation is
            // 1, tessellation enabled.
            DefaultSettingModel defaultSettingModel = new DefaultSettingModel
            {
                AnisotropicFiltering = AnisotropicFiltering.Default,
                AnisotropicFilteringLevel = AnisotropicFilterLevel.X2,
                VerticalSync = VerticalSync.Default,
                AntiAliasing = AntiAliasing.Default,
                AntiAliasingType = AntiAliasingTypes.Custom,
                AntiAliasingSamplingLevel = 1,
                TextureFiltering = 1,
                TextureFilteringMode = TextureFilterMode.Performance,
                FramePacing = 1,
                AdaptiveTessellation = 1,

            };

            return defaultSettingModel;
        }

        /// <summary>
        /// Set the D3D application settings.
        /// </summary>
        /// <param name="appName">Application name.</param>
        /// <param name="appSettings">Application settings.</param>
        public void SetD3DApplicationSettings(string appName, D3DApplicationSettings appSettings)
        {
            // The same byte image is used for both hives, so the HKCU and HKLM values are
            // identical; it is exactly SizeOf(D3DApplicationSettings) bytes, or one byte if
            // marshaling failed.
            byte[] rawData = DriverInterface<D3DApplicationSettings>.GetByteArray(appSettings);

            // The cached globals are sent before the registry writes, so flags set on
            // _globalSettings by the caller, such as ApplicationProfileExist, reach the driver
            // even when only application settings changed.
            SetD3DGlobalSettings();
            RegistryService.WriteHKCU("3D", appName, rawData, RegistryValueKind.Binary, true);
            RegistryService.WriteHKLM("3D", appName, rawData, RegistryValueKind.Binary, true);
        }

        #endregion

        #region Global Settings

        /// <summary>
        /// Get the default D3D global settings.
        /// </summary>
        /// <returns>Globals settings.</returns>
        private D3DGlobalSettings GetD3DDefaultGlobalSettings()
        {
            D3DGlobalSettings globalSettings = new D3DGlobalSettings();

            // Fallback used when the driver query fails: optimal mode on and the profile flag set.
            globalSettings.ApplicationOptimalModeEnable = D3D_AIL.AIL_ENABLE;
            globalSettings.ApplicationProfileExist = true;
            // Tessellation is only written when the platform supports it; otherwise the field
            // keeps the type's default value.
            if (this._gfxFeatures.AdaptiveTessellation)
            {
                globalSettings.AdaptiveTessellation = D3D_AT.CUSTOM_AT_DISABLE;
            }

            return globalSettings;
        }

        /// <summary>
        /// Get the D3D global settings.
        /// </summary>
        private void GetD3DGlobalSettings()
        {
            // Query Graphics Driver Escape function to get global settings
            EscapeCall escInterface = EscapeCall.GetEscapeInterface();
            // The query writes directly into the shared cache through ref, replacing anything set
            // earlier but not yet sent.
            bool result = escInterface.GetD3DGlobalSettings(ref _globalSettings);
            if (!result)
            {
                // Defaults are written back to the driver immediately, so after a failed read the
                // driver and the cache hold the same values.
                _globalSettings = GetD3DDefaultGlobalSettings();
                SetD3DGlobalSettings();
            }
        }

        /// <summary>
        /// Sets D3D global settings
        /// </summary>
        public void SetD3DGlobalSettings()
        {
            // Process Driver Escape function to set global settings            
            EscapeCall escInterface = EscapeCall.GetEscapeInterface();
            // Sends the whole cached struct, not a single field; any status the escape call
            // returns is ignored here.
            escInterface.SetD3DGlobalSettings(_globalSettings);
        }

        /// <summary>
        /// Startup pass for one adapter: sends the global settings read (or defaulted) by the
        /// constructor, so the driver holds a global record from the start.
        /// </summary>
        public void ProcessD3DStartupGlobal(LUID adapterId)
        {
            SetD3DGlobalSettings();
        }

        /// <summary>
        /// Sets the adaptive tessellation.
        /// </summary>
        /// <param name="bEnable">if set to <c>true</c> [b enable].</param>
        public void SetAdaptiveTessellation(bool bEnable)
        {
            // Unsupported platforms skip both the cache change and the driver call, so the request
            // is dropped without error.
            if (this._gfxFeatures.AdaptiveTessellation)
            {
                if (bEnable == true)
                {
                    _globalSettings.AdaptiveTessellation = D3D_AT.CUSTOM_AT_ENABLE;
                }
                else
                {
                    _globalSettings.AdaptiveTessellation = D3D_AT.CUSTOM_AT_DISABLE;
                }
                // Sending straight away also carries any other pending cache changes, for example
                // the ApplicationProfileExist flag set by SetD3DDriverProfile.
                SetD3DGlobalSettings();
            }
        }

        /// <summary>
        /// Gets the status if Adaptive Tessellation is enabled or not.
        /// </summary>
        /// <returns>Returns true if AT is enabled. Else returns false.</returns>
        public bool GetAdaptiveTessellation()
        {
            if (this._gfxFeatures.AdaptiveTessellation)
            {
                // Refreshes the cache first, so the answer reflects the driver rather than the
                // last local change. If the query fails, defaults (tessellation disabled) are
                // stored and sent, and the method returns false.
                GetD3DGlobalSettings();
                if (_globalSettings.AdaptiveTessellation == D3D_AT.CUSTOM_AT_ENABLE)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Marshaling helpers shared by registry storage and escape calls: a struct becomes exactly
    /// Marshal.SizeOf(T) bytes and back again.
    /// </summary>
    public static class DriverInterface<T> where T : struct //To avoid EscapeHeader being passed, make sure T is a struct other than class. 
    {
        /// <summary>
        /// Get structure.
        /// </summary>
        /// <typeparam name="T">Specify the instance type.</typeparam>
        /// <param name="rawData">RawData.</param>
        /// <returns>Instance of specified type.</returns>
        public static T GetStructure(byte[] rawData)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                // Exactly size bytes are copied. For example, with a 40-byte T and 32 input bytes
                // Marshal.Copy throws and default(T) is returned; with 48 input bytes the last 8
                // are ignored.
                int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
                ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                System.Runtime.InteropServices.Marshal.Copy(rawData, 0, ptr, size);
                T deviceData = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(T));
                // The unmanaged buffer is freed here on success and in the catch on failure, so it
                // is not kept past the call.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

                return deviceData;
            }
            catch (Exception e)
            {
                if (ptr != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                }

                if (e.InnerException != null)
                {
                    LoggingServices.Instance.WriteLine<AGSService>($"DriverInterface::GetStructure() - Exception:{e.Message}{e.InnerException}", LogLevel.Error);
                }
                else
                {
                    LoggingServices.Instance.WriteLine<AGSService>($"DriverInterface::GetStructure() - Exception:{e.Message}", LogLevel.Error);
                }
            }

            // Reached only after an exception, so a zeroed T means the bytes could not be read.
            return default(T);
        }

        /// <summary>
        /// Get byte array.
        /// </summary>
        /// <typeparam name="T">Specify the byte array type.</typeparam>
        /// <param name="item">Instance of the byte array type.</param>
        /// <returns>Byte array.</returns>
        public static byte[] GetByteArray(T item)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
                ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                // The struct is copied into a freshly allocated block of exactly SizeOf(T) bytes,
                // which is then copied out to a managed array of the same length.
                System.Runtime.InteropServices.Marshal.StructureToPtr(item, ptr, true);
                byte[] D3DData = new byte[size];
                System.Runtime.InteropServices.Marshal.Copy(ptr, D3DData, 0, size);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

                return D3DData;
            }
            catch (Exception e)
            {
                if (ptr != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                }

                if (e.InnerException != null)
                {
                    LoggingServices.Instance.WriteLine<AGSService>($"DriverInterface::GetByteArray() - Exception:{e.Message}{e.InnerException}", LogLevel.Error);
                }
                else
                {
                    LoggingServices.Instance.WriteLine<AGSService>($"DriverInterface::GetByteArray() - Exception:{e.Message}", LogLevel.Error);
                }
            }

            // Reached only after an exception; the one-byte array is shorter than any real T, so
            // GetStructure on it returns default(T).
            return new byte[1];
        }

        /// <summary>
        /// Invoke escape.
        /// </summary>
        /// <param name="escapeHeader">This structure contains the Escape Header information to be used by Gen9 and Gen11 GPUs. Majore escape code is set here.</param>
        /// <param name="EscapeData">This data buffer changes based on the context of escape code.</param>
        /// <param name="bRawData">Boolean to mark that data buffer if of type System.Object or a Structure.</param>
        /// <returns>D3D Status</returns>
        public static NativeMethods.NTStatus InvokeDriverEscape(GFX_ESCAPE_HEADER escapeHeader, ref T EscapeData, bool bRawData = false)
        {
            // Stays Unsuccessful if anything fails before the escape call; the catch below does
            // not change it.
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;

            try
            {
                D3DKMT_ESCAPE escape = new D3DKMT_ESCAPE();

                // An adapter handle of 0 means none could be opened; the method returns
                // InvalidDisplayAdapter before allocating anything or calling the driver.
                escape.hAdapter = GfxDeviceAdapter.OpenAdapter();
                if (escape.hAdapter == 0)
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeDriverEscape could not find Intel Adapter, enable to process escape call: " + escapeHeader.uiMinorEscapeCode.ToString(), LogLevel.Error);
                    return NativeMethods.NTStatus.InvalidDisplayAdapter;
                }

                escape.Type = D3DKMT_ESCAPETYPE.D3DKMT_ESCAPE_DRIVERPRIVATE;

                Int32 dataSize = 0;
                byte[] Data;

                /// Copy the data based on the type of data - either a Raw Data or Type T
                /// If Raw Data is passed, the data structure contains byte size and data information
                if (bRawData)
                {
                    // The raw path only works when T is RAWDATA itself: Convert.ChangeType throws
                    // for any other non-convertible struct, and the catch then returns
                    // Unsuccessful. dwSize must not exceed the length of rawData, or the copy
                    // below throws.
                    RAWDATA structRawData = (RAWDATA)Convert.ChangeType(EscapeData, typeof(RAWDATA));
                    dataSize = (int)structRawData.dwSize;
                    Data = structRawData.rawData;
                }
                else
                {
                    // For a struct payload the size is the marshaled size of T, and GetByteArray
                    // produces exactly that many bytes.
                    dataSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
                    Data = DriverInterface<T>.GetByteArray(EscapeData);
                }

                int headerSize = System.Runtime.InteropServices.Marshal.SizeOf(escapeHeader);

                // The driver receives one buffer with the header first and the payload right after
                // it; for example, a 16-byte header and a 24-byte payload give a 40-byte buffer,
                // with the payload starting at offset 16.
                escape.PrivateDriverDataSize = (uint)(dataSize + headerSize);
                byte[] EscapeHeader = DriverInterface<GFX_ESCAPE_HEADER>.GetByteArray(escapeHeader);
                byte[] pData = new byte[escape.PrivateDriverDataSize];

                // Copy the header and data into a unified structure
                System.Array.Copy(EscapeHeader, pData, headerSize);
                System.Array.Copy(Data, 0, pData, headerSize, dataSize);

                IntPtr EscapeDataPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)escape.PrivateDriverDataSize);
                System.Runtime.InteropServices.Marshal.Copy(pData, 0, EscapeDataPointer, (int)escape.PrivateDriverDataSize);
                escape.pPrivateDriverData = EscapeDataPointer;

                // Make the driver escape call
                status = NativeMethods.D3DKMTEscape(ref escape);

                // A failed status is logged at verbose level only, and the buffer is still copied
                // back below; the caller must check the returned status.
                if (status != NativeMethods.NTStatus.Success)
                {
                    string hexStatus = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:X}", status);
                    string errorText = Enum.GetName(typeof(NativeMethods.NTStatus), status);

                    string escapeDataText = string.Empty;

                    // Gen9 cores name the minor code from one enum and all other cores from
                    // another; Enum.GetName returns null for an undefined code, which concatenates
                    // as empty text.
                    if (SystemInformationHandler.PlatformCapability.GenCore == CoreFamily.Gen9)
                    {
                        escapeDataText = Enum.GetName(typeof(EscapeCallGen9.CUI_COM_FUNCTIONS), escapeHeader.uiMinorEscapeCode);
                    }
                    else
                    {
                        escapeDataText = Enum.GetName(typeof(EscapeCallGen11.DD_ESCAPE_FUNC), escapeHeader.uiMinorEscapeCode);
                    }

                    LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeDriverEscape->D3DKMTEscape failed. Escape Code:" + escapeDataText + ":"
                                                                                    + escapeHeader.uiMinorEscapeCode.ToString() + " Error Code: " + errorText + ":0x" + hexStatus,
                                                                                    LogLevel.Verbose);
                }

                /// Copy the Driver data from global memory to Managed memory
                System.Runtime.InteropServices.Marshal.Copy(EscapeDataPointer, pData, 0, (int)escape.PrivateDriverDataSize);
                // Only the payload part of the driver's reply is copied back; the header bytes are
                // dropped. On the raw path Data is the same array as the caller's rawData field,
                // so the reply lands in that array in place.
                System.Array.Copy(pData, headerSize, Data, 0, dataSize);

                // A struct payload is rebuilt from the reply and returned through the ref
                // parameter; a raw payload needs no rebuild because its array was already updated.
                if (!bRawData)
                {
                    EscapeData = DriverInterface<T>.GetStructure(Data);
                }

                // Freeing and closing happen only on the normal path after the escape call.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(EscapeDataPointer);
                GfxDeviceAdapter.CloseAdapter(escape.hAdapter);
            }
            catch
            {
                // Any exception is logged with the minor code and swallowed. The status returned
                // is whatever was last assigned: Unsuccessful if the escape was never made,
                // otherwise the driver's result.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeDriverEscape Call failed. Enum Value: " + escapeHeader.uiMinorEscapeCode.ToString(), LogLevel.Error);
            }

            return status;
        }
    }
}
