/*
 * Routes a game bridge request either to an external service through a client proxy or to a local
 * in-process handler, and returns the reply payload. Invoke tries the service only when
 * SvcCallNeeded allows the request type and the inherited ServiceAvailableAsync reports the
 * service reachable. If the service throws or replies with Success false, the request falls
 * through to the local AGS3Service path. Both paths take the request and give the reply as JSON
 * strings.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Bridge.Game;
using IXROREL.CommonLibrary.Model.Game;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Game;
using PellaRel.ZALSAREL.Proxies;
using System;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.Game
{
    /// <summary>
    /// Defines the <see cref="AGSIGLOOService" />
    /// </summary>
    public class AGSIGLOOService : ServiceModel.BaseServiceHandler
    {

        /// <summary>
        /// A null request skips both paths and returns a newly constructed payload with its default
        /// values.
        /// </summary>
        public async Task<IGLOOBridgeReturnPayload> Invoke(IGLOORequestPayload requestPayload)
        {
            var returnPayload = new IGLOOBridgeReturnPayload();
            try
            {
                if (requestPayload != null)
                {
                    var bSvcCall = false;

                    #region Track 1

                    if (await SvcCallNeeded(requestPayload) && await ServiceAvailableAsync())
                    {
                        try
                        {
                            using (IGCCClient client = new IGCCClient())
                            {
                                // The flag is cleared on the caller's own object before it is
                                // serialized, so it travels in the JSON sent to the service and
                                // stays false if the local path later serializes the same object.
                                requestPayload.CallFromApp = false;
                                var jsonOutput = await client.GetD3DSettingsAsync("d9ef1155-e970-4975-a842-b0fbaabf29cf", JsonConvert.SerializeObject(requestPayload));
                                LoggingServices.Instance.WriteLine<SystrayAppContext>("Invoke. Running AGS in IGCC Svc", LogLevel.debug);

                                returnPayload = JsonConvert.DeserializeObject<IGLOOBridgeReturnPayload>(jsonOutput);
                                // A reply whose Success is false counts as a failed service call,
                                // so the local path below still runs.
                                bSvcCall = returnPayload.Success;
                            }
                        }
                        catch (Exception e)
                        {
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("Invoke. IGCCClient Exception:" + e.Message + e.InnerException, LogLevel.error);
                            returnPayload.Success = false;
                            bSvcCall = false;
                        }
                    }

                    #endregion Track 1

                    #region Track 2

                    // Runs when the service was skipped, threw, or reported failure.
                    if (!bSvcCall)
                    {
                        var returnPayloadStr = await new AGS3Service().Invoke(JsonConvert.SerializeObject(requestPayload));

                        // If the local handler returns null, the payload from the service attempt,
                        // or the default one, is returned unchanged.
                        if (returnPayloadStr != null)
                        {
                            returnPayload = JsonConvert.DeserializeObject<IGLOOBridgeReturnPayload>(returnPayloadStr);
                        }
                    }

                    #endregion Track 2
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<AGSIGLOOService>("Invoke. Exception:" + e.Message + e.InnerException, LogLevel.error);
                returnPayload.Success = false;
                returnPayload.ErrorMessage = e.Message + e.InnerException;
            }

            return await Task.FromResult(returnPayload).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false only for the two SRS bridge types, which always take the local path; every
        /// other type, and any exception while checking, yields true.
        /// </summary>
        private async Task<bool> SvcCallNeeded(IGLOORequestPayload requestPayload)
        {
            var bSvcCallNeeded = true;
            try
            {
                if (requestPayload.BridgeType == AGS_IGLOO_BridgeType.IGLOO_SRS || requestPayload.BridgeType == AGS_IGLOO_BridgeType.IGLOO_SRS_STATUS)
                {
                    return await Task.FromResult(false);
                }
                return await Task.FromResult(bSvcCallNeeded);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<AGSIGLOOService>("SvcCallNeeded. Exception:" + e.Message + e.InnerException, LogLevel.error);
            }
            return await Task.FromResult(bSvcCallNeeded);
        }
    }
}
