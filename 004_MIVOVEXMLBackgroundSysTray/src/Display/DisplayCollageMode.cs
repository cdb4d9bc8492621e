/*
 * Thin synchronous bridge from this tray app to the library's collage-mode class. Each method
 * serializes its payload to JSON, hands the string to the matching library call, and deserializes
 * the JSON reply into a payload object. No state is kept between calls and no call order is
 * required. Any failure, whether in serialization, the library call or parsing, is logged at
 * Critical level and swallowed, so the caller gets a freshly constructed default payload instead
 * of an exception.
 */
using System;
using Newtonsoft.Json;
using DisplayCollageModeSettings = PellaRel.ZALSAREL.CoreLibrary.Display.Collage.DisplayCollageMode;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge.Display;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// Shares its name with the library class, which is why the library type is reached through the
    /// DisplayCollageModeSettings alias.
    /// </summary>
    public static class DisplayCollageMode
    {
        #region SetCollage

        public static DisplayResultPayload SetCollageModeLegacy(CollageModePayload payload)
        {
            // Pre-built default so a failure anywhere in the try still returns a non-null object;
            // only a successful parse replaces it.
            var jvalue = new DisplayResultPayload();
            try
            {
                var jres =
                    DisplayCollageModeSettings.SetCollageModeLegacy(
                        JsonConvert.SerializeObject(payload));
                // If the reply text is the JSON literal null, Json.NET returns null here, and that
                // null is what the caller receives.
                jvalue = JsonConvert.DeserializeObject<DisplayResultPayload>(jres);
            }
            catch (Exception ex)
            {
                // Message and inner exception are concatenated into one log line; the caller
                // learns of the failure only through the default payload.
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "SetCollageModeLegacy. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            return jvalue;
        }

        public static DisplayResultPayload GetShowBezelFromRegistry(BezelRegistry payload)
        {
            var jvalue = new DisplayResultPayload();
            try
            {
                var jres =
                    DisplayCollageModeSettings.GetShowBezelFromRegistry(
                        JsonConvert.SerializeObject(payload));
                jvalue = JsonConvert.DeserializeObject<DisplayResultPayload>(jres);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "GetShowBezelFromRegistry. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            return jvalue;
        }

        /// <summary>
        /// Takes no input, so nothing is serialized; only the library's JSON reply is parsed, into
        /// a DisplayBezelPayload rather than a DisplayResultPayload.
        /// </summary>
        public static DisplayBezelPayload GetBezelValuesFromRegistry()
        {
            DisplayBezelPayload jvalue = new DisplayBezelPayload();
            try
            {
                var jres =
                    DisplayCollageModeSettings.GetBezelValuesFromRegistry();
                jvalue = JsonConvert.DeserializeObject<DisplayBezelPayload>(jres);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "GetShowBezelFromRegistry. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            return jvalue;
        }

        /// <summary>
        /// Same pattern as the legacy setter, but takes a CollageMonitorDeviceNamePayload, which is
        /// passed through unchanged as JSON.
        /// </summary>
        public static DisplayResultPayload SetCollageModeYangra(CollageMonitorDeviceNamePayload payload)
        {
            var jvalue = new DisplayResultPayload();
            try
            {
                var jres =
                    DisplayCollageModeSettings.SetCollageModeYangra(
                        JsonConvert.SerializeObject(payload));
                jvalue = JsonConvert.DeserializeObject<DisplayResultPayload>(jres);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "SetCollageModeYangra. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            return jvalue;
        }

        /// <summary>
        /// Set Collage bezel (legacy)
        /// </summary>
        public static DisplayResultPayload Display_SetCollageBezelLegacy(CollageModePayload payload)
        {
            var jvalue = new DisplayResultPayload();
            try
            {
                // Both bezel setters take the same CollageModePayload as SetCollageModeLegacy;
                // only the library entry point differs.
                var jres = DisplayCollageModeSettings.SetBezelLegacy(JsonConvert.SerializeObject(payload));
                jvalue = JsonConvert.DeserializeObject<DisplayResultPayload>(jres);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "Display_SetCollageBezelLegacy. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            return jvalue;
        }

        /// <summary>
        /// Set Collage bezel (Yangra)
        /// </summary>
        public static DisplayResultPayload Display_SetCollageBezelYangra(CollageModePayload payload)
        {
            var jvalue = new DisplayResultPayload();
            try
            {
                // Identical to the legacy bezel setter except for the library call, so both accept
                // the same payload shape.
                var jres = DisplayCollageModeSettings.SetBezelYangra(JsonConvert.SerializeObject(payload));
                jvalue = JsonConvert.DeserializeObject<DisplayResultPayload>(jres);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "Display_SetCollageBezelYangra. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            return jvalue;
        }

        #endregion
    }
}
