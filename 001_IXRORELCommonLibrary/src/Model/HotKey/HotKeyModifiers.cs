/*
 * Maps a KeyboardModifier to a fresh HotKeyPayload whose HotKeyEnum holds the combined modifier
 * and whose HotKeyEnum1 and HotKeyEnum2 hold its individual keys. Only these three fields are set;
 * HotKeyAction, HotkeyIntValue and HotKeyStrValue keep their defaults for the caller to fill in.
 */
namespace IXROREL.CommonLibrary.Model.HotKey
{
    using IXROREL.CommonLibrary.Model.Bridge;

    public static class HotKeyModifiers
    {
        /// <summary>
        ///     Decides values of the given modifier into the hot key payload fields
        /// </summary>
        public static HotKeyPayload GetHotKeyDownValues(KeyboardModifier modifier)
        {
            // Any field left unassigned keeps its default: the enum's zero value, int 0, and a
            // null string.
            var hotKeyPayload = new HotKeyPayload();

            switch (modifier)
            {
                // Single-key modifiers repeat the key in HotKeyEnum1 and leave HotKeyEnum2 at its
                // default, e.g. CtrlKey gives CTRL, CTRL, default.
                case KeyboardModifier.CtrlKey:
                    hotKeyPayload.HotKeyEnum = HotKeyDownEnum.CTRL;
                    hotKeyPayload.HotKeyEnum1 = HotKeyDownEnum.CTRL;
                    break;
                // Two-key combos are split: CtrlAltKey yields the combined CTRL_ALT, then CTRL and
                // ALT separately.
                case KeyboardModifier.CtrlAltKey:
                    hotKeyPayload.HotKeyEnum = HotKeyDownEnum.CTRL_ALT;
                    hotKeyPayload.HotKeyEnum1 = HotKeyDownEnum.CTRL;
                    hotKeyPayload.HotKeyEnum2 = HotKeyDownEnum.ALT;
                    break;
                case KeyboardModifier.CtrlShiftKey:
                    hotKeyPayload.HotKeyEnum = HotKeyDownEnum.CTRL_SHIFT;
                    hotKeyPayload.HotKeyEnum1 = HotKeyDownEnum.CTRL;
                    hotKeyPayload.HotKeyEnum2 = HotKeyDownEnum.SHIFT;
                    break;
                case KeyboardModifier.AltKey:
                    hotKeyPayload.HotKeyEnum = HotKeyDownEnum.ALT;
                    hotKeyPayload.HotKeyEnum1 = HotKeyDownEnum.ALT;
                    break;
                case KeyboardModifier.ShiftKey:
                    hotKeyPayload.HotKeyEnum = HotKeyDownEnum.SHIFT;
                    hotKeyPayload.HotKeyEnum1 = HotKeyDownEnum.SHIFT;
                    break;
                case KeyboardModifier.None:
                    hotKeyPayload.HotKeyEnum = HotKeyDownEnum.NONE;
                    hotKeyPayload.HotKeyEnum1 = HotKeyDownEnum.NONE;
                    hotKeyPayload.HotKeyEnum2 = HotKeyDownEnum.NONE;
                    break;
                // Any unlisted value, such as an integer cast to KeyboardModifier, clears all
                // three fields to NONE like the None case instead of throwing.
                default:
                    hotKeyPayload.HotKeyEnum = HotKeyDownEnum.NONE;
                    hotKeyPayload.HotKeyEnum1 = HotKeyDownEnum.NONE;
                    hotKeyPayload.HotKeyEnum2 = HotKeyDownEnum.NONE;
                    break;
            }
            return hotKeyPayload;
        }
    }
}
