/*
 * Serves hotkey requests from the user interface. Each call builds a fresh Hotkey object from the
 * window handle and MIVOVEXApp.db under appDataPath, reads what it needs, and keeps nothing between
 * calls. The methods are async in signature but do their work synchronously and wrap the result
 * with Task.FromResult.
 */
using MIVOVEX.ML.BackgroundSysTray.HotKey;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.HotKey;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.RequestHandlers
{
    public static class HotKeyHandler
    {
        /// <summary>
        /// Collects payloads for five actions in a fixed order. If any one fails, the catch leaves
        /// HotkeyPayloads unset and fills ErrorMessage instead, so no partial list is returned.
        /// </summary>
        public static async Task<HotKeyCollectionPayload> GetHotKeyCollection(IntPtr handle, string appDataPath)
        {
            var ret = new HotKeyCollectionPayload();
            var ds = new List<HotkeyPayload>();
            try
            {
                var _myHotkey = new Hotkey(handle, Path.Combine(appDataPath, "MIVOVEXApp.db"), false, true);
                ds.Add(GetHotkeyPayload(_myHotkey, HotKeyActionID.ToggleAlsBrightnessHotKey));
                ds.Add(GetHotkeyPayload(_myHotkey, HotKeyActionID.ToggleApplicationMode));
                ds.Add(GetHotkeyPayload(_myHotkey, HotKeyActionID.ToggleFilmModeHotKey));
                ds.Add(GetHotkeyPayload(_myHotkey, HotKeyActionID.ToggleAdaptiveContrastHotKey));
                ds.Add(GetHotkeyPayload(_myHotkey, HotKeyActionID.SwitchColorPresetAction));

                ret.HotkeyPayloads = ds;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("GetHotKeyCollection. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                ret.ErrorMessage = "Exception:" + ex.Message + ex.InnerException;
            }

            return await Task.FromResult(ret);
        }

        /// <summary>
        /// Reports whether the newly constructed Hotkey registered successfully. Exceptions from
        /// the constructor are not caught here.
        /// </summary>
        public static async Task<HotKeyResult> ToggleEnableHotkeys(HotKeyTogglePayload payload,
            IntPtr handle, string appDataPath)
        {
            var hotKeyResult = new HotKeyResult();
            var _myHotkey = new Hotkey(handle, Path.Combine(appDataPath, "MIVOVEXApp.db"), false, true);
            hotKeyResult.Success = _myHotkey.IsRegisterSuccess();
            return await Task.FromResult(hotKeyResult);
        }


        /// <summary>
        /// Maps the three two-key combinations; any other value, including unknown ones, gives
        /// KeyboardModifier.None.
        /// </summary>
        public static KeyboardModifier GetKeyboardModifier(HotKeyDownEnum hotKeyEnum)
        {
            KeyboardModifier mod = KeyboardModifier.None;
            switch (hotKeyEnum)
            {
                case HotKeyDownEnum.Alt_Ctrl:
                    {
                        mod = KeyboardModifier.Alt_Ctrl;
                    }
                    break;
                case HotKeyDownEnum.Alt_Shift:
                    {
                        mod = KeyboardModifier.Alt_Shift;
                    }
                    break;
                case HotKeyDownEnum.Shift_Ctrl:
                    {
                        mod = KeyboardModifier.Shift_Ctrl;
                    }
                    break;
                default:
                    break;

            }
            return mod;
        }

        /// <summary>
        /// Fills the modifier fields through HotKeyModifiers, then the key's integer and string
        /// forms and the action. Any error is rethrown as a plain Exception with the message and
        /// inner text combined, which GetHotKeyCollection then records.
        /// </summary>
        private static HotkeyPayload GetHotkeyPayload(Hotkey processHotKey, HotKeyActionID action)
        {
            try
            {
                KeyboardModifier mod = processHotKey.GetModKey(action);
                HotkeyPayload result = HotKeyModifiers.GetHotKeyDownValues(mod);
                var key = processHotKey.GetKeyValue(action);
                result.HotkeyIntValue = key.GetHashCode();
                result.HotKeyStrValue = key.ToString();
                result.HotKeyAction = action;
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + ex.InnerException);
            }
        }
    }
}
