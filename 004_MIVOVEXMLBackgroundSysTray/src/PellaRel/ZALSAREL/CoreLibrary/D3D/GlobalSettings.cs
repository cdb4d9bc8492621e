using MIVOVEX.ML.BackgroundSysTray;
using Newtonsoft.Json;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D
{
    /// <summary>
    /// The driver's D3D global settings (application optimal mode, adaptive tessellation) as
    /// JSON, read and written through the escape interface.
    /// </summary>
    public class GlobalSettings
    {
        public string GetGlobalSettings(LUID adapterId)
        {
            D3DGlobalSettings settings = new D3DGlobalSettings();
            EscapeCall.GetEscapeInterface().GetD3DGlobalSettings(ref settings);
            return JsonConvert.SerializeObject(settings);
        }

        public void SetGlobalSettings(string globalSettings)
        {
            D3DGlobalSettings settings = new D3DGlobalSettings();
            EscapeCall escape = EscapeCall.GetEscapeInterface();
            escape.GetD3DGlobalSettings(ref settings);
            object boxed = settings;
            JsonConvert.PopulateObject(globalSettings, boxed);
            escape.SetD3DGlobalSettings((D3DGlobalSettings)boxed);
        }
    }
}
