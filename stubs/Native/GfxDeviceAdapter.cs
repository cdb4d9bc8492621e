// Stand-in for opening the graphics adapter (D3DKMTOpenAdapterFromLuid / D3DKMTCloseAdapter) and for the
// adapter's identity: the one adapter of the simulated machine (SimulatedMachine, machine.json). A handle
// of 0 means no adapter could be opened.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MIVOVEX.ML.BackgroundSysTray.Simulation;

namespace MIVOVEX.ML.BackgroundSysTray
{
	public static class GfxDeviceAdapter
	{
		public struct AdapterDescription
		{
			public LUID AdapterID;
			public string Name, DevicePath, InstanceId, VendorID, DeviceID, RevisionID;
		}

		private static readonly HashSet<uint> openHandles = new HashSet<uint>();
		private static uint nextHandle = 0x40000000;

		public static uint OpenAdapter()
		{
			lock (openHandles)
			{
				if (SimulatedMachine.AdapterName == null)
					return 0;
				openHandles.Add(++nextHandle);
				return nextHandle;
			}
		}

		public static void CloseAdapter(uint handle)
		{
			lock (openHandles)
				openHandles.Remove(handle);
		}

		public static bool IsOpen(uint handle)
		{
			lock (openHandles)
				return openHandles.Contains(handle);
		}

		/// <summary>Identity of the adapter, read from its PnP device path.</summary>
		public static bool GetAdapterDescription(out AdapterDescription desc)
		{
			desc = new AdapterDescription();
			string path = SimulatedMachine.AdapterDevicePath;
			if (SimulatedMachine.AdapterName == null || path == null)
				return false;
			Match ids = Regex.Match(path, @"VEN_([0-9A-Fa-f]{4})&DEV_([0-9A-Fa-f]{4}).*?&REV_([0-9A-Fa-f]{2})");
			string[] parts = path.TrimStart('\\', '?').Split('#');
			desc.AdapterID = new LUID { LowPart = SimulatedMachine.AdapterLuidLow, HighPart = (uint)SimulatedMachine.AdapterLuidHigh };
			desc.Name = SimulatedMachine.AdapterName;
			desc.DevicePath = path;
			desc.InstanceId = parts.Length >= 3 ? parts[0] + "\\" + parts[1] + "\\" + parts[2] : path;
			desc.VendorID = ids.Groups[1].Value;
			desc.DeviceID = ids.Groups[2].Value;
			desc.RevisionID = ids.Groups[3].Value;
			return true;
		}
	}
}
