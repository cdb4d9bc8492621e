/*
 * Reads and writes per-adapter global graphics settings as JSON through the core D3D settings
 * class. GetGlobalSettings enumerates the adapters, parses each adapter's settings string and tags
 * it with that adapter's LUID. SetGlobalSettings serializes one payload back and reports the
 * outcome through a status flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using MIVOVEX.ML.BackgroundSysTray.ServiceModel;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using PellaRel.ZALSAREL.CoreLibrary.D3D;
using Windows.Foundation.Collections;

using Newtonsoft.Json;

namespace MIVOVEX.ML.BackgroundSysTray
{
    public class GlobalSettings : BaseServiceHandler
    {
        public async Task<List<GlobalSettingsPayload>> GetGlobalSettings()
        {
            List<GlobalSettingsPayload> globalSettingsList = new List<GlobalSettingsPayload>();
            EscapeCall escapeCall = new EscapeCall();

            // Neither the adapter query nor the per-adapter parsing is guarded here, so their
            // exceptions reach the caller.
            List<PellaRel.ZALSAREL.CoreLibrary.Driver.Native.GraphicsAdapterInfoPayload> graphicsAdapterPayloads = escapeCall.GetGraphicsAdapters(false);

            foreach(PellaRel.ZALSAREL.CoreLibrary.Driver.Native.GraphicsAdapterInfoPayload adapterInfo in graphicsAdapterPayloads)
            {
                GlobalSettingsPayload globalSettingsPayload = new GlobalSettingsPayload();
                string globalSettingsString = new PellaRel.ZALSAREL.CoreLibrary.D3D.GlobalSettings().GetGlobalSettings(adapterInfo.AdapterID);
                globalSettingsPayload = JsonConvert.DeserializeObject<GlobalSettingsPayload>(globalSettingsString);
                // The adapter id becomes a LUIDPayload through a JSON round trip, which carries
                // over the fields whose names match between the two types.
                LUIDPayload luidPayload = JsonConvert.DeserializeObject<LUIDPayload>(JsonConvert.SerializeObject(adapterInfo.AdapterID));
                globalSettingsPayload.AdapterID = luidPayload;
                globalSettingsList.Add(globalSettingsPayload);
            }
            // The list is already complete, and awaiting a finished task means the whole method
            // runs synchronously.
            return await Task.FromResult(globalSettingsList).ConfigureAwait(true);
        }

        public async Task<GlobalSettingReturnPayload> SetGlobalSettings(GlobalSettingsPayload globalSettings)
        {
            GlobalSettingReturnPayload returnPayload = new GlobalSettingReturnPayload();
            // A null payload is rejected with status false without calling the driver; otherwise
            // status starts true and is reset to false only if the set call throws.
            if (globalSettings == null)
            {
                returnPayload.status = false;
                return await Task.FromResult(returnPayload).ConfigureAwait(true);
            }
            else
            {
                returnPayload.status = true;
            }

            try
            {
                new PellaRel.ZALSAREL.CoreLibrary.D3D.GlobalSettings().SetGlobalSettings(JsonConvert.SerializeObject(globalSettings));
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<D3DDriverInterface>("SetGlobalSettings. Exception: " + ex.Message + "." + ex.InnerException, LogLevel.Error);
                returnPayload.status = false;
            }
            return await Task.FromResult(returnPayload).ConfigureAwait(true);
        }
    }
}
