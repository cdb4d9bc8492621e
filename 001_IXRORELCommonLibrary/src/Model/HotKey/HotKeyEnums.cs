namespace IXROREL.CommonLibrary.Model.HotKey
{
    /// <summary>
    /// Modifier keys of a hotkey, valued as the Win32 MOD_* bits so that a value can be handed to
    /// RegisterHotKey as it is. The three name generations in use are aliases of one value.
    /// </summary>
    public enum KeyboardModifier
    {
        MOD_INVALID = -1,
        Invalid = MOD_INVALID,
        None = 0,
        MOD_NONE = None,
        noMod = None,
        AltKey = 1,
        MOD_ALT = AltKey,
        Alt = AltKey,
        CtrlKey = 2,
        MOD_CONTROL = CtrlKey,
        Control = CtrlKey,
        CtrlAltKey = AltKey | CtrlKey,
        ControlAlt = CtrlAltKey,
        Alt_Ctrl = CtrlAltKey,
        ShiftKey = 4,
        Shift = ShiftKey,
        Alt_Shift = AltKey | ShiftKey,
        CtrlShiftKey = CtrlKey | ShiftKey,
        ControlShift = CtrlShiftKey,
        Shift_Ctrl = CtrlShiftKey,
    }

    /// <summary>
    /// Modifier combination of a hotkey as sent to and from the app. Each value equals the
    /// KeyboardModifier of the same keys, so a collection read out can be set back unchanged.
    /// </summary>
    public enum HotKeyDownEnum
    {
        NONE = KeyboardModifier.None,
        ALT = KeyboardModifier.AltKey,
        Alt = ALT,
        CTRL = KeyboardModifier.CtrlKey,
        Control = CTRL,
        CTRL_ALT = KeyboardModifier.CtrlAltKey,
        ControlAlt = CTRL_ALT,
        Alt_Ctrl = CTRL_ALT,
        SHIFT = KeyboardModifier.ShiftKey,
        Shift = SHIFT,
        Alt_Shift = KeyboardModifier.Alt_Shift,
        CTRL_SHIFT = KeyboardModifier.CtrlShiftKey,
        ControlShift = CTRL_SHIFT,
        Shift_Ctrl = CTRL_SHIFT,
    }

    /// <summary>
    /// Hotkey actions; the value is the id registered with the OS and an index into the hotkey
    /// tables. Invalid counts the actions of the rotation generation, HKAID_Invalid those the
    /// hotkey manager serves (open only).
    /// </summary>
    public enum HotKeyActionID
    {
        OpenMIVOVEX = 0,
        HKAID_Open_MIVOVEX = OpenMIVOVEX,
        HKAID_Invalid = 1,
        RotateDisplayHotkey90Degree = 1,
        Rotate90 = RotateDisplayHotkey90Degree,
        RotateDisplayHotkey180Degree = 2,
        Rotate180 = RotateDisplayHotkey180Degree,
        RotateDisplayHotkey270Degree = 3,
        Rotate270 = RotateDisplayHotkey270Degree,
        RotateDisplayHotkeyNone = 4,
        Rotate0 = RotateDisplayHotkeyNone,
        Invalid = 5,
        ToggleAlsBrightnessHotKey,
        ToggleApplicationMode,
        ToggleFilmModeHotKey,
        ToggleAdaptiveContrastHotKey,
        SwitchColorPresetAction,
        StartRecording,
    }
}
