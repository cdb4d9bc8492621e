/*
 * Looks up a driver update for a request and records the outcome. The request goes as JSON to the
 * IGCC service when it is reachable. If that yields nothing usable, the request goes to the
 * in-process DSAManager. The JSON reply becomes a DriverUpdateInfo: an offer for the first device
 * is saved to the database and sent to the app, and a missing DSA is saved and sent as the
 * NoDSAInstalled entry. InvokeDriverScan runs this lookup on a worker thread with a 40-second
 * limit and only logs failures, while GetProductsToDownloadAsync can be awaited directly for the
 * result.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.DSA;
using PellaRel.ZALSAREL.Proxies;
using MIVOVEX.DataAccessLibrary.Model;
using MIVOVEX.ML.BackgroundSysTray.ServiceModel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.RequestHandlers
{

	public class DriverUpdateHandler
	{
		/// <summary>
		/// Blocks the calling thread for up to 40 seconds while the scan runs, and only logs errors
		/// from the scan. The returned task is already complete when the method returns.
		/// </summary>
		public async Task InvokeDriverScan(UpdateRequestPayload payload)
		{
			var cts = new CancellationTokenSource();
			Exception scanException = null;
			bool finished = false;
			Task t = Task.Run(() => {
				try
				{
					if (payload == null)
					{
						LoggingServices.Instance.WriteLine<Task>("InvokeDriverScan. Null", LogLevel.ERROR);
						throw new ArgumentNullException("payload");
					}
					// The callback is bound to the worker thread when it is registered, so
					// cancelling the token aborts the scan on that thread. The registration ends
					// when the using block exits.
					using (cts.Token.Register(Thread.CurrentThread.Abort))
					{
						// The worker blocks until the returned task completes, so the using block
						// covers the whole scan.
						GetProductsToDownloadAsync(payload).GetAwaiter().GetResult();
					}
				}
				catch (Exception ex)
				{
					// An abort caused by the timeout is expected and is not recorded. Any other
					// failure, including a null payload, is kept and logged in the finally block.
					if (!(ex is ThreadAbortException))
						scanException = ex;
				}
			}, cts.Token);
			try
			{
				// Returns false if the worker is still running after 40 seconds. The worker
				// catches its own exceptions, so the catch below handles errors raised by Wait
				// itself.
				finished = t.Wait(TimeSpan.FromSeconds(40));
			}
			catch (Exception ex)
			{
				cts.Cancel();

				LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeDriverScan. Exception:" + ex.Message + ex.InnerException, LogLevel.ERROR);
			}
			finally
			{
				if (scanException != null)
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeDriverScan. Exception:" + scanException.Message + scanException.InnerException, LogLevel.ERROR);
				}

				// On timeout, Cancel runs the registered callback and stops the scan thread before
				// the source is disposed.
				if (!finished)
				{
					cts.Cancel();
				}

				cts.Dispose();
			}
			await Task.CompletedTask;
		}

		/// <summary>
		/// Returns null for a null payload. Otherwise it returns the deserialized reply or a
		/// default DriverUpdateInfo, and a caught exception is written into its ErrorMsg.
		/// </summary>
		public async Task<DriverUpdateInfo> GetProductsToDownloadAsync(UpdateRequestPayload payload)
		{
			if (payload == null)
			{
				return null;
			}
			DriverUpdateInfo driverInfo = new DriverUpdateInfo();

			try
			{
				string strPayload = JsonConvert.SerializeObject(payload);
				string strResultDriverInfo = string.Empty;
				//Try with the IGCC service 
				bool isSvrAvailable = await MIVOVEX.ML.BackgroundSysTray.ServiceModel.BaseServiceHandler.ServiceAvailableAsync();
				if (isSvrAvailable)
				{
					IGCCClient client = new IGCCClient();
					try
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>("GetProductsToDownloadAsync. Looking in IGCC Svc", LogLevel.DEBUG);
						strResultDriverInfo = await client.GetDriverUpdateDataAsync(strPayload);

						if (!string.IsNullOrEmpty(strResultDriverInfo))
						{
							LoggingServices.Instance.WriteLine<SystrayAppContext>("GetProductsToDownloadAsync. DSA IGCC Svc. Result: " + strResultDriverInfo, LogLevel.DEBUG);

							var temp = JsonConvert.DeserializeObject<DriverUpdateInfo>(strResultDriverInfo);
							// A reply that carries an ErrorMsg is discarded, which sends the
							// request on to the in-process DSAManager below.
							if (!string.IsNullOrEmpty(temp.ErrorMsg))
							{
								strResultDriverInfo = string.Empty;
							}
						}
						client.Close();
					}
					catch (Exception ex)
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>("GetProductsToDownloadAsync. IGCCClient Exception:" + ex.Message + ex.InnerException, LogLevel.ERROR);
						// After an exception the client is aborted rather than closed.
						// strResultDriverInfo keeps whatever it held, and the fallback runs only
						// if it is still empty.
						client.Abort();
					}
				}
				//if not - look for corelib, which runs in the context of this app
				if (string.IsNullOrEmpty(strResultDriverInfo))
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("GetProductsToDownloadAsync. IGCCSvc result null. Looking in Corelib ", LogLevel.DEBUG);
					strResultDriverInfo = await new DSAManager().GetDriverUpdateDataAsync(strPayload);

					LoggingServices.Instance.WriteLine<SystrayAppContext>("GetProductsToDownloadAsync. Corelib. Result: " + strResultDriverInfo, LogLevel.DEBUG);
				}
				// If both sources return nothing, the default object created above is kept.
				if (!string.IsNullOrEmpty(strResultDriverInfo))
				{
					driverInfo = JsonConvert.DeserializeObject<DriverUpdateInfo>(strResultDriverInfo);
				}

				if (driverInfo != null && driverInfo.NoDSA)
				{
					await InvokeNoDSAAsync();
				}
				else if (driverInfo != null && driverInfo.Devices != null && driverInfo.Devices.Count > 0 && driverInfo.Devices[0].AvailableUpdate != null)
				{
					// Only the first device is considered. Its offer is saved as the current entry
					// with notifications on: a device on 1.0 offered 2.0 is stored with
					// CurrentVersion 1.0 and NewVersion 2.0.
					UpdateModel model = new UpdateModel
					{
						NewVersion = driverInfo.Devices[0].AvailableUpdate.Version,
						CurrentVersion = driverInfo.Devices[0].CurrentDriverVersion,
						Name = driverInfo.Devices[0].AvailableUpdate.Name,
						Type = "Driver",
						ReleaseDate = driverInfo.Devices[0].AvailableUpdate.ReleaseDate,
						ShortDescription = driverInfo.Devices[0].AvailableUpdate.Description,
						FullDescription = driverInfo.Devices[0].AvailableUpdate.LongDescription,
						DownloadURL = driverInfo.Devices[0].DownloadUrl,
						ShowNotification = 1,
						IsCurrent = 1,
					};

					await SystrayAppContext.Database.SaveUpdateModelAsync(model);
					LoggingServices.Instance.WriteLine<SystrayAppContext>("GetProductsToDownloadAsync. Found driver update version:" + driverInfo.Devices[0].AvailableUpdate.Version, LogLevel.DEBUG);
				}
			}
			catch (Exception ex)
			{
				// driverInfo is null here when a reply deserialized to null.
				if (driverInfo != null)
				{
					driverInfo.ErrorMsg = ex.Message + "." + ex.InnerException;
				}

				// Connection errors from a service that is not there are handled like an explicit
				// NoDSA reply instead of being logged as failures.
				if (await NoIDSACheckAsync(driverInfo.ErrorMsg))
				{
					await InvokeNoDSAAsync();
				}
				else
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("GetProductsToDownloadAsync. Exception:" + ex.Message + ex.InnerException, LogLevel.ERROR);
				}
			}
			finally
			{
				// This also runs after the catch, so an update found before a later exception,
				// such as one in the database save, is still sent to the app.
				if (driverInfo != null && driverInfo.Devices != null && driverInfo.Devices.Count > 0 && driverInfo.Devices[0].AvailableUpdate != null)
				{
					SystrayAppContext.Instance.SendDataToMIVOVEXApp("DriverUpdate", driverInfo.Devices[0].AvailableUpdate.Version, "");
				}
			}

			return await Task.FromResult<DriverUpdateInfo>(driverInfo);
		}

		private async Task InvokeNoDSAAsync()
		{
			LoggingServices.Instance.WriteLine<SystrayAppContext>("InvokeNoDSAAsync. No IDSA installed", LogLevel.DEBUG);

			int showNotification = await SystrayAppContext.Database.GetUpdateShowNotificationAsync("NoDSAInstalled");
			// check whether this update was already inserted in the DB
			UpdateModel model = new UpdateModel
			{
				Type = "Driver",
				NewVersion = "NoDSAInstalled"
			};
			// A lookup result of -1 is saved as 0. Any other value is written back unchanged, so a
			// flag already stored for NoDSAInstalled keeps its setting across repeated calls.
			if (showNotification == -1)
			{
				model.ShowNotification = 0;
			}
			else
			{
				model.ShowNotification = showNotification;
			}
			await SystrayAppContext.Database.SaveUpdateModelAsync(model);

			SystrayAppContext.Instance.SendDataToMIVOVEXApp("DriverUpdate", "NoDSAInstalled", "");
			await Task.CompletedTask;
		}

		/// <summary>
		/// Matches either phrase as a case-sensitive substring anywhere in the message. The
		/// returned task is already complete.
		/// </summary>
		private async Task<bool> NoIDSACheckAsync(string message)
		{
			// If DSA is not installed, we get following error from ML.Corelib and c# code 
			if (message.Contains("There was no endpoint listening")
				|| message.Contains("cannot be used for communication because it is in the Faulted state"))
			{
				return await Task.FromResult<bool>(true);
			}
			return await Task.FromResult<bool>(false);
		}
	}	
}
