// Stand-in for the display hardware and the OS display configuration under the tray: one graphics
// adapter with the monitors described in machine.json (an internal eDP panel and an HDMI monitor,
// their EDID bytes and mode lists). The display entry points of NativeMethods (NativeMethods.Display.cs)
// and the simulated driver's escapes read and change this state. A change raises the display-change
// event the OS would (Mono never raises SystemEvents.DisplaySettingsChanged). Editing machine.json while
// the tray runs (in place or by replacing it) reloads it and raises the change too (a hot-plug).
// SIM_MACHINE_JSON names another file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MIVOVEX.ML.BackgroundSysTray.Simulation
{
	public class SimMode
	{
		public int Width, Height, RefreshRate;
		public bool Interlaced;

		public static SimMode Parse(string text)
		{
			string[] parts = text.TrimEnd('i').Split('x', '@');
			return new SimMode { Width = int.Parse(parts[0]), Height = int.Parse(parts[1]), RefreshRate = int.Parse(parts[2]), Interlaced = text.EndsWith("i") };
		}

		public SimMode Copy() { return (SimMode)MemberwiseClone(); }

		public bool Same(SimMode other)
		{
			return other != null && Width == other.Width && Height == other.Height && RefreshRate == other.RefreshRate && Interlaced == other.Interlaced;
		}
	}

	public class SimMonitor
	{
		/// <summary>Display UID; also the CCD target id.</summary>
		public int Uid;
		/// <summary>DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY value (11 embedded DisplayPort, 5 HDMI).</summary>
		public uint Connector;
		public string PnpId, FriendlyName;
		public byte[] Edid;
		public List<SimMode> Modes = new List<SimMode>();
		public SimMode Current;
		public bool Connected, Active, Primary;
		/// <summary>Source (view) index; monitors sharing a source are clones.</summary>
		public int Source;
		public int X, Y;
		/// <summary>DISPLAYCONFIG_ROTATION (1 identity, 2 90, 3 180, 4 270).</summary>
		public int Rotation = 1;
		/// <summary>DISPLAYCONFIG_SCALING (1 identity, 2 centered, 3 stretched, 4 aspect ratio).</summary>
		public int Scaling = 1;
		/// <summary>Driver custom scaling (percent), kept for the escapes.</summary>
		public bool CustomScalingEnabled;
		public int CustomScalingX = 100, CustomScalingY = 100;

		public uint TargetId { get { return (uint)Uid; } }
		public bool Internal { get { return Connector == 11 || Connector == 13 || Connector == 0x80000000; } }
		public string DeviceName { get { return @"\\.\DISPLAY" + (Source + 1); } }
		public string DevicePath { get { return @"\\?\DISPLAY#" + PnpId + "#4&2b4e8c8f&0&UID" + Uid + "#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}"; } }
		public SimMonitor Copy()
		{
			var copy = (SimMonitor)MemberwiseClone();
			copy.Current = Current.Copy();
			return copy;
		}

		/// <summary>Desktop size of the current mode after rotation.</summary>
		public int DesktopWidth { get { return Rotation == 2 || Rotation == 4 ? Current.Height : Current.Width; } }
		public int DesktopHeight { get { return Rotation == 2 || Rotation == 4 ? Current.Width : Current.Height; } }
	}

	public static class SimulatedMachine
	{
		public static readonly object Sync = new object();
		public static uint AdapterLuidLow;
		public static uint AdapterLuidHigh;
		public static string AdapterName, AdapterDevicePath, AdapterProductFamily;
		public static List<SimMonitor> Monitors = new List<SimMonitor>();

		private static FileSystemWatcher watcher;
		private static string loadedPath;

		static SimulatedMachine()
		{
			string path = Environment.GetEnvironmentVariable("SIM_MACHINE_JSON");
			if (String.IsNullOrEmpty(path))
			{
				string dir = Path.GetDirectoryName(typeof(SimulatedMachine).Assembly.Location);
				path = Path.Combine(dir, "stubs", "Native", "machine.json");
				if (!File.Exists(path))
					path = Path.Combine(dir, "machine.json");
			}
			Load(path);
			try
			{
				watcher = new FileSystemWatcher(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileName(path));
				FileSystemEventHandler changed = (s, e) => { System.Threading.Thread.Sleep(200); Load(loadedPath); RaiseDisplayChanged(); };
				watcher.Changed += changed;
				// An editor that replaces the file (sed -i) renames a new file onto it.
				watcher.Renamed += (s, e) => changed(s, e);
				watcher.EnableRaisingEvents = true;
			}
			catch (Exception) { }
		}

		/// <summary>Loads (or reloads) the machine description.</summary>
		public static void Load(string path)
		{
			lock (Sync)
			{
				loadedPath = path;
				JObject root = JObject.Parse(File.ReadAllText(path));
				JToken adapter = root["adapter"];
				AdapterLuidLow = (uint)adapter["luidLow"];
				AdapterLuidHigh = (uint)adapter["luidHigh"];
				AdapterName = (string)adapter["name"];
				AdapterDevicePath = (string)adapter["devicePath"];
				// A GFX_PRODUCT_FAMILY name. By default JSL/EHL (0x1F): the tray names DEV_9A49, one of its TGL device ids, from sysman data for that family.
				AdapterProductFamily = (string)adapter["productFamily"] ?? "IGFX_JASPERLAKE";
				var monitors = new List<SimMonitor>();
				foreach (JToken m in root["monitors"])
				{
					string hex = (string)m["edid"];
					var monitor = new SimMonitor
					{
						Uid = (int)m["uid"], Connector = (uint)m["connector"], PnpId = (string)m["pnpId"], FriendlyName = (string)m["friendlyName"],
						Edid = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray(),
						Modes = m["modes"].Select(x => SimMode.Parse((string)x)).ToList(), Current = SimMode.Parse((string)m["current"]),
						Connected = (bool?)m["connected"] ?? true, Active = (bool)m["active"], Primary = (bool)m["primary"], Source = (int)m["source"],
						X = (int)m["x"], Y = (int)m["y"], Rotation = (int)m["rotation"], Scaling = (int)m["scaling"]
					};
					monitor.Active &= monitor.Connected;
					monitors.Add(monitor);
				}
				Monitors = monitors;
			}
		}

		public static IEnumerable<SimMonitor> Connected { get { return Monitors.Where(m => m.Connected); } }

		public static SimMonitor ByUid(long uid)
		{
			return Connected.FirstOrDefault(m => m.Uid == (uid & 0xFFFFFF));
		}

		/// <summary>First active monitor on the GDI source "\\.\DISPLAYn".</summary>
		public static SimMonitor ByDeviceName(string deviceName)
		{
			return Connected.FirstOrDefault(m => m.Active && String.Equals(m.DeviceName, deviceName, StringComparison.OrdinalIgnoreCase));
		}

		public static bool IsAdapter(uint luidLow, uint luidHigh)
		{
			return luidLow == AdapterLuidLow && luidHigh == AdapterLuidHigh;
		}

		/// <summary>Tells the program that the display configuration changed, as the OS does with
		/// WM_DISPLAYCHANGE / SystemEvents.DisplaySettingsChanged.</summary>
		public static void RaiseDisplayChanged()
		{
			Display.DisplayHotplug.DisplaySettingsChangeEvent(null, EventArgs.Empty);
		}
	}
}
