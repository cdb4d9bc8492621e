using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace IXROREL.CommonLibrary.Model.Bridge
{
    public partial class HotKeyPayload
    {
        /// <summary>
        /// The same value as HotkeyIntValue, under the spelling most callers use.
        /// </summary>
        [JsonIgnore]
        public int HotKeyIntValue { get => HotkeyIntValue; set => HotkeyIntValue = value; }
    }

    /// <summary>
    /// The hotkeys of all actions; ErrorMessage is set instead when reading them failed.
    /// </summary>
    [Serializable]
    public class HotKeyCollectionPayload
    {
        public List<HotKeyPayload> HotKeyPayloads { get; set; }

        [JsonIgnore]
        public List<HotKeyPayload> HotkeyPayloads { get => HotKeyPayloads; set => HotKeyPayloads = value; }

        public string ErrorMessage { get; set; }
    }
}
