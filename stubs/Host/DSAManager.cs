// Stand-in for the driver support assistant (a separate host program the tray asks for driver
// updates through PellaRel.ZALSAREL.CoreLibrary.DSA.DSAManager). Its state comes from dsa.json beside
// this file (or the file SIM_DSA_JSON names): "installed": false answers the way the real client does
// when the assistant is absent (no endpoint listening); otherwise each device reports the newest
// update whose version is above its current driver version, or none.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PellaRel.ZALSAREL.CoreLibrary.DSA
{
	public class DSAManager
	{
		public Task<string> GetDriverUpdateDataAsync(string updateRequest)
		{
			string path = Environment.GetEnvironmentVariable("SIM_DSA_JSON");
			if (String.IsNullOrEmpty(path))
				path = Path.Combine(Path.GetDirectoryName(typeof(DSAManager).Assembly.Location), "stubs", "Host", "dsa.json");
			JObject state = JObject.Parse(File.ReadAllText(path));
			if (!(bool)state["installed"])
				throw new EndpointNotFoundException("There was no endpoint listening at net.pipe://localhost/DSAService that could accept the message.");

			var devices = new JArray();
			foreach (JObject device in state["devices"])
			{
				Version current = Version.Parse((string)device["CurrentDriverVersion"]);
				JToken update = device["updates"].Where(u => Version.Parse((string)u["Version"]) > current)
					.OrderByDescending(u => Version.Parse((string)u["Version"])).FirstOrDefault();
				if (update == null)
					continue;
				JObject found = (JObject)device.DeepClone();
				found.Remove("updates");
				found["AvailableUpdate"] = update.DeepClone();
				devices.Add(found);
			}
			var result = new JObject { ["Devices"] = devices, ["UpdateCount"] = devices.Count, ["NoDSA"] = false };
			return Task.FromResult(result.ToString(Formatting.None));
		}
	}
}
