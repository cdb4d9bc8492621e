// Stand-in for the operations of the Windows service "IGCCService" (contract IIGCC of
// PellaRel.ZALSAREL.Proxies). The pings echo. Each Set*Settings keeps what it receives under its
// area and GUID and answers {"Status":true}; Get*Settings returns what is kept for the GUID, or
// {"Status":false} when nothing is. What the service knows at start (e.g. the sysman data read by
// GetPowerSettings) comes from settings.json beside this file (or the file IGCC_SERVICE_SETTINGS
// names). DeleteD3DDriverProfile removes the kept D3D profiles of that name ("foo.exe" or
// "Foo.demo", as the tray names them). GetDriverUpdateData hands on to the driver support
// assistant stand-in (stubs/Host/DSAManager.cs and its dsa.json). Every call is printed.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PellaRel.ZALSAREL.CoreLibrary.DSA;
using PellaRel.ZALSAREL.Proxies;

namespace IGCCService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class IGCCService : IIGCC
    {
        private readonly ConcurrentDictionary<string, string> kept = new ConcurrentDictionary<string, string>();

        public IGCCService()
        {
            string path = Environment.GetEnvironmentVariable("IGCC_SERVICE_SETTINGS");
            if (String.IsNullOrEmpty(path))
                path = Path.Combine(Path.GetDirectoryName(typeof(IGCCService).Assembly.Location), "settings.json");
            foreach (var setting in ((JObject)JObject.Parse(File.ReadAllText(path))["settings"]).Properties())
                kept[setting.Name] = setting.Value.Type == JTokenType.String ? (string)setting.Value : setting.Value.ToString(Formatting.None);
        }

        private static T Served<T>(string call, T result)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {call} -> {result}");
            return result;
        }

        private string Set(string area, string strGUID, string inputData)
        {
            kept[area + "/" + strGUID] = inputData;
            return Served($"Set{area}Settings({strGUID}, {inputData})", "{\"Status\":true}");
        }

        private string Get(string area, string strGUID, string inputData)
        {
            string value;
            // The display colour records read back (GET_DISPLAY_COLOR) are those SET_DISPLAY_COLOR stored.
            if (area == "Display" && strGUID == "c4e8522f-7aa0-4245-94af-79ed3bc90074")
                strGUID = "02cb9096-f833-46ff-94a8-f7554b009bc2";
            if (!kept.TryGetValue(area + "/" + strGUID, out value))
                value = "{\"Status\":false}";
            return Served($"Get{area}Settings({strGUID}, {inputData})", value);
        }

        private static string ProfileName(string profile)
        {
            var table = JObject.Parse(profile);
            string exe = (string)table["ExecutableLocation"], game = (string)table["GameName"];
            return !String.IsNullOrEmpty(exe) ? Path.GetFileName(exe.Replace('\\', '/')) : game + ".demo";
        }

        public int PingInt(int n1) => Served($"PingInt({n1})", n1);
        public double PingDouble(double n1) => Served($"PingDouble({n1})", n1);
        public string PingStr(string str) => Served($"PingStr({str})", str);

        public string DeleteD3DDriverProfile(string strProfileName)
        {
            string name = JsonConvert.DeserializeObject<string>(strProfileName), removed;
            var found = kept.Where(p => p.Key.StartsWith("D3D/") && ProfileName(p.Value) == name).Select(p => p.Key).ToList();
            found.ForEach(key => kept.TryRemove(key, out removed));
            return Served($"DeleteD3DDriverProfile({strProfileName})", JsonConvert.SerializeObject(new { Status = found.Count > 0 }));
        }

        public string GetD3DSettings(string strGUID, string inputData) => Get("D3D", strGUID, inputData);
        public string SetD3DSettings(string strGUID, string inputData) => Set("D3D", strGUID, inputData);

        public string GetDriverUpdateData(string inputPayload)
        {
            string result;
            try
            {
                result = new DSAManager().GetDriverUpdateDataAsync(inputPayload).Result;
            }
            catch (Exception ex)
            {
                // The tray discards a reply carrying an error and asks its own library next.
                result = JsonConvert.SerializeObject(new { ErrorMsg = ex.GetBaseException().Message });
            }
            return Served($"GetDriverUpdateData({inputPayload})", result);
        }

        public int GetRegDriverInfo(string strKeyValue, RegistryValueKind valueKind)
        {
            Served($"GetRegDriverInfo({strKeyValue}, {valueKind})", "not served by this stand-in");
            throw new FaultException("GetRegDriverInfo is not served by this stand-in.");
        }

        public string GetDisplaySettings(string strGUID, string inputData) => Get("Display", strGUID, inputData);
        public string SetDisplaySettings(string strGUID, string inputData) => Set("Display", strGUID, inputData);
        public string GetSystemSettings(string strGUID, string inputData) => Get("System", strGUID, inputData);
        public string SetSystemSettings(string strGUID, string inputData) => Set("System", strGUID, inputData);
        public string GetPowerSettings(string strGUID, string inputData) => Get("Power", strGUID, inputData);
        public string SetPowerSettings(string strGUID, string inputData) => Set("Power", strGUID, inputData);
        public string GetVideoSettings(string strGUID, string inputData) => Get("Video", strGUID, inputData);
        public string SetVideoSettings(string strGUID, string inputData) => Set("Video", strGUID, inputData);

        // The Task forms share the Actions of the operations above, which serve every request.
        public Task<int> PingIntAsync(int n1) => Task.FromResult(PingInt(n1));
        public Task<double> PingDoubleAsync(double n1) => Task.FromResult(PingDouble(n1));
        public Task<string> PingStrAsync(string str) => Task.FromResult(PingStr(str));
        public Task<string> DeleteD3DDriverProfileAsync(string strProfileName) => Task.FromResult(DeleteD3DDriverProfile(strProfileName));
        public Task<string> GetD3DSettingsAsync(string strGUID, string inputData) => Task.FromResult(GetD3DSettings(strGUID, inputData));
        public Task<string> SetD3DSettingsAsync(string strGUID, string inputData) => Task.FromResult(SetD3DSettings(strGUID, inputData));
        public Task<string> GetDriverUpdateDataAsync(string inputPayload) => Task.FromResult(GetDriverUpdateData(inputPayload));
        public Task<int> GetRegDriverInfoAsync(string strKeyValue, RegistryValueKind valueKind) => Task.FromResult(GetRegDriverInfo(strKeyValue, valueKind));
        public Task<string> GetDisplaySettingsAsync(string strGUID, string inputData) => Task.FromResult(GetDisplaySettings(strGUID, inputData));
        public Task<string> SetDisplaySettingsAsync(string strGUID, string inputData) => Task.FromResult(SetDisplaySettings(strGUID, inputData));
        public Task<string> GetSystemSettingsAsync(string strGUID, string inputData) => Task.FromResult(GetSystemSettings(strGUID, inputData));
        public Task<string> SetSystemSettingsAsync(string strGUID, string inputData) => Task.FromResult(SetSystemSettings(strGUID, inputData));
        public Task<string> GetPowerSettingsAsync(string strGUID, string inputData) => Task.FromResult(GetPowerSettings(strGUID, inputData));
        public Task<string> SetPowerSettingsAsync(string strGUID, string inputData) => Task.FromResult(SetPowerSettings(strGUID, inputData));
        public Task<string> GetVideoSettingsAsync(string strGUID, string inputData) => Task.FromResult(GetVideoSettings(strGUID, inputData));
        public Task<string> SetVideoSettingsAsync(string strGUID, string inputData) => Task.FromResult(SetVideoSettings(strGUID, inputData));
    }
}
