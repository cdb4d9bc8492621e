/*
 * Turns display requests from the tray process into calls on display, color and output-format
 * services, and hands back result payloads. Reads go through DisplayHandlerCore, which exchanges
 * JSON strings; this class serializes each request and deserializes each reply into the shared
 * payload models. Writes are dispatched by SetDisplaySetting, which switches on the payload type,
 * casts to the matching payload class and calls DisplayManager, DisplayColor or
 * OverrideOutputFormat directly; brightness and contrast go through two private helpers. Each
 * public method logs the exceptions raised by its work instead of passing them on, with one
 * exception: SetDisplaySetting throws on a null argument. The class holds no fields, so each call
 * is independent of the others.
 */
using MIVOVEX.ML.BackgroundSysTray.Display;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using static IXROREL.CommonLibrary.Model.Bridge.Display.DisplayEDIDPayload;
using IXROREL.CommonLibrary.Model.Display;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display;
using PellaRel.ZALSAREL.CoreLibrary.Display.Color;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.RequestHandlers
{
    /// <summary>
    /// Holds no state, so any instance can serve any request; the core and helper objects a method
    /// needs are created fresh for each call.
    /// </summary>
    public class DisplayHandler
    {
        /// <summary>
        /// Fetches the display list as JSON from a new DisplayHandlerCore and deserializes it,
        /// forwarding the overwrite flag unchanged. Although the method is declared async, it waits
        /// on the core task synchronously, so the calling thread blocks until the JSON arrives.
        /// When anything in the try block throws, it returns null rather than an empty collection,
        /// so callers must check for null.
        /// </summary>
        public async Task<DisplayPayloadCollection> GetDisplayinfo(bool overwrite)
        {
            try
            {
                // The empty collection created here is replaced by the deserialized one two lines
                // down. It is not what the caller receives on failure.
                DisplayPayloadCollection displayPayload = new DisplayPayloadCollection();
                // GetAwaiter().GetResult() waits for the core task and rethrows its exception
                // directly, without an AggregateException wrapper, so the catch below logs the
                // original message.
                string displayInfoJson = new DisplayHandlerCore().GetDisplayinfo(overwrite).GetAwaiter().GetResult();
                // The JSON must match the shape of DisplayPayloadCollection; a malformed string
                // throws inside the try and leads to the null return.
                displayPayload = JsonConvert.DeserializeObject<DisplayPayloadCollection>(displayInfoJson);
                return await Task.FromResult(displayPayload);
            }
            catch (Exception msg)
            {
                // Message and InnerException are joined into one string; when there is no inner
                // exception, the text simply ends after the message.
                LoggingServices.Instance.WriteLine<DisplayHandler>("GetDisplayinfo. Exception:" + msg.Message + msg.InnerException, LogLevel.Error);
            }

            // Reached only after the catch has logged a failure.
            return null;
        }

        /// <summary>
        /// Applies a new arrangement of display positions through DisplayManager and returns its
        /// result payload. The work runs synchronously; Task.FromResult only wraps the value for
        /// async callers.
        /// </summary>
        public async Task<DisplayResultPayload> DisplayApplyPositionsAsync(DisplaySetNewPositionPayload payload)
        {
            // This default instance is what the caller receives if the apply call throws, so the
            // return value is never null.
            DisplayResultPayload result = new DisplayResultPayload();

            try
            {
                // Only NewPositions is passed on. A null payload makes this line throw; the catch
                // logs it and the default instance is returned.
                result = DisplayManager.ApplyNewPositions(payload.NewPositions);
            }
            catch (Exception msg)
            {
                LoggingServices.Instance.WriteLine<DisplayHandler>("DisplayApplyPositionsAsync. Exception:" + msg.Message + msg.InnerException, LogLevel.Error);
            }

            return await Task.FromResult(result);
        }

        /// <summary>
        /// Requests EDID-based display information from DisplayHandlerCore by serializing the
        /// request to JSON and deserializing the JSON reply. Unlike GetDisplayinfo, it awaits the
        /// core call and returns an empty collection rather than null when anything fails.
        /// </summary>
        public async Task<DisplayEDIDPayloadCollection> GetDisplayInformation(DisplayEDIDRequestPayload requestPayload)
        {
            // This empty collection is the failure result. It is returned unchanged when the
            // request is null, when the core call throws, or when deserialization throws.
            DisplayEDIDPayloadCollection resultPayload = new DisplayEDIDPayloadCollection();
            try
            {
                // The null check sits inside the try, so the ArgumentNullException thrown below is
                // caught a few lines later. Callers get an empty collection, not an exception, and
                // the error is logged twice: first under the task type, then under DisplayHandler.
                if (requestPayload == null)
                {
                    LoggingServices.Instance.WriteLine<Task<DisplayEDIDPayloadCollection>>("GetDisplayInformation. Null", LogLevel.Error);
                    throw new ArgumentNullException(nameof(requestPayload));
                }

                // The whole request object crosses to the core as one JSON string, so a property
                // added to DisplayEDIDRequestPayload is sent without any change here.
                var json = await new DisplayHandlerCore().GetDisplayInformation(JsonConvert.SerializeObject(requestPayload));
                resultPayload = JsonConvert.DeserializeObject<DisplayEDIDPayloadCollection>(json);
            }
            catch (Exception msg)
            {
                LoggingServices.Instance.WriteLine<DisplayHandler>("GetDisplayInformation. Exception:" + msg.Message + msg.InnerException, LogLevel.Error);
            }

            return await Task.FromResult(resultPayload);
        }

        #region Display setting handling
        /// <summary>
        /// Applies one display or color setting, chosen by the payload's Type. Result holds a
        /// status code, and Success is true when that code is 0. Each case casts the interface to
        /// one concrete payload class, calls one setter and wraps its own work in try/catch, so a
        /// failure in one case is logged and returned as the Fail code rather than thrown.
        /// </summary>
        public async Task<DisplayResultPayload> SetDisplaySetting(IDisplayPayload iMode)
        {
            // This check is outside every try block, so a null payload is the one input that makes
            // the method throw ArgumentNullException to the caller.
            if (iMode == null)
            {
                LoggingServices.Instance.WriteLine<Task<DisplayResultPayload>>("SetDisplaySetting. Null", LogLevel.Error);
                throw new ArgumentNullException(nameof(iMode));
            }

            // Fail is the starting code, so a case whose work throws, or a Type with no matching
            // case, returns Fail.
            DisplayResultPayload result = new DisplayResultPayload();
            result.Result = (int)Result.Fail;

            // If the object is not of the class a case expects, that case's as cast yields null.
            // The first member access then throws NullReferenceException, which the case's catch
            // logs, and Result stays at Fail.
            switch (iMode.Type)
            {
                case DisplayPayloadType.Mode:
                    {
                        DisplaySetModeResolutionPayload payload = iMode as DisplaySetModeResolutionPayload;
                        try
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("SetDisplayModeResolution. Setting Resolution: Device: " + payload.DeviceId + " " + payload.Width.ToString() + "X" + payload.Height.ToString() + " Refresh rate: " + payload.RefreshRate.ToString(), LogLevel.Debug);
                            // Only width and height are sent to SetMode; the payload's refresh
                            // rate appears in the log line above but is not passed here. SetMode's
                            // return value is cast to int and stored as the status code.
                            result.Result = (int)DisplayManager.SetMode(payload.DeviceId,
                                                                                    payload.Width,
                                                                                    payload.Height);
                            // Success is derived from the status code, not read from the driver,
                            // so it is true exactly when the integer form of SetMode's return
                            // value is 0.
                            result.Success = result.Result == 0;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("SetDisplayModeResolution. done.", LogLevel.Debug);
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("SetDisplayModeResolution. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.RefreshRate:
                    {
                        try
                        {
                            // Every device id in the list gets the same refresh rate and
                            // interlaced flag, through one SetRefreshRate call per device in list
                            // order.
                            DisplaySetModeRefreshRatePayload payload = iMode as DisplaySetModeRefreshRatePayload;
                            // Success starts true and is ANDed with each device's outcome below,
                            // while Result is overwritten on every pass. With three devices
                            // returning 0, 5 and 0, Result ends as 0 but Success is false, so only
                            // Success reflects all the devices.
                            result.Success = true;
                            foreach (var item in payload.DeviceIds)
                            {
                                LoggingServices.Instance.WriteLine<DisplayHandler>("SetDisplayModeRefreshRate. Setting refresh rate: Device: " + item + " Refresh rate: " + payload.RefreshRate.ToString(), LogLevel.Debug);
                                result.Result = (int)DisplayManager.SetRefreshRate(item, payload.RefreshRate, payload.Interlaced);
                                result.Success = result.Result == 0 && result.Success;
                            }

                            LoggingServices.Instance.WriteLine<DisplayHandler>("SetDisplayModeRefreshRate. done.", LogLevel.Debug);
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("SetDisplayModeRefreshRate. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.Orientation:
                    {
                        try
                        {
                            // The payload's orientation value is cast by number to DCRotation, so
                            // the two enums must share the same numbering.
                            DisplaySetModeOrientationPayload payload = iMode as DisplaySetModeOrientationPayload;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Orientation. Setting orientation: Device: " + payload.DeviceId + " Orientation: " + payload.Orientation.ToString(), LogLevel.Debug);
                            // The driver's DispModeError is mapped to the Ok/Fail codes. The Success
                            // test below compares with zero, so it is true only when Result.Ok is
                            // 0.
                            result.Result = DisplayManager.SetDisplayOrientation(payload.DeviceId,
                                                                              (DCRotation)payload.Orientation) == DispModeError.Success ? (int)Result.Ok : (int)Result.Fail;
                            result.Success = result.Result == 0;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Orientation. done.", LogLevel.Debug);
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Orientation. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.Scaling:
                    {
                        try
                        {
                            // The pointer manager is created before the scaling change and asked
                            // to restore the cursor after it. If SetScaling throws, the restore
                            // call further down is skipped.
                            var mousePointerManager = new MousePointerManager();  // MouseCursorFix
                            DisplaySetScalingPayload payload = iMode as DisplaySetScalingPayload;

                            LoggingServices.Instance.WriteLine<DisplayHandler>("Scaling. Device: " + payload.DeviceId + " Scale: " + payload.Scale.ToString(), LogLevel.Debug);
                            // The scale value is cast by number to DCScaling, so the payload's
                            // numbering must match that enum.
                            result.Result = (int)DisplayManager.SetScaling(payload.DeviceId, (DCScaling)payload.Scale);
                            result.Success = result.Result == 0;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Scaling. done.", LogLevel.Debug);
                            mousePointerManager.RestoreCursorPosition();  // MouseCursorFix
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Scaling. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.Brightness:
                    {
                        try
                        {
                            // Brightness and Contrast share this path.
                            // ApplyColorBrightnessContrast sends both triplets from the payload
                            // whichever Type was chosen, and Type reaches only the debug log.
                            DisplaySetColorPayload payload = iMode as DisplaySetColorPayload;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. Device: " + payload.DeviceId, LogLevel.Debug);

                            await ApplyColorBrightnessContrast(payload);
                            // No status is read back from the color call, so Ok here means only
                            // that no exception was thrown.
                            result.Result = (int)Result.Ok;
                            result.Success = true;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. done.", LogLevel.Debug);
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Brightness. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.Contrast:
                    {
                        try
                        {
                            // Handled the same way as the Brightness case, so a contrast request
                            // also writes the payload's brightness values.
                            DisplaySetColorPayload payload = iMode as DisplaySetColorPayload;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. Device: " + payload.DeviceId, LogLevel.Debug);

                            await ApplyColorBrightnessContrast(payload);
                            result.Result = (int)Result.Ok;
                            result.Success = true;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. done.", LogLevel.Debug);
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Contrast. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.Hue:
                    {
                        try
                        {
                            // Hue and saturation from the payload are written together in one
                            // DisplayColor call.
                            DisplayHueSaturationPayload payload = iMode as DisplayHueSaturationPayload;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. Device: " + payload.DeviceId, LogLevel.Debug);

                            DisplayColor.SetHueSaturation(payload.DeviceId, payload.Hue, payload.Saturation);
                            // As in the brightness case, success is assumed once the call returns
                            // without throwing.
                            result.Result = (int)Result.Ok;
                            result.Success = true;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. done.", LogLevel.Debug);
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Hue. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.YCbCr:
                    {
                        try
                        {
                            // The YCbCr value is passed to DisplayColor as it arrives, with no
                            // cast or range check here.
                            DisplayYCbCrPayload payload = iMode as DisplayYCbCrPayload;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. Device: " + payload.DeviceId, LogLevel.Debug);

                            DisplayColor.SetYCbCr(payload.DeviceId, payload.YCbCr);
                            result.Result = (int)Result.Ok;
                            result.Success = true;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. done.", LogLevel.Debug);
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("YCbCr. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.ColorAccuracy:
                    {
                        try
                        {
                            DisplayColorAccuracyPayload payload = iMode as DisplayColorAccuracyPayload;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. Device: " + payload.DeviceId, LogLevel.Debug);

                            DisplayColor.SetColorAccuracy(payload.DeviceId, payload.ColorAccuracy);
                            result.Result = (int)Result.Ok;
                            result.Success = true;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. done.", LogLevel.Debug);
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("ColorAccuracy. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.ColorGamut:
                    {
                        try
                        {
                            // The gamut case writes hue and saturation along with the expansion
                            // level in a single call.
                            DisplayHueSaturationColorGamutPayload payload = iMode as DisplayHueSaturationColorGamutPayload;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. Device: " + payload.DeviceId, LogLevel.Debug);

                            DisplayColor.SetHueSaturationColorGamut(payload.DeviceId, payload.Hue, payload.Saturation, payload.GamutExpansionLevel);
                            result.Result = (int)Result.Ok;
                            result.Success = true;
                            LoggingServices.Instance.WriteLine<DisplayHandler>("Color. done.", LogLevel.Debug);
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("ColorAccuracy. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.AdaptiveSync:
                    {
                        try
                        {
                            // The three adaptive sync cases use the same payload class and differ
                            // only in the DisplayManager method they call. None of them logs
                            // before the call, so only failures appear in the log.
                            DisplaySetAdaptiveSyncPayload payload = iMode as DisplaySetAdaptiveSyncPayload;
                            result.Result = (int)DisplayManager.SetAdaptiveSync(payload.DeviceId, payload.Values);
                            result.Success = result.Result == 0;
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("AdpativeSync. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.AdaptiveSyncHighFps:
                    {
                        try
                        {
                            DisplaySetAdaptiveSyncPayload payload = iMode as DisplaySetAdaptiveSyncPayload;
                            result.Result = (int)DisplayManager.SetAdaptiveSyncHighFPS(payload.DeviceId, payload.Values);
                            result.Success = result.Result == 0;
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("AdpativeSyncHighFPS. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.AdaptiveSyncLowFps:
                    {
                        try
                        {
                            DisplaySetAdaptiveSyncPayload payload = iMode as DisplaySetAdaptiveSyncPayload;
                            result.Result = (int)DisplayManager.SetAdaptiveSyncLowFPS(payload.DeviceId, payload.Values);
                            result.Success = result.Result == 0;
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("AdpativeSyncLowFPS. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.DisplayProcessing:
                    {
                        try
                        {
                            DisplaySetDisplayProcessingPayload payload = iMode as DisplaySetDisplayProcessingPayload;
                            // Enable true maps to ITContent.Enable, and false to ITContent.Disable.
                            // No third state is sent.
                            result.Result = (int)DisplayManager.SetDisplayProcessing(payload.DeviceId, payload.Enable ? ITContent.Enable : ITContent.Disable);
                            result.Success = result.Result == 0;
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("DisplayProcessing. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.QuantizationRange:
                    {
                        try
                        {
                            DisplaySetQuantizationRangePayload payload = iMode as DisplaySetQuantizationRangePayload;
                            // The range is cast by number to QRange, so the payload's values must
                            // follow that enum's numbering.
                            result.Result = (int)DisplayManager.SetQuantizationRange(payload.DeviceId, (QRange)payload.Range);
                            result.Success = result.Result == 0;
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("DisplayProcessing. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.AspectRatio:
                    {
                        try
                        {
                            DisplaySetAspectRatioPayload payload = iMode as DisplaySetAspectRatioPayload;
                            // The aspect ratio enum is cast by number to the driver's flags, so its
                            // numbering must match the driver's values.
                            result.Result = (int)DisplayManager.SetAspectRatio(payload.DeviceId, (AspectRatioFlags)payload.Value);
                            result.Success = result.Result == 0;
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("DisplayProcessing. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.ColorFormat:
                    {
                        try
                        {
                            // Color format and depth go through OverrideOutputFormat, not
                            // DisplayManager. The enum is passed as its integer value, and the
                            // returned code is cast back to int.
                            DisplayColorFormatPayload payload = iMode as DisplayColorFormatPayload;
                            result.Result = (int)OverrideOutputFormat.SetColorFormat(payload.DeviceId, (int)payload.ColorFormat);
                            result.Success = result.Result == 0;
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("ColorFormat. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                case DisplayPayloadType.ColorDepth:
                    {
                        try
                        {
                            DisplayColorDepthPayload payload = iMode as DisplayColorDepthPayload;
                            // Same handling as color format: the depth enum is passed as an
                            // integer, and a returned 0 means success.
                            result.Result = (int)OverrideOutputFormat.SetColorDepth(payload.DeviceId, (int)payload.ColorDepth);
                            result.Success = result.Result == 0;
                        }
                        catch (Exception msgex)
                        {
                            LoggingServices.Instance.WriteLine<DisplayHandler>("ColorDepth. Exception:" + msgex.Message + msgex.InnerException, LogLevel.Error);
                        }
                    }
                    break;
                // An unknown type falls through here with no call and no log, and the method
                // returns the Fail code set at the start.
                default:
                    break;
            }

            // Task.FromResult wraps a result that is already computed; the brightness and contrast
            // cases hold the only real awaits in this method.
            return await Task.FromResult(result);
        }
        #endregion

        #region Brightness Contrast processing
        /// <summary>
        /// Builds separate brightness and contrast triplets from the payload's Element and passes
        /// them on with the payload Type and device id. A null Element or triplet throws here, and
        /// the exception reaches the catch of the calling case in SetDisplaySetting.
        /// </summary>
        private async Task ApplyColorBrightnessContrast(DisplaySetColorPayload colorPayload)
        {
            // Each channel is copied into a new DisplayColorElements, so the values sent do not
            // depend on the payload's own triplet objects afterward.
            DisplayColorElements brightnesscolorValue = new DisplayColorElements()
            {
                lRed = colorPayload.Element.BrightnessDisplayColorElements.lRed == 0 ? 0 : colorPayload.Element.BrightnessDisplayColorElements.lRed,
                lGreen = colorPayload.Element.BrightnessDisplayColorElements.lGreen == 0 ? 0 : colorPayload.Element.BrightnessDisplayColorElements.lGreen,
                lBlue = colorPayload.Element.BrightnessDisplayColorElements.lBlue == 0 ? 0 : colorPayload.Element.BrightnessDisplayColorElements.lBlue,
            };
            DisplayColorElements contrastcolorValue = new DisplayColorElements()
            {
                lRed = colorPayload.Element.ContrastDisplayColorElements.lRed == 0 ? 0 : colorPayload.Element.ContrastDisplayColorElements.lRed,
                lGreen = colorPayload.Element.ContrastDisplayColorElements.lGreen == 0 ? 0 : colorPayload.Element.ContrastDisplayColorElements.lGreen,
                lBlue = colorPayload.Element.ContrastDisplayColorElements.lBlue == 0 ? 0 : colorPayload.Element.ContrastDisplayColorElements.lBlue,
            };


            // Awaiting here keeps any exception from ProcessColorSetting on this call chain, so it
            // surfaces in the catch in SetDisplaySetting.
            await ProcessColorSetting(colorPayload.Type, colorPayload.DeviceId, brightnesscolorValue, contrastcolorValue);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Logs the type and the brightness triplet, packs both triplets into a
        /// DisplayBrightnessContrast and applies them to the named device. The type parameter is
        /// used only for logging, and the contrast values are not logged.
        /// </summary>
        private async Task ProcessColorSetting(DisplayPayloadType type, string deviceName, DisplayColorElements brightnesscolorValue, DisplayColorElements contrastcolorValue)
        {
            // The brightness triplet is logged as red:green:blue; for example, channel values of
            // 50, 40 and 30 appear as "50:40:30".
            LoggingServices.Instance.WriteLine<DisplayHandler>("ProcessColorSetting. Type: " + type.ToString() + " Val: " + brightnesscolorValue.lRed.ToString() + ":" + brightnesscolorValue.lGreen.ToString() + ":" + brightnesscolorValue.lBlue.ToString(), LogLevel.Debug);
            var display = new DisplayBrightnessContrast
            {
                Brightness = brightnesscolorValue,
                Contrast = contrastcolorValue,
            };

            // Both triplets are passed together, so DisplayColor receives brightness and
            // contrast in a single call for this device.
            DisplayColor.SetBrightnessContrast(deviceName, display.Brightness, display.Contrast);

            await Task.CompletedTask;
        }
        #endregion
    }
}
