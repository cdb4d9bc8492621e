/*
 * Reads platform identity through the driver's system-information escape and the DisableLACE
 * customization value. Both SystemInfoManager methods fill a freshly constructed
 * MIVOVEXSystemInformation through the shared escape interface without looking at the call's
 * status, so they report whatever the value holds afterwards. AlsSensorAvailability wraps a
 * synchronous registry read in an already completed Task.
 */
using IXROREL.CommonLibrary.Model.Bridge;
using MIVOVEX.ML.BackgroundSysTray;
using MIVOVEX.ML.BackgroundSysTray.SystemInformationHandler;
using Newtonsoft.Json;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    /// <summary>
    /// Platform identity from the driver's system information escape.
    /// </summary>
    public class SystemInfoManager
    {
        public string GetPlatformID()
        {
            MIVOVEXSystemInformation info = new MIVOVEXSystemInformation();
            EscapeCall.GetEscapeInterface().GetSystemInformation(ref info);
            return info.MivovexPlatformInfo.ProductFamily.ToString();
        }

        public string GetCoreFamilyInfo()
        {
            MIVOVEXSystemInformation info = new MIVOVEXSystemInformation();
            EscapeCall.GetEscapeInterface().GetSystemInformation(ref info);
            // CoreFamily comes from PlatformCapability rather than from the escape. ProductFamily
            // is sent as its integer value, whereas GetPlatformID returns the enum name.
            return JsonConvert.SerializeObject(new CoreFamilyInfo { CoreFamily = PlatformCapability.GetCoreFamily(), ProductFamily = (int)info.MivovexPlatformInfo.ProductFamily });
        }
    }

    /// <summary>
    /// LACE is turned off by the manufacturer's DisableLACE customization value.
    /// </summary>
    public static class AlsSensorAvailability
    {
        public static System.Threading.Tasks.Task<bool> GetDisableLaceValueAsync()
        {
            return System.Threading.Tasks.Task.FromResult(RegistryService.GetOEMCustomizationValue("DisableLACE") == 1);
        }
    }
}
