/*
 * Queries a service for power settings data and returns it as SysmanAllPayloadInfo. It first
 * checks that the service is available. If it is, it opens an IGCCClient, sends a fixed identifier
 * string, deserializes the JSON reply, closes the client and returns the result. Every other path
 * returns a fresh SysmanAllPayloadInfo.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.Proxies;
using System;

namespace MIVOVEX.ML.BackgroundSysTray.Sysman
{
    public static class SysmanSvc
    {
		/// <summary>
		/// Spins a background task to collect data from Sysman.
		/// </summary>
		/// <returns></returns>
		public static async System.Threading.Tasks.Task<SysmanAllPayloadInfo> GetDataFromSysman()
		{
			try
			{
				var status = false;
				SysmanAllPayloadInfo allPayloadInfo = new SysmanAllPayloadInfo();

				allPayloadInfo.Status = status;
				allPayloadInfo.Supported = status;

				var available = await ServiceModel.BaseServiceHandler.ServiceAvailableAsync();

				if (available)
				{
					var mlServicclient = new IGCCClient();


					try
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>($"GetDataFromSysman.", LogLevel.DEBUG);
						var input = "36b1ae94-c035-4ec6-b9f7-575b44960c6a";
						string result = await mlServicclient.GetPowerSettingsAsync(input, null);
						// A JSON "null" reply deserializes to null, so the next line throws and
						// the catch aborts the client.
						allPayloadInfo = JsonConvert.DeserializeObject<SysmanAllPayloadInfo>(result);
						status = allPayloadInfo.Status;

						LoggingServices.Instance.WriteLine<SystrayAppContext>($"GetDataFromSysman. Sysman result: {result}", LogLevel.DEBUG);

						mlServicclient.Close();

						return allPayloadInfo;
					}
					catch (Exception ex)
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>($"GetDataFromSysman. IGCCClient Exception:{ex.Message}{ex.InnerException}", LogLevel.ERROR);
						allPayloadInfo.Status = false;
						status = false;
						// The failure path calls Abort rather than Close. Execution then falls
						// through to the fresh payload at the end, not to this modified
						// allPayloadInfo.
						mlServicclient.Abort();
					}
				}
				else
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>($"GetDataFromSysman. Svc is off", LogLevel.DEBUG);
				}

			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SysmanAllPayloadInfo>($"GetDataFromSysman: Exception - {ex.Message}{ex.InnerException}", LogLevel.ERROR);
			}
			return new SysmanAllPayloadInfo();

		}


	}
}
