/*
 * Probes a locally installed service by pinging it through the generated IGCCClient proxy and
 * caches the outcome as the string "True" or "False" under "IGCCServiceAvailable" in the app's
 * local settings. ServiceAvailableAsync reads only that cached value and never contacts the
 * service, so CheckServiceAvailabilityAsync has to run first for the cache to reflect the current
 * session. A private helper can start the Windows service named "IGCCService" if it is not
 * running. Errors in every method are logged and swallowed rather than thrown.
 */
using PellaRel.ZALSAREL.Proxies;

using IXROREL.CommonLibrary.Logging;

using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Windows.Storage;

namespace MIVOVEX.ML.BackgroundSysTray.ServiceModel
{
    public class BaseServiceHandler
    {
        public static async Task CheckServiceAvailabilityAsync()
        {
            try
            {
				ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
				// Set to "False" before the client is built and pinged, so a client that cannot be
				// built or a failed or timed-out ping leaves the service marked unavailable rather
				// than keeping an old "True".
				localSettings.Values["IGCCServiceAvailable"] = "False";
                IGCCClient igccServiceClient = new IGCCClient();

                try
                {
					LoggingServices.Instance.WriteLine<BaseServiceHandler>($"ServiceAvailability. Checking is Svc available");
                    // Success means only that the call completes without throwing; the returned
                    // value is not examined.
                    await igccServiceClient.PingIntAsync(1);
                    LoggingServices.Instance.WriteLine<BaseServiceHandler>($"ServiceAvailability. Service is available");

					localSettings.Values["IGCCServiceAvailable"] = "True";
					// Close is called only after a successful ping; on the failure path Abort
					// tears the channel down instead, because Close on a faulted WCF channel would
					// throw.
					igccServiceClient.Close();
				}
                catch (Exception exception)
                {
                    LoggingServices.Instance.WriteLine<BaseServiceHandler>($"ServiceAvailability. IGCC Service not available:{exception.Message}{exception.InnerException}", LogLevel.Error);
                    igccServiceClient.Abort();
                }
            }
            catch (Exception ex)
            {
                // Reached when local settings cannot be accessed or the client cannot be
                // constructed; in the second case the flag has already been set to "False".
                LoggingServices.Instance.WriteLine<BaseServiceHandler>($"ServiceAvailability. IGCC Service not available:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

		public static async Task<bool> ServiceAvailableAsync()
		{
			try
			{
				ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
				// A missing key, a null value or text that bool.TryParse rejects all fall through
				// to the final false, so "True" yields true while something like "yes" yields
				// false.
				if (localSettings.Values.TryGetValue("IGCCServiceAvailable", out object result) && result != null)
				{
					result = result.ToString();
					if (bool.TryParse(result.ToString(), out bool availability))
					{
						return await Task.FromResult(availability);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<BaseServiceHandler>($"ServiceAvailableAsync. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
			}

			return await Task.FromResult(false);
		}

		private static async Task StartIGCCService()
        {
            try
            {
                // Nothing is done if the service is already Running; otherwise it is started and
                // given 200 ms to reach Running, and a WaitForStatus timeout is caught by the
                // catch below and logged.
                using (var controller = new System.ServiceProcess.ServiceController("IGCCService"))
                {
                    var timespan = TimeSpan.FromMilliseconds(200);
                    if (controller.Status != System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        LoggingServices.Instance.WriteLine<BaseServiceHandler>($"StartIGCCService. Attempting to start PellaRel service");

                        controller.Start();
                        controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, timespan);

                        LoggingServices.Instance.WriteLine<BaseServiceHandler>($"StartIGCCService. PellaRel service started");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<BaseServiceHandler>($"StartIGCCService. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }

            await Task.CompletedTask;
        }
    }
}
