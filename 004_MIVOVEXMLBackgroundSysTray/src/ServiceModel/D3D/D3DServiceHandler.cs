/*
 * Saves or deletes per-program driver profile settings. Each method tries an external service
 * through a client proxy first and can fall back to a local D3DDriverInterface. Each method checks
 * its input for null, tries the service only when the inherited ServiceAvailableAsync reports it
 * reachable, sends the argument as JSON and deserializes the JSON reply. The save method falls
 * back to local handling when the service throws or replies with Status false. The delete method
 * falls back only when the service throws or is unavailable. Results arrive in a payload whose
 * Status starts as false.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.Proxies;
using System;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.ServiceModel.D3D
{
    /// <summary>
    /// Defines the <see cref="D3DServiceHandler" />
    /// </summary>
    public class D3DServiceHandler : BaseServiceHandler
    {
        /// <summary>
        /// The InvokeD3DSettingsSaveAsync
        /// </summary>
        /// <param name="profileTable">The profileTable<see cref="MIVOVEX.DataAccessLibrary.Model.ProgramProfileTable"/></param>
        /// <returns>The <see cref="Task{D3DDriverPayload}"/></returns>
        public async Task<D3DDriverPayload> InvokeD3DSettingsSaveAsync(MIVOVEX.DataAccessLibrary.Model.ProgramProfileTable profileTable)
        {
            var returnStatus = new D3DDriverPayload() { Status = false };
            try
            {
                if (profileTable == null)
                {
                    LoggingServices.Instance.WriteLine<D3DDriverPayload>("InvokeD3DSettingsSaveAsync. ProfileTable is Null", LogLevel.error);
                    return await Task.FromResult(returnStatus);
                }

                var bSvcCall = false;

                #region Track 1

                // When the service is unreachable, bSvcCall stays false and the local driver
                // interface handles the save directly.
                if (await ServiceAvailableAsync())
                {
                    bSvcCall = true;
                    try
                    {
                        using (IGCCClient client = new IGCCClient())
                        {
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeD3DSettingsSaveAsync. Saving drd settings in IGCC Svc", LogLevel.debug);
                            var jsonOutput = await client.SetD3DSettingsAsync("898a4bb5-80e1-4505-b943-1e178c73a950", JsonConvert.SerializeObject(profileTable));
                            returnStatus = JsonConvert.DeserializeObject<D3DDriverPayload>(jsonOutput);
                            // A reply with Status false is treated as a failed call, so the save
                            // is then done locally.
                            bSvcCall = returnStatus.Status;
                        }
                    }
                    catch (Exception e)
                    {
                        LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeD3DSettingsSaveAsync. IGCCClient Exception:" + e.Message + e.InnerException, LogLevel.error);
                        returnStatus.Status = false;
                        bSvcCall = false;
                    }
                }

                #endregion Track 1

                #region Track 2

                if (!bSvcCall)
                {
                    // The local result is returned as is and replaces anything the service attempt
                    // produced.
                    return new D3DDriverInterface().SetD3DDriverProfile(profileTable);
                }

                #endregion Track 2
            }
            catch (Exception e)
            {
                // Exceptions outside the inner service call, including any from the local save,
                // are logged and yield returnStatus. Its Status is false on every path that
                // reaches the local save.
                LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeD3DSettingsSaveAsync. IGCCClient Exception:" + e.Message + e.InnerException, LogLevel.error);
            }
            return await Task.FromResult(returnStatus);
        }

        /// <summary>
        /// The InvokeD3DSettingsDeleteAsync
        /// </summary>
        /// <param name="profileTable">The profileTable<see cref="string"/></param>
        /// <returns>The <see cref="Task{D3DDeleteDriverPayload}"/></returns>
        public async Task<D3DDeleteDriverPayload> InvokeD3DSettingsDeleteAsync(string profileTable)
        {
            var returnStatus = new D3DDeleteDriverPayload() { Status = false };
            try
            {
                if (profileTable == null)
                {
                    LoggingServices.Instance.WriteLine<D3DDriverPayload>("InvokeD3DSettingsDeleteAsync. ProfileTable is Null", LogLevel.error);
                    return await Task.FromResult(returnStatus);
                }

                var bSvcCall = false;

                #region Track 1

                if (await ServiceAvailableAsync())
                {
                    bSvcCall = true;
                    try
                    {
                        using (IGCCClient client = new IGCCClient())
                        {
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeD3DSettingsDeleteAsync. Saving drd settings in IGCC Svc", LogLevel.debug);
                            var jsonOutput = await client.DeleteD3DDriverProfileAsync(JsonConvert.SerializeObject(profileTable));
                            // Unlike the save method, the reply's Status is not copied into
                            // bSvcCall. A service reply with Status false is therefore returned as
                            // is, and the local delete does not run.
                            returnStatus = JsonConvert.DeserializeObject<D3DDeleteDriverPayload>(jsonOutput);
                        }
                    }
                    catch (Exception e)
                    {
                        LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeD3DSettingsDeleteAsync. IGCCClient Exception:" + e.Message + e.InnerException, LogLevel.error);
                        returnStatus.Status = false;
                        bSvcCall = false;
                    }
                }

                #endregion Track 1

                #region Track 2

                // Runs only when the service was unavailable or threw.
                if (!bSvcCall)
                {
                    return new D3DDriverInterface().DeleteD3DDriverProfile(profileTable);
                }

                #endregion Track 2
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeD3DSettingsDeleteAsync. IGCCClient Exception:" + e.Message + e.InnerException, LogLevel.error);
            }
            return await Task.FromResult(returnStatus);
        }
    }
}
