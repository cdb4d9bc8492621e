using System;
using IXROREL.CommonLibrary.Model.HotKey;

namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// The Hotkey Payload class
    /// </summary>
    [Serializable]
    public partial class HotKeyPayload
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HotKeyPayload"/> class
        /// </summary>
        public HotKeyPayload() {}

        public HotKeyPayload(HotKeyActionID hotKeyAction, HotKeyDownEnum hotKeyEnum, HotKeyDownEnum hotKeyEnum1, HotKeyDownEnum hotKeyEnum2, int hotkeyIntValue)
        {
            this.HotKeyAction = hotKeyAction;
            this.HotKeyEnum = hotKeyEnum;
            this.HotKeyEnum1 = hotKeyEnum1;
            this.HotKeyEnum2 = hotKeyEnum2;
            this.HotkeyIntValue = hotkeyIntValue;
        }

        /// <summary>
        /// Gets or sets the HotKeyAction property
        /// </summary>
        public HotKeyActionID HotKeyAction { get; set; }

        /// <summary>
        /// Gets or sets the HotKeyEnum property
        /// </summary>
        public HotKeyDownEnum HotKeyEnum { get; set; }

        /// <summary>
        /// Gets or sets the HotKeyEnum1 property
        /// </summary>
        public HotKeyDownEnum HotKeyEnum1 { get; set; }

        /// <summary>
        /// Gets or sets the HotKeyEnum2 property
        /// </summary>
        public HotKeyDownEnum HotKeyEnum2 { get; set; }

        /// <summary>
        /// Gets or sets the HotkeyIntValue property
        /// </summary>
        public int HotkeyIntValue { get; set; }

        /// <summary>
        /// Gets or sets the HotKeyStrValue property
        /// </summary>
        public string HotKeyStrValue { get; set; }
    }
}
