/*
 * Runs the tray's startup work as a series of independent steps, each wrapped in its own error
 * handling so that one failure is logged without stopping the others. Startup.Invoke first
 * refreshes the cached service-availability flag, then syncs the hotkey preference between the
 * registry and the database, reapplies power settings to each Intel graphics adapter, and
 * continues with the D3D and logging steps. ServiceStartup sends the database path to the service
 * only when the cached flag reads true. VideoStartup turns off split-screen preview, copies two
 * registry values into the preferences table, and pushes the active row's video settings to the
 * driver.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using MIVOVEX.DataAccessLibrary.Model;
using MIVOVEX.ML.BackgroundSysTray.ServiceModel;
using MIVOVEX.ML.BackgroundSysTray.Customization;
using IXROREL.CommonLibrary.Constants;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Enums;
using IXROREL.CommonLibrary.Model.Settings;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Power;
using PellaRel.ZALSAREL.Proxies;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc.Model;

namespace MIVOVEX.ML.BackgroundSysTray.Startup
{
    internal class SystemStartup
    {
        public async Task Invoke(IntPtr formHandle)
        {
            try
            {
                var hotkeysEnabled = SystemCustomization.EnableHotKeysValueInRegistry();

				// Bool in DB, int in Registry
				var hotKeysEnabledBool = false;
                var getHotKeysOptimizationInDatabase = await SystrayAppContext.Database.GetPreferencesSettingAsync(Constants.Database.HotKeys.EnableHotKeys);
	            // Falls back to the registry when the row is missing (null or Id not above 0) or
	            // its Value is not a bool string. For example, registry 1 with no row saves "True"
	            // and enables hotkeys, while a valid stored "False" wins over the registry value.
	            if (!(getHotKeysOptimizationInDatabase?.Id > 0) || !bool.TryParse(getHotKeysOptimizationInDatabase?.Value, out hotKeysEnabledBool))
				{
					var item = new MIVOVEX.DataAccessLibrary.Model.PreferencesTable { Name = Constants.Database.HotKeys.EnableHotKeys, Value = (hotkeysEnabled == 1).ToString() };
					await SystrayAppContext.Database.SavePreferencesAsync(item);
					hotKeysEnabledBool = hotkeysEnabled == 1;
				}

				// Receives the resolved flag whether it came from the database or from the
				// registry fallback.
				HotKey.HotKeyManager.CreateOrUpdateHotKeyManager(formHandle, hotKeysEnabledBool, true);
			}
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<SystemStartup>("Invoke HotKeys Failed", LogLevel.Error);
            }
        }
    }

    internal class PowerStartup : BaseServiceHandler
    {
        public async Task Invoke()
        {
            try
            {
                LoggingServices.Instance.WriteLine<PowerStartup>("Doing PowerStartup.");

                // There are circumstances where the power settings can become invalid/corrupt
                // Re-apply power settings whenever the tray runs to account for the bad settings
                 var gAdapterList = new EscapeCall().GetGraphicsAdapters(false);
                 // Only adapters whose bIntelAdapter field is set are handled; when the list
                 // contains none, the loop does nothing.
                 var iGpuIDs = from iGpu in gAdapterList where iGpu.bIntelAdapter select iGpu;
                 foreach (var iGpu in iGpuIDs)
                 {
                    // Each adapter's ID is serialized to JSON on its own, so ReapplyPowerSettings
                    // is called once per adapter.
                    var json = JsonConvert.SerializeObject(iGpu.AdapterID);
                    CorePowerManager.ReapplyPowerSettings(json); 
                 }
            }
            catch (Exception exception)
            {
                LoggingServices.Instance.WriteLine<PowerStartup>(
                    $"PowerStartup failed. Exception: {exception.Message}{exception.InnerException}", LogLevel.Error);
            }
        }
    }

    public class ServiceStartup
    {
        private readonly string _appdataDBPath;

        public ServiceStartup(string appDataPath)
        {
            _appdataDBPath = appDataPath;
        }

        public async Task Invoke()
        {
            try
            {
                // Relies on the cached flag written by CheckServiceAvailabilityAsync; if the key
                // has never been written, the result is false and nothing is sent.
                var serverAvailability = await BaseServiceHandler.ServiceAvailableAsync();

                if (serverAvailability)
                {
                    IGCCClient igccClient = new IGCCClient();

                    try
                    {
                        var DbPath = Path.Combine(_appdataDBPath, "IGCCTray.db");

                        var data = new SystemSvcInputData()
                        {
                            DBPath = DbPath
                        };

                        // The DB path is sent as the JSON of SystemSvcInputData, using the fixed
                        // identifier string as the first argument.
                        await igccClient.SetSystemSettingsAsync("f8e4600c-443c-43f3-a802-a17a60cc0ec9", JsonConvert.SerializeObject(data));

                        igccClient.Close();
                    }
                    catch (Exception ex)
                    {
                        LoggingServices.Instance.WriteLine<VideoStartup>("Invoke Setting system settings failed:" + ex.Message +
                                                                          ex.InnerException + " " +
                                                                          ex.StackTrace, LogLevel.Error);
                        // Abort rather than Close, since the channel may be faulted after a failed
                        // call.
                        igccClient.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<VideoStartup>("Invoke ServiceStartup Failed:" + ex.Message + ex.InnerException +
                                                                  " " + ex.StackTrace, LogLevel.Error);
            }
        }
    }

    public class Startup
    {
        public async Task Invoke(IntPtr formHandle)
        {
            try
            {
                LoggingServices.Instance.WriteLine<Startup>("Startup beginning.");

                // Runs first so that the availability flag in local settings reflects this run
                // before anything that reads it.
                await BaseServiceHandler.CheckServiceAvailabilityAsync();

                await new SystemStartup().Invoke(formHandle);

                await new PowerStartup().Invoke();

                await new D3DStartup().Invoke();

                await new LoggingStartup().Invoke();

                LoggingServices.Instance.WriteLine<Startup>("Startup finished.");
            }
            catch (Exception exception)
            {
                LoggingServices.Instance.WriteLine<Startup>(
                    $"Uncaught exception in Startup. Exception: {exception.Message}{exception.InnerException}", LogLevel.Error);
            }
        }
    }

    internal class VideoStartup
    {
        public async Task Invoke()
        {
			try
			{
				// Has its own try block, so a split-screen failure does not prevent the video
				// settings below from being initialized.
				new VideoInterface().SplitScreenPreview(false);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<VideoStartup>("SplitScreen Invoke VideoStartup:" + ex.Message + ex.InnerException + " " + ex.StackTrace, LogLevel.Error);
			}
			try
			{
				LoggingServices.Instance.WriteLine<VideoStartup>("Initializing Video Settings");

				int enableACE = VideoCustomization.EnableACEValueInRegistry();
				int enableSTE = VideoCustomization.EnableSTEValueInRegistry();

				// SaveToDatabase returns void, so these two writes proceed without Invoke waiting
				// on them; its errors are caught and logged inside it.
				SaveToDatabase(enableACE, Constants.Database.VideoSettings.EnableACE);
				SaveToDatabase(enableSTE, Constants.Database.VideoSettings.EnableSTE);

				// Starts at -1 so that a failed registry read still lets the settings be
				// reapplied; only a value of exactly 1 skips that step.
				int ignoreMediaStartup = -1;
				try
				{
					ignoreMediaStartup = RegistryService.GetRegDriverInfo<int>("IgnoreIGCCMediaStartup", Microsoft.Win32.RegistryValueKind.DWord);
					LoggingServices.Instance.WriteLine<VideoStartup>($"Video startup is {(ignoreMediaStartup == 1 ? "skipped" : "invoked")}");
				}
				catch (Exception ex)
				{
					LoggingServices.Instance.WriteLine<VideoStartup>($"VideoStartup.Invoke {ex.Message}{ex.InnerException}", LogLevel.Error);
				}

				// Reapply Video settings, if not 
				if (ignoreMediaStartup != 1)
				{
					List<VideoSettingsTable> settingsList = await SystrayAppContext.Database.GetAllVideoSettingsAsync();
					// If no row has isActive equal to 1, this freshly constructed row with its
					// default field values is what gets sent.
					var activeVideoSettings = new VideoSettingsTable();
					foreach (VideoSettingsTable item in settingsList)
					{
						if (item.isActive == 1)
						{
							activeVideoSettings = item;
							break;
						}
					}

					var allSettings = new AllVideoSettings
					{
						ContrastEnhancement = new VideoContrastEnhancementPayload(activeVideoSettings.ContrastEnhancementEnabled == 1, activeVideoSettings.ContrastEnhancementValue),
						SCC = new VideoStandardColorCorrectionPayload(activeVideoSettings.StandardColorCorrectionEnabled == 1, activeVideoSettings.StandardColorCorrectionBrighntess,
							activeVideoSettings.StandardColorCorrectionContrast, activeVideoSettings.StandardColorCorrectionHue, activeVideoSettings.StandardColorCorrectionSaturation),
						TCC = new VideoTotalColorCorrectionPayload(activeVideoSettings.TotalColorCorrectionEnabled == 1, activeVideoSettings.TotalColorCorrectionRed,
							activeVideoSettings.TotalColorCorrectionGreen, activeVideoSettings.TotalColorCorrectionBlue, activeVideoSettings.TotalColorCorrectionCyan,
							activeVideoSettings.TotalColorCorrectionMagenta, activeVideoSettings.TotalColorCorrectionYellow),
						Sharpness = new VideoSharpnessPayload(activeVideoSettings.SharpnessEnabled == 1, activeVideoSettings.SharpnessValue),
						SkinTone = new VideoSkinToneEnhancementPayload(activeVideoSettings.SkinToneEnhancementEnabled == 1, activeVideoSettings.SkinToneEnhancementValue),
						NoiseReduction = new VideoNoiseReductionPayload(activeVideoSettings.NoiseReductionEnabled == 1, activeVideoSettings.NoiseReductionValue),
						FilmModeDetection = new VideoFilmModeDetectionPayload(activeVideoSettings.FilmModeDetectionEnabled == 1),
						InputRange = new VideoInputRangePayload(activeVideoSettings.InputRange switch
						{
							0 => VideoInputRangeEnum.Enum_VID_AUTO,
							1 => VideoInputRangeEnum.Enum_VID_FULLRANGERGB,
							2 => VideoInputRangeEnum.Enum_VID_LIMITEDRANGERGB,
							_ => VideoInputRangeEnum.Enum_VID_AUTO,
						}),
					};

					// The whole set of payloads is serialized into a single JSON string and
					// applied in one call.
					await VideoHandler.SetAllVideoSettings(JsonConvert.SerializeObject(allSettings));
                    LoggingServices.Instance.WriteLine<VideoStartup>("Initializing Video Settings set");
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<VideoStartup>("Invoke Video Settings Failed:" + ex.Message + ex.InnerException + " " + ex.StackTrace, LogLevel.Error);
			}
		}
		private async void SaveToDatabase(int value, string dbKey)
		{
			try
			{
				var settings = await SystrayAppContext.Database.GetPreferencesSettingAsync(dbKey);
				// Updates the existing row when one is found with a positive Id and otherwise
				// inserts a new one; the value is written as invariant-culture digits, so 1
				// becomes "1".
				if (settings != null && settings.Id > 0)
				{
					settings.Name = dbKey;
					settings.Value = value.ToString(CultureInfo.InvariantCulture);
					await SystrayAppContext.Database.SavePreferencesAsync(settings);
				}
				else
				{
					var item = new MIVOVEX.DataAccessLibrary.Model.PreferencesTable() { Name = dbKey, Value = value.ToString(CultureInfo.InvariantCulture) };
					await SystrayAppContext.Database.SavePreferencesAsync(item);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<VideoStartup>("SaveToDatabase Failed: " + ex.Message + ex.InnerException + " " + ex.StackTrace, LogLevel.Error);
			}
		}

    }
}
