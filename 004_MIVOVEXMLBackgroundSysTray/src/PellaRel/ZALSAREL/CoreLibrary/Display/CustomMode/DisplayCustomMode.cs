/*
 * Adds and removes custom resolutions of a display given by its UID string. The three add entry
 * points each build an EscapeCustomMode with a mode type and the matching parameter field, then
 * pass it to Add. Add checks the display and the mode on a pool thread before it asks the driver.
 * Removal checks only that the display is known. Every path ends in Answer, which puts the
 * DispModeError value in Result.
 */
using IXROREL.CommonLibrary.Model.Bridge.Display;
using IXROREL.CommonLibrary.Model.Display;
using MIVOVEX.ML.BackgroundSysTray;
using MIVOVEX.ML.BackgroundSysTray.Display;
using Newtonsoft.Json;
using System.Threading.Tasks;
using CustomModeType = MIVOVEX.ML.BackgroundSysTray.Display.CustomModeType;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.CustomMode
{
    /// <summary>
    /// Adds and removes driver custom resolutions through the escape interface; requests and
    /// answers are JSON (Display*CustomPayload in, DisplayResultPayload out).
    /// </summary>
    public static class DisplayCustomMode
    {
        public static Task<string> RemoveCustomResolutionAsync(string displayUID, ushort width, ushort height)
        {
            return Task.Run(() =>
            {
                // An unknown UID gives InvalidDisplayID, which becomes BadParam without any driver
                // call.
                int displayID = DisplayManager.IsDisplayIDValid(displayUID);
                return Answer(displayID == DisplayManager.InvalidDisplayID ? DispModeError.BadParam :
                    EscapeCall.GetEscapeInterface().RemoveDriverCustomResolution(displayID, width, height));
            });
        }

        public static Task<string> AddBasicCustomResolutionAsync(string json)
        {
            var payload = JsonConvert.DeserializeObject<DisplayBasicCustomPayload>(json);
            var mode = payload.BasicModeParams;
            // Only the field that matches modeType is filled in. The other mode fields keep their
            // defaults.
            return Add(payload.DisplayUID, new EscapeCustomMode { modeType = CustomModeType.Gen9_BasicCustomMode, gen9BasicMode = mode });
        }

        public static Task<string> AddDetailCustomResolutionAsync(string json)
        {
            var payload = JsonConvert.DeserializeObject<DisplayAdvancedCustomPayload>(json);
            var mode = payload.AdvancedModeParams;
            return Add(payload.DisplayUID, new EscapeCustomMode { modeType = CustomModeType.Gen9_AdvanceCustomMode, gen9AdvancedMode = mode });
        }

        public static Task<string> AddStandardCustomResolutionAsync(string json)
        {
            var payload = JsonConvert.DeserializeObject<DisplayStandardCustomPayload>(json);
            var mode = payload.StandardModeParams;
            return Add(payload.DisplayUID, new EscapeCustomMode { modeType = CustomModeType.Gen11_StandardCustomMode, gen11StandardMode = mode });
        }

        /// <summary>
        /// The size and rate are checked as DisplayManager checks custom modes (a standard mode has
        /// no rate) before the driver is asked.
        /// </summary>
        private static Task<string> Add(string displayUID, EscapeCustomMode mode)
        {
            return Task.Run(() =>
            {
                // The size is taken from the mode before displayID is assigned. Item1, Item2 and
                // Item3 are passed to the check as width, height and rate.
                var size = MIVOVEX.ML.BackgroundSysTray.Display.DisplayCustomMode.Size(mode);
                mode.displayID = DisplayManager.IsDisplayIDValid(displayUID);
                DispModeError check = mode.displayID == DisplayManager.InvalidDisplayID ? DispModeError.BadParam :
                    DisplayManager.CheckCustomModeParameters(mode.displayID, (ushort)size.Item1, (ushort)size.Item2, (ushort)size.Item3);
                // The driver is asked only after both checks pass. Otherwise the first failing
                // DispModeError is the answer.
                return Answer(check != DispModeError.Success ? check : EscapeCall.GetEscapeInterface().AddCustomResolution(mode));
            });
        }

        private static string Answer(DispModeError error)
        {
            // Result carries the raw DispModeError value. Success is true only when that value is
            // 0.
            return JsonConvert.SerializeObject(new DisplayResultPayload { Result = (int)error, Success = error == 0 });
        }
    }
}
