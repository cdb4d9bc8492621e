using System;
using System.IO;
using IXROREL.CommonLibrary.Model.Bridge;
using MIVOVEX.ML.BackgroundSysTray;
using MIVOVEX.ML.BackgroundSysTray.SystemInformationHandler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
            return JsonConvert.SerializeObject(new CoreFamilyInfo { CoreFamily = PlatformCapability.GetCoreFamily(), ProductFamily = (int)info.MivovexPlatformInfo.ProductFamily });
        }
    }

    /// <summary>
    /// Versions the OS reports for the graphics stack (WMI, DirectX, OpenGL, OpenCL, Vulkan). On
    /// this machine they come from the "system" section of stubs/Host/system.json (or the file
    /// SIM_SYSTEM_JSON names); an absent value reads as an empty string.
    /// </summary>
    internal static class SystemVersions
    {
        public static string Get(string name)
        {
            string path = Environment.GetEnvironmentVariable("SIM_SYSTEM_JSON");
            if (String.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(SystemVersions).Assembly.Location), "stubs", "Host", "system.json");
            }
            return File.Exists(path) ? (string)JObject.Parse(File.ReadAllText(path))["system"]?[name] ?? string.Empty : string.Empty;
        }
    }

    public class WindowsManagementObject
    {
        private readonly string _deviceId;

        public WindowsManagementObject(string deviceId)
        {
            _deviceId = deviceId;
        }

        public string GetManagementObjectString(string objClass, string propName)
        {
            return SystemVersions.Get(objClass + "." + propName);
        }
    }

    public static class DirectX
    {
        public static string GetVersion(string appFolder) { return SystemVersions.Get("DirectX"); }

        public static string GetShaderVersion(LUID adapterId) { return SystemVersions.Get("ShaderModel"); }
    }

    public static class OpenGL
    {
        public static string GetVersion() { return SystemVersions.Get("OpenGL"); }
    }

    public static class OpenCL
    {
        public static string GetVersion(bool full) { return SystemVersions.Get("OpenCL"); }
    }

    public static class Vulkan
    {
        public static string GetVersion() { return SystemVersions.Get("Vulkan"); }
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
