/*
 * Async wrappers that add or remove custom display resolutions by calling the library's
 * custom-mode class. The three add methods wrap the display UID and the mode parameters in a
 * payload object, serialize it to JSON and await the library. Removal passes its arguments
 * directly. Each reply is parsed into a DisplayResultPayload; any exception is logged at Critical
 * level, and the caller receives a default payload instead.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using IXROREL.CommonLibrary.Model.Display;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    public static partial class DisplayCustomMode
    {
        /// <summary>
        /// Width and height are ushort, so they are limited to 0 through 65535 before reaching the
        /// library; the UID is forwarded as given.
        /// </summary>
        public static async Task<DisplayResultPayload> RemoveCustomResolution(string displayUID,ushort width, ushort height)
        {
            // Default result returned when anything in the try throws, so exceptions from the
            // library call or from parsing do not fault the returned task.
            var jresult = new DisplayResultPayload();
            try
            {
                var jres =
                   await PellaRel.ZALSAREL.CoreLibrary.Display.CustomMode.DisplayCustomMode.RemoveCustomResolutionAsync(displayUID, width, height);
                jresult = JsonConvert.DeserializeObject<DisplayResultPayload>(jres);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "RemoveCustomResolution: Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            // Wrapping an existing value in Task.FromResult and awaiting it just returns jresult;
            // it adds no asynchrony.
            return await Task.FromResult<DisplayResultPayload>(jresult);
        }

        public static async Task<DisplayResultPayload> AddBasicCustomResolution(string displayUID,Gen9BasicCustomMode basicModeParams)
        {
            var jresult = new DisplayResultPayload();
            try
            {
                // Basic mode parameters travel inside DisplayBasicCustomPayload together with the
                // UID; that payload is the JSON shape this library call receives.
                var payload = new DisplayBasicCustomPayload()
                {
                    DisplayUID = displayUID,
                    BasicModeParams=basicModeParams
                };
                var jres = await PellaRel.ZALSAREL.CoreLibrary.Display.CustomMode.DisplayCustomMode.AddBasicCustomResolutionAsync(JsonConvert.SerializeObject(payload));
                jresult = JsonConvert.DeserializeObject<DisplayResultPayload>(jres);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "AddBasicCustomResolution: Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            return await Task.FromResult<DisplayResultPayload>(jresult);
        }

        public static async Task<DisplayResultPayload> AddDetailCustomResolution(string displayUID, Gen9AdvancedCustomMode advanceModeParam)
        {
            var jresult = new DisplayResultPayload();
            try
            {
                // Advanced parameters use their own payload type and library entry point; the flow
                // otherwise matches the basic add.
                var payload = new DisplayAdvancedCustomPayload()
                {
                    DisplayUID = displayUID,
                    AdvancedModeParams = advanceModeParam
                };
                var jres = await PellaRel.ZALSAREL.CoreLibrary.Display.CustomMode.DisplayCustomMode.AddDetailCustomResolutionAsync(JsonConvert.SerializeObject(payload));

                jresult = JsonConvert.DeserializeObject<DisplayResultPayload>(jres);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "AddDetailCustomResolution: Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            return await Task.FromResult<DisplayResultPayload>(jresult);
        }

        public static async Task<DisplayResultPayload> AddStandardCustomResolution(string displayUID, Gen11StandardCustomMode standardCustomMode)
        {
            var jresult = new DisplayResultPayload();
            try
            {
                // Standard mode takes a Gen11StandardCustomMode, where the basic and detail adds
                // take Gen9 parameter types.
                var payload = new DisplayStandardCustomPayload()
                {
                    DisplayUID = displayUID,
                    StandardModeParams = standardCustomMode
                };
                var jres = await PellaRel.ZALSAREL.CoreLibrary.Display.CustomMode.DisplayCustomMode.AddStandardCustomResolutionAsync(JsonConvert.SerializeObject(payload));
                // A JSON null reply would leave jresult null here rather than the default payload.
                jresult = JsonConvert.DeserializeObject<DisplayResultPayload>(jres);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>(
                    "AddStandardCustomResolution: Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
            }
            return await Task.FromResult<DisplayResultPayload>(jresult);
        }
    }
}
