using IXROREL.CommonLibrary.Logging;
using PellaRel.ZALSAREL.Proxies;
using System;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Svc
{
    /// <summary>
    /// Display requests to the graphics service (IGCC): the GUID names the request, the answer is
    /// JSON. When the service cannot be reached the answer is null.
    /// </summary>
    public class DisplaySvcInterface
    {
        public async Task<string> GetDisplayData(string guid, string inputData)
        {
            IGCCClient client = new IGCCClient();
            try
            {
                string result = await client.GetDisplaySettingsAsync(guid, inputData);
                client.Close();
                return result;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>("GetDisplayData. IGCCClient Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                client.Abort();
            }
            return null;
        }
    }
}
