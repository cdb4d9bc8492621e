// Stand-in for the OS power manager under the tray (powrprof's active scheme and the power-setting
// notifications of RegisterPowerSettingNotification). The active power scheme of this machine is kept in
// power.json beside the tray (SIM_POWER_JSON names another file), e.g.
//   {"activeScheme": "a1841308-3541-4fab-bc81-f71556f20b4a"}
// without the file the balanced scheme is active. Writing the file while the tray runs switches the
// scheme: each window registered for GUID_POWERSCHEME_PERSONALITY gets WM_POWERBROADCAST /
// PBT_POWERSETTINGCHANGE with the new scheme, as Windows sends it (Mono never raises
// SystemEvents.PowerModeChanged).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

namespace MIVOVEX.ML.BackgroundSysTray.Simulation
{
	public static class SimulatedPower
	{
		private const int WM_POWERBROADCAST = 0x218, PBT_POWERSETTINGCHANGE = 0x8013;
		private static readonly Guid Balanced = new Guid("381b4222-f694-41f0-9685-ff5bb260df2e");
		private static readonly Guid Personality = new Guid("245D8541-3943-4422-B025-13A784F679B7");
		private static readonly List<IntPtr> windows = new List<IntPtr>();
		private static readonly string path;
		private static FileSystemWatcher watcher;

		public static Guid ActiveScheme { get; private set; }

		static SimulatedPower()
		{
			path = Environment.GetEnvironmentVariable("SIM_POWER_JSON");
			if (String.IsNullOrEmpty(path))
				path = Path.Combine(Path.GetDirectoryName(typeof(SimulatedPower).Assembly.Location), "power.json");
			ActiveScheme = Read(Balanced);
			try
			{
				watcher = new FileSystemWatcher(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileName(path));
				watcher.Changed += (s, e) => SchemeFileChanged();
				watcher.Created += (s, e) => SchemeFileChanged();
				watcher.EnableRaisingEvents = true;
			}
			catch (Exception) { }
		}

		/// <summary>Only the power scheme personality is ever announced here.</summary>
		public static void Register(IntPtr window, Guid powerSetting)
		{
			lock (windows)
				if (powerSetting == Personality && !windows.Contains(window))
					windows.Add(window);
		}

		private static Guid Read(Guid current)
		{
			try
			{
				return File.Exists(path) ? Guid.Parse((string)JObject.Parse(File.ReadAllText(path))["activeScheme"]) : Balanced;
			}
			catch (Exception)
			{
				return current;
			}
		}

		private static void SchemeFileChanged()
		{
			System.Threading.Thread.Sleep(200);
			Guid scheme = Read(ActiveScheme);
			if (scheme == ActiveScheme)
				return;
			ActiveScheme = scheme;
			// POWERBROADCAST_SETTING: the setting GUID, the data length, then the data (the scheme GUID).
			IntPtr setting = Marshal.AllocHGlobal(36);
			try
			{
				Marshal.Copy(Personality.ToByteArray(), 0, setting, 16);
				Marshal.WriteInt32(setting, 16, 16);
				Marshal.Copy(scheme.ToByteArray(), 0, setting + 20, 16);
				IntPtr[] targets;
				lock (windows)
					targets = windows.ToArray();
				foreach (IntPtr window in targets)
					NativeMethods.SendMessage(window, WM_POWERBROADCAST, (IntPtr)PBT_POWERSETTINGCHANGE, setting);
			}
			finally
			{
				Marshal.FreeHGlobal(setting);
			}
		}
	}
}
