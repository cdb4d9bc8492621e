/*
 * Sends a list of display color values to a service through a client proxy, but only when
 * ServiceAvailableAsync returns true, and reports whether the call went through. The result is
 * false for empty input, an unavailable service or any exception. The service's reply text is not
 * inspected, so true means only that the call returned without throwing.
 */
using MIVOVEX.ML.BackgroundSysTray.ServiceModel;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.Proxies;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    public class DisplayColorRegistry:BaseServiceHandler
    {
        public async Task<bool> SetDisplayColor(List<DisplayColorRegistryValues> values)
        {
            bool status = false;
            // Null or empty input returns false before any service check is made or any client is
            // created.
            if (values == null || values.Count == 0)
            {   
                return await Task.FromResult(false);
            }
            try
            {
                //STRING_GUID_SET_DISPLAY_COLOR "02cb9096-f833-46ff-94a8-f7554b009bc2"
                if (await ServiceAvailableAsync())
                {
                    // The proxy is closed on success and aborted on failure, so each path ends the
                    // client in its own way.
                    IGCCClient client = new IGCCClient();
                    try
                    {
                        string jres = await client.SetDisplaySettingsAsync("02cb9096-f833-46ff-94a8-f7554b009bc2", JsonConvert.SerializeObject(values));
                        LoggingServices.Instance.WriteLine<SystrayAppContext>("Invoke. Running GUID_SET_DISPLAY_COLOR in IGCC Svc", LogLevel.Information);
                        status = true;
                        client.Close();
                    }
                    catch (Exception ex)
                    {
                        LoggingServices.Instance.WriteLine<DisplayColorRegistry>("Invoke. IGCCClient Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
                        client.Abort();
                        status = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the client call, such as those from
                // ServiceAvailableAsync or from client construction.
                LoggingServices.Instance.WriteLine<DisplayColorRegistry>("All Initialization Error PopulateDisplayColorValues. Exception:" + ex.Message + ex.InnerException, LogLevel.Critical);
                status = false;
            }
            return await Task.FromResult(status);
        }
    }
}
