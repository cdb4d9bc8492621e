// Stand-in for what the OS reports about the graphics stack (WMI Win32_VideoController, DirectX,
// OpenGL, OpenCL, Vulkan), queried by the tray's system information through
// PellaRel.ZALSAREL.CoreLibrary.SystemInformation. The values come from the "system" section of
// system.json beside this file (or the file SIM_SYSTEM_JSON names); an absent value reads as an
// empty string.
using System;
using System.IO;
using MIVOVEX.ML.BackgroundSysTray;
using Newtonsoft.Json.Linq;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    internal static class SystemVersions
    {
        /// <summary>system.json beside this file, or the file SIM_SYSTEM_JSON names; null when there is none.</summary>
        public static JObject Load()
        {
            string path = Environment.GetEnvironmentVariable("SIM_SYSTEM_JSON");
            if (String.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(SystemVersions).Assembly.Location), "stubs", "Host", "system.json");
            }
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
        }

        public static string Get(string name)
        {
            return (string)Load()?["system"]?[name] ?? string.Empty;
        }
    }

    public class WindowsManagementObject
    {
        public WindowsManagementObject(string deviceId)
        {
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
}
