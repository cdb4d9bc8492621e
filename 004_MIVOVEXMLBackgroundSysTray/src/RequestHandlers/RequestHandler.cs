using System;
using System.Threading.Tasks;
using MIVOVEX.ML.BackgroundSysTray.Startup;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using Newtonsoft.Json;
using Windows.Foundation.Collections;
using Windows.Storage;

namespace MIVOVEX.ML.BackgroundSysTray.RequestHandlers
{
    /// <summary>
    /// Answers every bridge command that SystrayAppContext does not handle itself. A command
    /// without a handler gives null, so the reply carries only its status.
    /// </summary>
    public class RequestHandler
    {
        /// <summary>
        /// Accepts the "request_payload" entry either as an already typed object or as a JSON
        /// string. Returns null when the key is missing, the value is null, or it is of any other
        /// type. A null valueSet throws ArgumentNullException.
        /// </summary>
        public static T GetRequestPayload<T>(ValueSet valueSet) where T : class
        {
            if (valueSet == null)
            {
                LoggingServices.Instance.WriteLine<T>($"GetRequestPayload. Null", LogLevel.Error);
                throw new ArgumentNullException(nameof(valueSet));
            }

            object requestPayloadObject;
            valueSet.TryGetValue("request_payload", out requestPayloadObject);

            if (requestPayloadObject != null)
            {
                if (requestPayloadObject is T)
                {
                    return requestPayloadObject as T;
                }
                else if (requestPayloadObject is string)
                {
                    return JsonConvert.DeserializeObject<T>(requestPayloadObject as string);
                }
            }
            return null;
        }

        public async Task<object> GetResponse(BridgeCommand command, ValueSet message)
        {
            switch (command)
            {
                // The startup steps that need the UI app run once it has loaded.
                case BridgeCommand.InitialBSTLoad:
                    await new ServiceStartup(ApplicationData.Current.LocalFolder.Path).Invoke();
                    await new VideoStartup().Invoke();
                    await new CaptureStartup().Invoke();
                    return null;

                default:
                    LoggingServices.Instance.WriteLine<RequestHandler>($"GetResponse: no handler for {command}");
                    return null;
            }
        }
    }
}
