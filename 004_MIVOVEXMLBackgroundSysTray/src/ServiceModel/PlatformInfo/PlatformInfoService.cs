/*
 * Wraps SystemInfoManager calls so that callers receive a fallback value instead of an exception.
 * GetCoreFamilyInfo deserializes the JSON text returned by the manager into a CoreFamilyInfo and
 * returns null if the call or the parse fails. GetPlatformID passes the manager's string through
 * and returns an empty string on failure.
 */
using IXROREL.CommonLibrary.Logging;
using System;

using Newtonsoft.Json;

using IXROREL.CommonLibrary.Model.Bridge;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;

namespace MIVOVEX.ML.BackgroundSysTray.ServiceModel.PlatformInfo
{
    public class PlatformInfoService : IPlatformInfoService
    {
        public CoreFamilyInfo GetCoreFamilyInfo()
        {
            // Remains null if either the manager call or the deserialization throws, so callers
            // must handle a null result.
            CoreFamilyInfo coreFamilyInfo = null;

            try
            {
                string response = new SystemInfoManager().GetCoreFamilyInfo();
                coreFamilyInfo = JsonConvert.DeserializeObject<CoreFamilyInfo>(response);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"GetCoreFamilyInfo. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }

            return coreFamilyInfo;
        }

        public string GetPlatformID()
        {
			string platformInfo = string.Empty;

            try
            {
                platformInfo = new SystemInfoManager().GetPlatformID();
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"GetPlatformID. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }

            return platformInfo;
        }
    }
}
