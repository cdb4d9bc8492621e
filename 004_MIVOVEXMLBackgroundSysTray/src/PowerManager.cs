/*
 * Forwards operating-system power-mode changes to the MIVOVEX app and wraps the CorePowerManager
 * display-power calls. A power event enters through SystemPowerChangeEvent and goes to
 * ProcessPowerChange. A resume or status change is sent through
 * SystrayAppContext.Instance.SendDataToMIVOVEXApp under the "PowerChange" category, while a
 * suspend runs ProcessAppSuspend, which may close the tray app. Each setter packs its arguments
 * into JSON strings, calls the matching CorePowerManager method and deserializes the JSON reply
 * into a PowerResultPayload. Exceptions are logged and reported as Success = false. The class
 * keeps no state between calls, so the methods can be called in any order.
 */
using Microsoft.Win32;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Power;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Power;
using System;
using Windows.Storage;

namespace MIVOVEX.ML.BackgroundSysTray
{
    public static class PowerManager
    {
        /// <summary>
        /// The body is empty, so calling this has no effect and no setup is needed before the other
        /// methods.
        /// </summary>
        public static void InitPowerManager()
        {
        }

        /// <summary>
        /// The signature matches a PowerModeChanged event handler (object sender,
        /// PowerModeChangedEventArgs), so it can be attached to that event directly.
        /// </summary>
        public static void SystemPowerChangeEvent(object sender, PowerModeChangedEventArgs eArg)
        {
            try
            {
                ProcessPowerChange(eArg);
            }
            catch (Exception e)
            {
                // The message and inner exception are concatenated into one log line, and the
                // exception is not rethrown to the event source.
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SystemPowerChangeEvent. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// Because this is async void, it returns to its caller at the first incomplete await, so a
        /// resume or status message may still be in flight after the event handler has returned.
        /// </summary>
        public static async void ProcessPowerChange(PowerModeChangedEventArgs powerEventArgs)
        {
            if (powerEventArgs == null)
            {
                LoggingServices.Instance.WriteLine<PowerModeChangedEventArgs>($"ProcessPowerChange. Null", LogLevel.Error);
                // A null argument is logged and then rejected rather than treated as an unknown
                // mode.
                throw new ArgumentNullException(nameof(powerEventArgs));
            }

            // Resume maps to "PowerResume" and StatusChange to "PowerStatus", each with an empty
            // third argument. Suspend is handled locally and sends nothing to the app, and any
            // other mode is ignored.
            switch (powerEventArgs.Mode)
            {
                case PowerModes.Resume:
                    LoggingServices.Instance.WriteLine<SystrayAppContext>($"Power Change - Resume", LogLevel.Info);
                    await SystrayAppContext.Instance.SendDataToMIVOVEXApp("PowerChange", "PowerResume", "");
                    break;
                case PowerModes.Suspend:
                    LoggingServices.Instance.WriteLine<SystrayAppContext>($"Power Change - Suspend", LogLevel.Info);
                    // Runs synchronously, so any decision to close the app is made before this
                    // handler finishes.
                    ProcessAppSuspend();
                    break;
                case PowerModes.StatusChange:
                    LoggingServices.Instance.WriteLine<SystrayAppContext>($"Power Change - Status Change", LogLevel.Info);
                    await SystrayAppContext.Instance.SendDataToMIVOVEXApp("PowerChange", "PowerStatus", "");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends a "PowerChange"/"PowerSettingsChange" message; the log line is written only after
        /// the send has completed.
        /// </summary>
        public static async void NotifyPowerSettingsChange()
        {
            await SystrayAppContext.Instance.SendDataToMIVOVEXApp("PowerChange", "PowerSettingsChange", "");
            LoggingServices.Instance.WriteLine<SystrayAppContext>($"Power Change - Status Change", LogLevel.Info);
        }

        /// <summary>
        /// The plan and charge type are wrapped in a PowerPlanPayload, and both that and the
        /// adapter LUID travel to the core library as JSON strings.
        /// </summary>
        public static PowerResultPayload SetPanelSelfRefresh(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType, LUIDPayload adapterID)
        {
            PowerResultPayload powerResult = new PowerResultPayload();
            powerResult.Success = true;
            try
            {
                PowerPlanPayload powerRequest = new PowerPlanPayload
                {
                    PowerPlanTypes = powerPlan,
                    PowerCharge = chargeType
                };
                var result = CorePowerManager.SetPanelSelfRefresh(enable, JsonConvert.SerializeObject(powerRequest), JsonConvert.SerializeObject(adapterID));
                // On success the whole payload is replaced by the core library's reply, so Success
                // and every other field come from that reply, not from the defaults set above.
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                // On failure the caller gets the freshly constructed payload with only Success
                // changed to false; its other fields keep their defaults.
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetPanelSelfRefresh. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        public static PowerResultPayload SetLace(bool enable, string displayId)
        {
            PowerResultPayload powerResult = new PowerResultPayload();
            powerResult.Success = true;
            try
            {
                // The display id is passed through as a plain string, while the other setters
                // serialize their adapter LUID to JSON first.
                var result = CorePowerManager.SetLace(enable, displayId);
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetLace. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        public static PowerResultPayload SetEBLG(bool enable, LUIDPayload adapterID)
        {
            PowerResultPayload powerResult = new PowerResultPayload();
            powerResult.Success = true;
            try
            {
                // Sends only the enable flag and the serialized adapter; no power plan or charge
                // type is involved.
                var result = CorePowerManager.SetEBLG(enable, JsonConvert.SerializeObject(adapterID));
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetEBLG. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        public static PowerResultPayload SetDRRSLevel(uint value, LUIDPayload adapterID)
        {
            PowerResultPayload powerResult = new PowerResultPayload();
            powerResult.Success = true;
            try
            {
                // The level is passed to the core library unchanged, so this layer applies no
                // range check to it.
                var result = CorePowerManager.SetDRRSLevel(value, JsonConvert.SerializeObject(adapterID));
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetDRRSLevel. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        public static PowerResultPayload SetPowerPlan(PowerPlanTypes powerPlan, PowerCharge chargeType, LUIDPayload adapterID)
        {
            // Unlike most setters, Success is not preset here; it comes from the core reply, or is
            // set to false when an exception is caught.
            PowerResultPayload powerResult = new PowerResultPayload();
            try
            {
                PowerPlanPayload powerRequest = new PowerPlanPayload
                {
                    PowerPlanTypes = powerPlan,
                    PowerCharge = chargeType
                };
                var result = CorePowerManager.SetPowerPlan(JsonConvert.SerializeObject(powerRequest), JsonConvert.SerializeObject(adapterID));
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetPowerPlan. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        public static PowerResultPayload SetDPST(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType, LUIDPayload adapterID)
        {
            PowerResultPayload powerResult = new PowerResultPayload();
            powerResult.Success = true;
            try
            {
                PowerPlanPayload powerRequest = new PowerPlanPayload
                {
                    PowerPlanTypes = powerPlan,
                    PowerCharge = chargeType
                };
                // Follows the same request shape as SetPanelSelfRefresh: enable flag, serialized
                // plan and charge, serialized adapter.
                var result = CorePowerManager.SetDPST(enable, JsonConvert.SerializeObject(powerRequest), JsonConvert.SerializeObject(adapterID));
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetDPST. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        public static PowerResultPayload SetDPSTLevel(int level, PowerPlanTypes powerPlan, PowerCharge chargeType, LUIDPayload adapterID)
        {
            PowerResultPayload powerResult = new PowerResultPayload();
            powerResult.Success = true;
            try
            {
                PowerPlanPayload powerRequest = new PowerPlanPayload
                {
                    PowerPlanTypes = powerPlan,
                    PowerCharge = chargeType
                };
                // The level is an int passed through as-is, alongside the same serialized plan,
                // charge and adapter as SetDPST.
                var result = CorePowerManager.SetDPSTLevel(level, JsonConvert.SerializeObject(powerRequest), JsonConvert.SerializeObject(adapterID));
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetDPSTLevel. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        public static PowerResultPayload SetEPSM(bool enable, PowerPlanTypes powerPlan, PowerCharge chargeType, LUIDPayload adapterID)
        {
            PowerResultPayload powerResult = new PowerResultPayload();
            powerResult.Success = true;
            try
            {
                PowerPlanPayload powerRequest = new PowerPlanPayload
                {
                    PowerPlanTypes = powerPlan,
                    PowerCharge = chargeType
                };
                // Uses the same request shape and error handling as SetDPST.
                var result = CorePowerManager.SetEPSM(enable, JsonConvert.SerializeObject(powerRequest), JsonConvert.SerializeObject(adapterID));
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetEPSM. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        public static PowerResultPayload SetAdaptiveBrightness(bool enable, LUIDPayload adapterID)
        {
            PowerResultPayload powerResult = new PowerResultPayload();
            try
            {
                //Brightness control is applicable only on AC
                PowerPlanPayload powerRequest = new PowerPlanPayload
                {
                    PowerPlanTypes = PowerPlanTypes.ActiveScheme,
                    PowerCharge = PowerCharge.AC
                };
                // Because the plan and charge are fixed to ActiveScheme and AC above, callers
                // cannot choose another plan or DC for this setting.
                var result = CorePowerManager.SetAdaptiveBrightness(enable, JsonConvert.SerializeObject(powerRequest), JsonConvert.SerializeObject(adapterID));
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetAdaptiveBrightness. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        /// <summary>
        /// On failure the caller receives an empty PowerFeatureSettingsPayload, and the error shows
        /// up only in the log.
        /// </summary>
        public static PowerFeatureSettingsPayload GetAllInitializationFeatures()
        {
            PowerFeatureSettingsPayload featurePayload = new PowerFeatureSettingsPayload();
            try
            {
                var allFeat = CorePowerManager.GetAllInitializationFeatures();
                featurePayload = JsonConvert.DeserializeObject<PowerFeatureSettingsPayload>(allFeat);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"GetAllInitializationFeatures. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return featurePayload;
        }
        /// <summary>
        /// Sets the enable flag and the level in a single core call, whereas SetDRRSLevel changes
        /// only the level.
        /// </summary>
        public static PowerResultPayload SetDRRS(bool value, uint level, LUIDPayload adapterID)
        {
            PowerResultPayload powerResult = new PowerResultPayload();
            try
            {
                var result = CorePowerManager.SetDRRS(value, level, JsonConvert.SerializeObject(adapterID));
                powerResult = JsonConvert.DeserializeObject<PowerResultPayload>(result);
            }
            catch (Exception e)
            {
                powerResult.Success = false;
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"SetDRRS. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return powerResult;
        }

        /// <summary>
        /// Closes the tray app on suspend only when a stored flag says the app is suspended and
        /// Windows is not set to restart apps; otherwise it leaves the app running.
        /// </summary>
        private static void ProcessAppSuspend()
        {
            try
            {
                // On builds below 19041 nothing is checked and the app keeps running.
                if (Environment.OSVersion.Version.Build >= 19041)
                {
                    ApplicationDataContainer settingsForProcess = ApplicationData.Current.LocalSettings;
                    // The stored value can be of any type, since it is turned to text and parsed
                    // as a bool. A boxed true gives "True", which parses to true; a missing, null
                    // or non-boolean value skips the exit path entirely.
                    if (settingsForProcess.Values.TryGetValue("AppSuspendedKey", out object appSuspendedKey) && appSuspendedKey != null && bool.TryParse(appSuspendedKey.ToString(), out var appSuspended))
                    {
                        if (appSuspended)
                        {
                            int result = 0;
                            // Reads the per-user RestartApps value under the WinLogon key.
                            object restartApps = RegistryService.ReadHKCU(@"Software\Microsoft\Windows NT\CurrentVersion\WinLogon", "RestartApps", false, true);
                            if (restartApps != null)
                            {
                                // A missing value leaves result at 0. If the value is not a boxed
                                // int, the cast throws, the catch below logs it, and the app is
                                // not closed.
                                result = (int)restartApps;
                            }
                            LoggingServices.Instance.WriteLine<SystrayAppContext>($"Power Change - RestartApps val: " + result.ToString(), LogLevel.Info);

                            // With RestartApps of 1 the app stays open. Any other value, including
                            // 0 when the value is absent, leads to the exit below.
                            if (result != 1)
                            {
                                LoggingServices.Instance.WriteLine<SystrayAppContext>($"Power Change - Exiting app as no UI", LogLevel.Info);
                                // Ends the tray app's Windows Forms message loops, which shuts the
                                // process down.
                                System.Windows.Forms.Application.Exit();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure reading settings or the registry is only logged, so a suspend never
                // fails because of this check.
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"ProcessAppSuspend. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
        }
    }
}
