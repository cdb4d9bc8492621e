/*
 * Lock display through the Gen9 escape SB_ESC_GET_SET_LOCK_DISPLAY_CONFIG: the driver reports
 * whether the feature is supported and enabled, and a set turns it on or off. The results are the
 * JSON of Display.LockDisplayData that PreferencesService reads.
 */
namespace MIVOVEX.ML.BackgroundSysTray
{
    using System.Runtime.InteropServices;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class EscapeCallGen9
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS
        {
            public uint ulOperation;    //!< 0 = get, 1 = set
            public byte bSupported;
            public byte bEnabled;
        }

        public override string GetLockDisplayConfigData() => LockDisplayConfig(new CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS());

        /// <summary>data is the UI's input: true/false, or an object with Enabled.</summary>
        public override string SetLockDisplayConfigData(string data)
        {
            JToken input = JToken.Parse(data);
            bool enable = input.Type == JTokenType.Boolean ? (bool)input : (bool?)input["Enabled"] ?? false;
            return LockDisplayConfig(new CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS { ulOperation = 1, bEnabled = (byte)(enable ? 1 : 0) });
        }

        private string LockDisplayConfig(CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS args)
        {
            GFX_ESCAPE_HEADER escHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_SET_LOCK_DISPLAY_CONFIG);
            NativeMethods.NTStatus ntStatus = DriverInterface<CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS>.InvokeDriverEscape(escHeader, ref args);
            return JsonConvert.SerializeObject(new Display.LockDisplayData { Supported = args.bSupported != 0, Enabled = args.bEnabled != 0, Success = ntStatus == NativeMethods.NTStatus.Success });
        }
    }
}
