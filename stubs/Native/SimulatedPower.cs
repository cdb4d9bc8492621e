// Stand-in for the OS power manager under the tray (powrprof's active scheme, the power-setting
// notifications of RegisterPowerSettingNotification and the power mode events). The power state of this
// machine is kept in power.json beside the tray (SIM_POWER_JSON names another file), e.g.
//   {"activeScheme": "a1841308-3541-4fab-bc81-f71556f20b4a", "powerSource": "DC", "suspended": false}
// without the file or a field: the balanced scheme, "AC", not suspended. Writing the file while the tray
// runs (in place or by replacing it) changes the state as Windows announces it: a new scheme goes to each
// window registered for GUID_POWERSCHEME_PERSONALITY as WM_POWERBROADCAST / PBT_POWERSETTINGCHANGE; a new
// power source raises the power mode event StatusChange, "suspended": true Suspend and false again Resume.
// Mono's SystemEvents drops PowerModeChanged handlers (its add accessor is empty), so the handler the tray
// subscribes there, PowerManager.SystemPowerChangeEvent, is called, as SimulatedMachine calls the display change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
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
		private static readonly object sync = new object();
		private static FileSystemWatcher watcher;
		private static string powerSource = "AC";
		private static bool suspended;

		public static Guid ActiveScheme { get; private set; }

		static SimulatedPower()
		{
			path = Environment.GetEnvironmentVariable("SIM_POWER_JSON");
			if (String.IsNullOrEmpty(path))
				path = Path.Combine(Path.GetDirectoryName(typeof(SimulatedPower).Assembly.Location), "power.json");
			ActiveScheme = Balanced;
			Read(false);
			try
			{
				watcher = new FileSystemWatcher(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileName(path));
				watcher.Changed += (s, e) => FileChanged();
				watcher.Created += (s, e) => FileChanged();
				watcher.Renamed += (s, e) => FileChanged();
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

		public static void Unregister(IntPtr window)
		{
			lock (windows)
				windows.Remove(window);
		}

		private static void FileChanged()
		{
			System.Threading.Thread.Sleep(200);
			Read(true);
		}

		/// <summary>Takes the state of the file (a file being written is read at its next event); announces
		/// each change when told to. Locked: the watcher raises Created and Changed of one write at once.</summary>
		private static void Read(bool announce)
		{
			lock (sync)
			{
				Guid scheme;
				string source;
				bool suspend;
				try
				{
					JObject root = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
					scheme = root["activeScheme"] != null ? Guid.Parse((string)root["activeScheme"]) : Balanced;
					source = (string)root["powerSource"] ?? "AC";
					suspend = (bool?)root["suspended"] ?? false;
				}
				catch (Exception)
				{
					return;
				}
				if (announce && source != powerSource)
					PowerManager.SystemPowerChangeEvent(null, new PowerModeChangedEventArgs(PowerModes.StatusChange));
				if (announce && suspend != suspended)
					PowerManager.SystemPowerChangeEvent(null, new PowerModeChangedEventArgs(suspend ? PowerModes.Suspend : PowerModes.Resume));
				powerSource = source;
				suspended = suspend;
				if (scheme == ActiveScheme)
					return;
				ActiveScheme = scheme;
				if (announce)
					SendScheme(scheme);
			}
		}

		private static void SendScheme(Guid scheme)
		{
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
