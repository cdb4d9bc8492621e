using System.Threading.Tasks;
using IXROREL.CommonLibrary.Model.Bridge;
using MIVOVEX.ML.BackgroundSysTray.RequestHandlers;
using Newtonsoft.Json;
using Windows.Foundation.Collections;
using Xunit;

// The tray's stand-ins (simulated machine, registry, local folder) are process-wide: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Sends one bridge request the way the UI app does: "request_payload" as a JSON string.</summary>
    internal static class TrayRequest
    {
        public static Task<object> Send(BridgeCommand command, object payload = null)
        {
            var message = new ValueSet { { "request", command.ToString() } };
            if (payload != null)
                message.Add("request_payload", payload as string ?? JsonConvert.SerializeObject(payload));
            return new RequestHandler().GetResponse(command, message);
        }
    }
}
