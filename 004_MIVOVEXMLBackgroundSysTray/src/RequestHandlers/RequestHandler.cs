/*
 * Dispatches bridge commands from the UI app to the tray's handlers and hands back each handler's
 * result as an object for the reply. GetResponse switches on the command and reads the typed
 * request payload out of the ValueSet with GetRequestPayload. Display setters share SetDisplay,
 * which stamps the setting type onto the payload. Power commands share GetPowerResponse, which
 * maps PowerRequestPayload fields to PowerManager setters and answers feature queries through
 * CorePowerManager. RequestHandler has no fields, so each call depends only on its command and
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MIVOVEX.DataAccessLibrary.Model;
using MIVOVEX.ML.BackgroundSysTray.Startup;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using IXROREL.CommonLibrary.Model.Bridge.Game;
using IXROREL.CommonLibrary.Model.ControlCenter;
using IXROREL.CommonLibrary.Model.Power;
using CustomScaling = IXROREL.CommonLibrary.Model.Display.CustomScaling;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Power;
using Windows.Foundation.Collections;
using Windows.Storage;

namespace MIVOVEX.ML.BackgroundSysTray.RequestHandlers
{
    /// <summary>
    /// Answers every bridge command that SystrayAppContext does not handle itself. A command
    /// without a handler gives null, so the reply carries only its status.
    /// </summary>
    public class RequestHandler
    {
        /// <summary>
        /// The request payload, read the way AllComponentInitializer reads it.
        /// </summary>
        public static T GetRequestPayload<T>(ValueSet valueSet) where T : class
        {
            // A new AllComponentInitializer is built on each call only to reuse its payload
            // reader. Callers guard the result with ?. and ??, treating null as a possible answer.
            return new AllComponentInitializer().GetRequestPayload<T>(valueSet);
        }

        /// <summary>
        /// A display setting request; the command names the setting, so the payload's Type is set
        /// from it.
        /// </summary>
        private static Task<DisplayResultPayload> SetDisplay<T>(ValueSet message, DisplayPayloadType type)
            where T : BaseDisplaySetMode
        {
            // A null payload is still passed to SetDisplaySetting unchanged; only a non-null
            // payload gets its Type stamped.
            T payload = GetRequestPayload<T>(message);
            if (payload != null)
            {
                // The command decides the Type. For example, Display_ColorBrightness and
                // Display_ColorContrast share DisplaySetColorPayload and differ only here.
                payload.Type = type;
            }
            return new DisplayHandler().SetDisplaySetting(payload);
        }

        /// <summary>
        /// Asynchronous handlers are awaited, so the reply holds their value rather than a Task.
        /// Synchronous handlers' results are returned as they come, boxed into object.
        /// </summary>
        public async Task<object> GetResponse(BridgeCommand command, ValueSet message)
        {
            switch (command)
            {
                // The startup steps that need the UI app run once it has loaded.
                case BridgeCommand.InitialBSTLoad:
                    // The awaits fix the order: service startup with the app's local folder path,
                    // then video, then capture. Each step starts only after the previous one
                    // finishes, and an exception in one skips the rest.
                    await new ServiceStartup(ApplicationData.Current.LocalFolder.Path).Invoke();
                    await new VideoStartup().Invoke();
                    await new CaptureStartup().Invoke();
                    return null;

                case BridgeCommand.Get_All_InitializationFeatures:
                    // The whole message is passed on, and AllComponentInitializer reads its own
                    // payload from it.
                    return await new AllComponentInitializer().InitializeAllComponents(message);

                case BridgeCommand.DRIVER_CUI_INFO:
                    return RegistryService.Driver_CUI_Info();

                case BridgeCommand.Show_Gaming_Info:
                    return new SystemInformationHandler.PlatformInformation().GetCorporateUserSetting();

                case BridgeCommand.System_GetPlatformId:
                    return new SystemInformationHandler.PlatformInformation().GetPlatformID();

                case BridgeCommand.System_GetPlatformInfo:
                    // A missing payload reaches GetPlatformInfo as null.
                    return new SystemInformationHandler.PlatformInformation().GetPlatformInfo(GetRequestPayload<PlatformPayload>(message));

                case BridgeCommand.Preferences_GeneralSetting:
                    return await new Preferences.PreferencesService().Invoke(GetRequestPayload<PreferencesInputPayload>(message));

                case BridgeCommand.GlobalSettings_Get:
                    return await new GlobalSettings().GetGlobalSettings();

                case BridgeCommand.GlobalSettings_Set:
                    // The payload is read as GlobalSettingsPayload, while GlobalSettings_Get needs
                    // no payload.
                    return await new GlobalSettings().SetGlobalSettings(GetRequestPayload<GlobalSettingsPayload>(message));

                // The captcha bitmap is drawn for six characters (Captcha.GenerateCaptcha).
                case BridgeCommand.Support_GenerateCaptcha:
                    return await Support.Captcha.GenerateCode(6, GetRequestPayload<CaptchaPayload>(message));

                case BridgeCommand.Support_SpeakCaptcha:
                    return await Support.Captcha.SpeakCaptchaAsync(GetRequestPayload<CaptchaPayload>(message));

                case BridgeCommand.File_Operations:
                    // A synchronous call, so its result is returned without awaiting.
                    return FileOperationsManager.FileOperationsManager.Process(GetRequestPayload<FileOperationsPayload>(message));

                case BridgeCommand.DSA_GetUpdates:
                    return await new DriverUpdateHandler().GetProductsToDownloadAsync(GetRequestPayload<UpdateRequestPayload>(message));

                case BridgeCommand.D3D_SetGameProfile:
                    return await new ServiceModel.D3D.D3DServiceHandler().InvokeD3DSettingsSaveAsync(GetRequestPayload<ProgramProfileTable>(message));

                case BridgeCommand.D3D_RemoveGameProfile:
                    // The profile to remove arrives as a plain string payload rather than a
                    // ProgramProfileTable.
                    return await new ServiceModel.D3D.D3DServiceHandler().InvokeD3DSettingsDeleteAsync(GetRequestPayload<string>(message));

                // No payload type exists: the folder and the comma-separated exe names as a string pair.
                case BridgeCommand.Game_Info:
                    // A null array gives null for both arguments. A non-null array is indexed at 0
                    // and 1, so it must hold at least two elements.
                    var gameInfo = GetRequestPayload<string[]>(message);
                    return await new GameHandler().GetExePath(gameInfo?[0], gameInfo?[1]);

                case BridgeCommand.Game_SaveCustomArt:
                    return await new Game.EditGameDetails().CopyFileToLocalFolderAsync(GetRequestPayload<ChangeGameArtPayload>(message));

                case BridgeCommand.Launch_Process:
                    return new LaunchProcessHandler().Launch(GetRequestPayload<string>(message));

                case BridgeCommand.AGS_IGLOO:
                    return await new Game.AGSIGLOOService().Invoke(GetRequestPayload<IGLOORequestPayload>(message));

                case BridgeCommand.AGS_GetURLData:
                    return await new AGSService().GetURLData(GetRequestPayload<AGSBridgeURLPayload>(message));

                // Optimize/restore (AGS 2.0 or an AGS 1.x app folder) goes to ProcessAGSPayload, every other call to Invoke.
                case BridgeCommand.AGS_Process:
                    var ags = GetRequestPayload<AGSBridgePayload>(message);
                    // A null payload falls through to Invoke with null. For example,
                    // AGS20Enabled=false with an empty AppFolder goes to Invoke, while the same
                    // flag with a non-empty AppFolder goes to ProcessAGSPayload.
                    return ags != null && (ags.AGS20Enabled || !string.IsNullOrEmpty(ags.AppFolder)) ? await new AGSService().ProcessAGSPayload(ags) : await new AGSService().Invoke(ags);

                case BridgeCommand.CaptureSDK:
                    // Capture requests and the capture status query both go to the static
                    // TitanSDK.
                    return await TitanSDK.InvokeAsync(GetRequestPayload<TitanSDKRequestPayload>(message));

                case BridgeCommand.CaptureStatus:
                    return await TitanSDK.GetTitanStatus();

                // Video: media features and the driver's media keys (VideoHandler / VideoInterface).
                case BridgeCommand.Video_GetMediaFeatures:
                    return await VideoHandler.GetMediaFeatures();

                case BridgeCommand.Video_AllSettings:
                    // The raw value is read directly rather than through GetRequestPayload. A
                    // string is forwarded as it is, any other object is serialized to JSON first,
                    // and a missing key becomes the text "null".
                    message.TryGetValue("request_payload", out object allVideoSettings);
                    return await VideoHandler.SetAllVideoSettings(allVideoSettings as string ?? JsonConvert.SerializeObject(allVideoSettings));

                case BridgeCommand.Video_SCC:
                    // The video setters from here on return synchronously, and their result
                    // objects become the reply unchanged.
                    return VideoHandler.SetSCC(GetRequestPayload<VideoStandardColorCorrectionPayload>(message));

                case BridgeCommand.Video_TCC:
                    return VideoHandler.SetTCC(GetRequestPayload<VideoTotalColorCorrectionPayload>(message));

                case BridgeCommand.Video_Sharpness:
                    return VideoHandler.SetSharpness(GetRequestPayload<VideoSharpnessPayload>(message));

                case BridgeCommand.Video_SkinToneEnhancement:
                    return VideoHandler.SetSkinToneEnhancement(GetRequestPayload<VideoSkinToneEnhancementPayload>(message));

                case BridgeCommand.Video_NoiseReduction:
                    return VideoHandler.SetNoiseReduction(GetRequestPayload<VideoNoiseReductionPayload>(message));

                case BridgeCommand.Video_ContrastEnhancement:
                    return VideoHandler.SetContrastEnhancement(GetRequestPayload<VideoContrastEnhancementPayload>(message));

                case BridgeCommand.Video_FilmModeDetection:
                    return VideoHandler.SetFilmModeDetection(GetRequestPayload<VideoFilmModeDetectionPayload>(message));

                case BridgeCommand.Video_InputRange:
                    return VideoHandler.SetInputRange(GetRequestPayload<VideoInputRangePayload>(message));

                // The payload is a bool (or its JSON text): true turns the split-screen preview on.
                case BridgeCommand.Video_SplitScreen:
                    message.TryGetValue("request_payload", out object splitScreen);
                    // A value that is neither a bool nor a string, or a missing key, becomes
                    // "false", which turns the preview off. Text that is not a JSON boolean throws
                    // out of GetResponse.
                    new VideoInterface().SplitScreenPreview(splitScreen is bool splitOn ? splitOn : JsonConvert.DeserializeObject<bool>(splitScreen as string ?? "false"));
                    // Once SplitScreenPreview returns, the reply is Success=true without checking
                    // any outcome.
                    return new VideoResultPayload { Success = true };

                case BridgeCommand.Video_IntelAdapterStatus:
                    // Answers with a bare bool, not with a payload object.
                    return SystemInformationHandler.PlatformCapability.IsIntelAdapterPresent();

                case BridgeCommand.Video_IsAutoProcessingEnabled:
                    return RegistryService.IsAutoVideoProcessingEnabled();

                // Power: PowerRequestPayload carries the arguments of the PowerManager setters.
                case BridgeCommand.Power_Panel_Self_Refresh:
                case BridgeCommand.Power_Select_Plan:
                case BridgeCommand.Power_DPST:
                case BridgeCommand.Power_DPST_Level:
                case BridgeCommand.Power_DPST_EPSM:
                case BridgeCommand.Power_Set_EBLG:
                case BridgeCommand.Power_Set_DRRS:
                case BridgeCommand.Power_Set_DRRS_Level:
                case BridgeCommand.Power_AdaptiveBrightness:
                case BridgeCommand.Power_Set_Lace:
                case BridgeCommand.Power_Get_Supported_Features:
                case BridgeCommand.Power_Get_Enabled_Features:
                    // All twelve power commands above read the same PowerRequestPayload and are
                    // told apart inside GetPowerResponse.
                    return GetPowerResponse(command, GetRequestPayload<PowerRequestPayload>(message));

                case BridgeCommand.Power_Get_All_Initialization_Features:
                    // No payload is read; the answer covers every adapter PowerManager reports.
                    return PowerManager.GetAllInitializationFeatures();

                // Display jobs: DisplayHandler and DisplayManager; the display is named by its UID
                // (DeviceId), the answers are the handlers' payloads.
                case BridgeCommand.Display_Info:
                    // The false argument is passed through to GetDisplayinfo as it stands.
                    return await new DisplayHandler().GetDisplayinfo(false);

                case BridgeCommand.Display_GeneralInfo:
                    return await new DisplayHandler().GetDisplayInformation(GetRequestPayload<DisplayEDIDPayload.DisplayEDIDRequestPayload>(message));

                case BridgeCommand.Display_Set_Mode_Resolution:
                    // Each setting command pairs a payload class with its DisplayPayloadType. The
                    // three adaptive-sync commands reuse DisplaySetAdaptiveSyncPayload with
                    // different types.
                    return await SetDisplay<DisplaySetModeResolutionPayload>(message, DisplayPayloadType.Resolution);
                case BridgeCommand.Display_Set_Mode_RefreshRate:
                    return await SetDisplay<DisplaySetModeRefreshRatePayload>(message, DisplayPayloadType.RefreshRate);
                case BridgeCommand.Display_Set_Mode_Rotation:
                    return await SetDisplay<DisplaySetModeOrientationPayload>(message, DisplayPayloadType.Orientation);
                case BridgeCommand.Display_Set_Scaling:
                    return await SetDisplay<DisplaySetScalingPayload>(message, DisplayPayloadType.Scaling);
                case BridgeCommand.Display_ColorBrightness:
                    return await SetDisplay<DisplaySetColorPayload>(message, DisplayPayloadType.Brightness);
                case BridgeCommand.Display_ColorContrast:
                    return await SetDisplay<DisplaySetColorPayload>(message, DisplayPayloadType.Contrast);
                case BridgeCommand.Display_ColorHueSaturation:
                    return await SetDisplay<DisplayHueSaturationPayload>(message, DisplayPayloadType.HueSaturation);
                case BridgeCommand.Display_ColorYCbCr:
                    return await SetDisplay<DisplayYCbCrPayload>(message, DisplayPayloadType.YCbCr);
                case BridgeCommand.Display_ColorAccuracy:
                    return await SetDisplay<DisplayColorAccuracyPayload>(message, DisplayPayloadType.ColorAccuracy);
                case BridgeCommand.Display_ColorDepth:
                    return await SetDisplay<DisplayColorDepthPayload>(message, DisplayPayloadType.ColorDepth);
                case BridgeCommand.Display_ColorFormat:
                    return await SetDisplay<DisplayColorFormatPayload>(message, DisplayPayloadType.ColorFormat);
                case BridgeCommand.Display_HueSatColorGamut:
                    return await SetDisplay<DisplayHueSaturationColorGamutPayload>(message, DisplayPayloadType.HueSaturationColorGamut);
                case BridgeCommand.Display_Set_Adaptive_Sync:
                    return await SetDisplay<DisplaySetAdaptiveSyncPayload>(message, DisplayPayloadType.AdpativeSync);
                case BridgeCommand.Display_Set_Adaptive_Sync_HighFPS:
                    return await SetDisplay<DisplaySetAdaptiveSyncPayload>(message, DisplayPayloadType.AdpativeSyncHighFPS);
                case BridgeCommand.Display_Set_Adaptive_Sync_LowFPS:
                    return await SetDisplay<DisplaySetAdaptiveSyncPayload>(message, DisplayPayloadType.AdpativeSyncLowFPS);
                case BridgeCommand.Display_Set_Display_Processing:
                    return await SetDisplay<DisplaySetDisplayProcessingPayload>(message, DisplayPayloadType.DisplayProcessing);
                case BridgeCommand.Display_Set_Quantization_Range:
                    return await SetDisplay<DisplaySetQuantizationRangePayload>(message, DisplayPayloadType.QuantizationRange);
                case BridgeCommand.Display_Set_Aspect_Ratio:
                    return await SetDisplay<DisplaySetAspectRatioPayload>(message, DisplayPayloadType.AspectRatio);

                case BridgeCommand.Display_Get_Custom_Scaling:
                    // A missing payload passes a null DeviceId to the manager.
                    return Display.DisplayManager.GetCustomScaling(GetRequestPayload<DisplayPayload>(message)?.DeviceId);
                case BridgeCommand.Display_Set_Custom_Scaling:
                    var customScaling = GetRequestPayload<CustomScaling>(message);
                    // A missing payload still calls SetCustomScaling, with a null id string and 0
                    // for both axes.
                    var customStatus = Display.DisplayManager.SetCustomScaling(customScaling?.displayID.ToString(), customScaling?.customScalingX ?? 0, customScaling?.customScalingY ?? 0);
                    // Result carries the raw NTStatus as an int, and Success is true only for
                    // NTStatus.Success.
                    return new DisplayResultPayload { Result = (int)customStatus, Success = customStatus == NativeMethods.NTStatus.Success };

                case BridgeCommand.Display_CollageMode:
                    // The Legacy and Yangra collage calls take different payload types; reading
                    // the Yangra bezel takes no payload at all.
                    return Display.DisplayCollageMode.SetCollageModeLegacy(GetRequestPayload<CollageModePayload>(message));
                case BridgeCommand.Display_CollageModeYangra:
                    return Display.DisplayCollageMode.SetCollageModeYangra(GetRequestPayload<CollageMonitorDeviceNamePayload>(message));
                case BridgeCommand.Display_SetCollageBezelLegacy:
                    return Display.DisplayCollageMode.Display_SetCollageBezelLegacy(GetRequestPayload<CollageModePayload>(message));
                case BridgeCommand.Display_GetCollageBezelYangra:
                    return Display.DisplayCollageMode.GetBezelValuesFromRegistry();
                case BridgeCommand.Display_SetCollageBezelYangra:
                    return Display.DisplayCollageMode.Display_SetCollageBezelYangra(GetRequestPayload<CollageModePayload>(message));

                case BridgeCommand.Identify_Monitors:
                    return IdentifyMonitors.ShowMonitorAsync(GetRequestPayload<List<IdentifyDisplaysItem>>(message));
                case BridgeCommand.Display_Detect:
                    return Display.DisplayManager.DetectDisplays();
                case BridgeCommand.Display_Make_Primary:
                    // Make-primary, mirror, extend and toggle take only the DeviceId of a
                    // DisplayPayload; a missing payload passes null.
                    return Display.DisplayManager.SetPrimaryDisplay(GetRequestPayload<DisplayPayload>(message)?.DeviceId);
                case BridgeCommand.Display_Mirror_Primary:
                    return Display.DisplayManager.CloneDisplays(GetRequestPayload<DisplayPayload>(message)?.DeviceId);
                case BridgeCommand.Display_Extend_Primary:
                    return Display.DisplayManager.ExtendDisplay(GetRequestPayload<DisplayPayload>(message)?.DeviceId);
                case BridgeCommand.Display_Toggle_Active_InActive:
                    return Display.DisplayManager.ToggleDisplayPower(GetRequestPayload<DisplayPayload>(message)?.DeviceId);
                case BridgeCommand.Display_Apply_New_Display_Positions:
                    return await new DisplayHandler().DisplayApplyPositionsAsync(GetRequestPayload<DisplaySetNewPositionPayload>(message));

                case BridgeCommand.Add_Basic_Custom_Settings:
                    var basicMode = GetRequestPayload<Display.DisplayBasicCustomPayload>(message);
                    // A missing payload passes a null UID and default(Gen9BasicCustomMode). The
                    // advanced branch below works the same way with its own mode type.
                    return await Display.DisplayCustomMode.AddBasicCustomResolution(basicMode?.DisplayUID, basicMode?.BasicModeParams ?? default(Display.Gen9BasicCustomMode));
                case BridgeCommand.Add_Advanced_Custom_Settings:
                    var advancedMode = GetRequestPayload<Display.DisplayAdvancedCustomPayload>(message);
                    return await Display.DisplayCustomMode.AddDetailCustomResolution(advancedMode?.DisplayUID, advancedMode?.AdvancedModeParams ?? default(Display.Gen9AdvancedCustomMode));
                case BridgeCommand.Delete_Custom_Settings:
                    var deleteMode = GetRequestPayload<DeletePayLoad>(message);
                    // The casts narrow width and height to ushort, wrapping in the default
                    // unchecked context: 70000 becomes 4464, that is 70000 minus 65536. A missing
                    // payload gives 0 by 0.
                    return await Display.DisplayCustomMode.RemoveCustomResolution(deleteMode?.DeviceId, (ushort)(deleteMode?.Width ?? 0), (ushort)(deleteMode?.Height ?? 0));

                default:
                    // The command name is logged before the null answer.
                    LoggingServices.Instance.WriteLine<RequestHandler>($"GetResponse: no handler for {command}");
                    return null;
            }
        }

        /// <summary>
        /// Without a request payload a setter fails; the feature queries list the plans of the
        /// requested power source.
        /// </summary>
        private static object GetPowerResponse(BridgeCommand command, PowerRequestPayload r)
        {
            // Both setters and feature queries fall back to a PowerResultPayload object left at
            // its defaults.
            if (r == null)
            {
                return new PowerResultPayload();
            }
            switch (command)
            {
                case BridgeCommand.Power_Panel_Self_Refresh: return PowerManager.SetPanelSelfRefresh(r.Enable, r.PowerPlanTypes, r.PowerCharge, r.AdapterID);
                case BridgeCommand.Power_Select_Plan: return PowerManager.SetPowerPlan(r.PowerPlanTypes, r.PowerCharge, r.AdapterID);
                case BridgeCommand.Power_DPST: return PowerManager.SetDPST(r.Enable, r.PowerPlanTypes, r.PowerCharge, r.AdapterID);
                case BridgeCommand.Power_DPST_Level: return PowerManager.SetDPSTLevel(r.Level, r.PowerPlanTypes, r.PowerCharge, r.AdapterID);
                case BridgeCommand.Power_DPST_EPSM: return PowerManager.SetEPSM(r.Enable, r.PowerPlanTypes, r.PowerCharge, r.AdapterID);
                case BridgeCommand.Power_Set_EBLG: return PowerManager.SetEBLG(r.Enable, r.AdapterID);
                // Level is cast to uint for both DRRS commands. A negative level wraps in the
                // unchecked context, for example -1 becomes 4294967295.
                case BridgeCommand.Power_Set_DRRS: return PowerManager.SetDRRS(r.Enable, (uint)r.Level, r.AdapterID);
                case BridgeCommand.Power_Set_DRRS_Level: return PowerManager.SetDRRSLevel((uint)r.Level, r.AdapterID);
                case BridgeCommand.Power_AdaptiveBrightness: return PowerManager.SetAdaptiveBrightness(r.Enable, r.AdapterID);
                case BridgeCommand.Power_Set_Lace: return PowerManager.SetLace(r.Enable, r.DisplayId);
            }
            // Only the two feature queries reach this point, because each setter command returns
            // inside the switch above.
            EscapeCall escape = EscapeCall.GetEscapeInterface();
            // Power_Get_Enabled_Features passes true, since any command other than Supported
            // counts as enabled. A missing interface answers null, and the list is returned as an
            // object rather than as JSON.
            return escape == null ? null : CorePowerManager.GetPowerFeatures(escape, r.PowerCharge, command != BridgeCommand.Power_Get_Supported_Features);
        }
    }
}
