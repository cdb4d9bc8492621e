// Stand-in for the Windows native layer under the tray's driver code: gdi32 D3DKMTEscape (handed to the
// simulated graphics driver, SimulatedDriver.cs), setupapi SetupDi* and advapi32 Reg* for the one display
// device of the simulated machine and its control-panel software component (a child device), whose
// driver keys ("...\Control\Class\{class}\0000") and hardware key live in Mono's registry (HKLM under
// MONO_REGISTRY_PATH; the installed driver's DriverStorePathForMDF is recorded on first open), and kernel32
// LoadLibrary/GetProcAddress/FreeLibrary over the native-module stand-in (NativeModules.cs).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using MIVOVEX.ML.BackgroundSysTray.Simulation;

namespace MIVOVEX.ML.BackgroundSysTray
{
	public static partial class NativeMethods
	{
		public enum NTStatus : uint
		{
			Success = 0x00000000,
			STATUS_SUCCESS = Success,
			Unsuccessful = 0xC0000001,
			NotImplemented = 0xC0000002,
			InvalidParameters = 0xC000000D,
			NotSupported = 0xC00000BB,
			CommandFailed = 0xC0000183,
			InvalidDisplayAdapter = 0xC01E0002,
		}

		public enum WinError
		{
			Success = 0,
			ERROR_SUCCESS = Success,
			FileNotFound = 2,
			InvalidHandle = 6,
			GenericFailure = 31,
			NotSupported = 50,
			InvalidParameter = 87,
			MoreData = 234,
		}

		public static Guid classGUIDDisplay = new Guid("4d36e968-e325-11ce-bfc1-08002be10318");
		public static Guid classGUIDSWC = new Guid("5c4c3332-344d-483c-8739-259e934c9cc8");
		public const uint DIGCF_PRESENT = 0x2;
		public const uint DICS_FLAG_GLOBAL = 0x1;
		public const uint DIREG_DEV = 0x1;
		public const uint DIREG_DRV = 0x2;
		public const long INVALID_HANDLE_VALUE = -1;
		public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));

		/// <summary>Driver key and hardware key of the simulated display device (HKLM paths).</summary>
		public const string DisplayDriverKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0000";
		private const string DisplayParentId = @"ACPI\PNP0A08\0";
		private const uint DisplayDevInst = 1;
		/// <summary>The display driver's software component; its driver key holds the control panel's Inst/Version/InstPath.</summary>
		public const string ComponentDriverKey = @"SYSTEM\CurrentControlSet\Control\Class\{5c4c3332-344d-483c-8739-259e934c9cc8}\0000";
		private const string ComponentInstanceId = @"SWD\DRIVERENUM\{A7B3C1D2-0000-4000-8000-000000000001}#CUI#0";
		private const uint ComponentDevInst = 2;
		private const string DriverStorePath = @"C:\Windows\System32\DriverStore\FileRepository\display.inf_amd64_sim";

		private static string DisplayInstanceId
		{
			get
			{
				GfxDeviceAdapter.AdapterDescription desc;
				return GfxDeviceAdapter.GetAdapterDescription(out desc) ? desc.InstanceId : null;
			}
		}

		private static readonly object handleSync = new object();
		private static readonly Dictionary<long, object> handles = new Dictionary<long, object>();
		private static long nextHandle = 0x1000;

		internal static IntPtr AddHandle(object item)
		{
			lock (handleSync)
			{
				handles[++nextHandle] = item;
				return new IntPtr(nextHandle);
			}
		}

		internal static T GetHandle<T>(IntPtr handle) where T : class
		{
			lock (handleSync)
			{
				object item;
				return handles.TryGetValue(handle.ToInt64(), out item) ? item as T : null;
			}
		}

		internal static object RemoveHandle(IntPtr handle)
		{
			lock (handleSync)
			{
				object item;
				if (handles.TryGetValue(handle.ToInt64(), out item))
					handles.Remove(handle.ToInt64());
				return item;
			}
		}

		/// <summary>Escape into the simulated driver: the buffer holds GFX_ESCAPE_HEADER and the payload.</summary>
		public static NTStatus D3DKMTEscape(ref D3DKMT_ESCAPE escape)
		{
			int headerSize = Marshal.SizeOf(typeof(GFX_ESCAPE_HEADER));
			if (!GfxDeviceAdapter.IsOpen(escape.hAdapter))
				return NTStatus.InvalidDisplayAdapter;
			if (escape.Type != D3DKMT_ESCAPETYPE.D3DKMT_ESCAPE_DRIVERPRIVATE || escape.pPrivateDriverData == IntPtr.Zero || escape.PrivateDriverDataSize < headerSize)
				return NTStatus.InvalidParameters;
			GFX_ESCAPE_HEADER header = (GFX_ESCAPE_HEADER)Marshal.PtrToStructure(escape.pPrivateDriverData, typeof(GFX_ESCAPE_HEADER));
			return SimulatedDriver.Escape(header, escape.pPrivateDriverData + headerSize, (int)escape.PrivateDriverDataSize - headerSize);
		}

		#region SetupDi: one present display-class device
		private class DeviceList
		{
			public readonly List<uint> Devices = new List<uint>();
		}

		/// <summary>
		/// Enumerator, window and flags are ignored: the list holds the one device of the class or
		/// none, and a handle always comes back, where Windows gives INVALID_HANDLE_VALUE on
		/// failure.
		/// </summary>
		public static IntPtr SetupDiGetClassDevs(ref Guid classGuid, uint enumerator, IntPtr hwndParent, uint flags)
		{
			DeviceList list = new DeviceList();
			if (classGuid == classGUIDDisplay && SimulatedMachine.AdapterName != null)
				list.Devices.Add(DisplayDevInst);
			else if (classGuid == classGUIDSWC && SimulatedMachine.AdapterName != null)
				list.Devices.Add(ComponentDevInst);
			return AddHandle(list);
		}

		public static IntPtr SetupDiCreateDeviceInfoList(Guid classGuid, IntPtr hwndParent)
		{
			return AddHandle(new DeviceList());
		}

		public static bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData)
		{
			DeviceList list = GetHandle<DeviceList>(deviceInfoSet);
			if (list == null || memberIndex >= list.Devices.Count)
				return false;
			deviceInfoData.DevInst = list.Devices[(int)memberIndex];
			deviceInfoData.ClassGuid = deviceInfoData.DevInst == ComponentDevInst ? classGUIDSWC : classGUIDDisplay;
			return true;
		}

		/// <summary>Opens the device by instance id into the list; the data record is passed by value, as declared.</summary>
		public static bool SetupDiOpenDeviceInfo(IntPtr deviceInfoSet, IntPtr deviceInstanceId, IntPtr hwndParent, uint openFlags, SP_DEVINFO_DATA deviceInfoData)
		{
			DeviceList list = GetHandle<DeviceList>(deviceInfoSet);
			string id = deviceInstanceId == IntPtr.Zero ? null : Marshal.PtrToStringUni(deviceInstanceId);
			bool component = String.Equals(id, ComponentInstanceId, StringComparison.OrdinalIgnoreCase);
			if (list == null || !(component || String.Equals(id, DisplayInstanceId, StringComparison.OrdinalIgnoreCase)) || SimulatedMachine.AdapterName == null)
				return false;
			list.Devices.Add(component ? ComponentDevInst : DisplayDevInst);
			return true;
		}

		/// <summary>
		/// The key is matched on its pid alone with the fmtid unread, and the type is reported as a
		/// string in every case; a false result leaves the last Win32 error unset, where Windows
		/// sets ERROR_NOT_FOUND or ERROR_INSUFFICIENT_BUFFER.
		/// </summary>
		public static bool SetupDiGetDevicePropertyW(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, ref DEVPROPKEY propertyKey, out uint propertyType,
			IntPtr propertyBuffer, uint propertyBufferSize, out uint requiredSize, uint flags)
		{
			const uint DEVPROP_TYPE_STRING = 0x12;
			propertyType = DEVPROP_TYPE_STRING;
			requiredSize = 0;
			string value = null;
			if (deviceInfoData.DevInst == DisplayDevInst && propertyKey.pid == 0x100)
				value = DisplayInstanceId;  // DEVPKEY_Device_InstanceId
			else if (deviceInfoData.DevInst == DisplayDevInst && propertyKey.pid == 8)
				value = DisplayParentId;    // DEVPKEY_Device_Parent
			else if (deviceInfoData.DevInst == ComponentDevInst)
				value = propertyKey.pid == 0x100 ? ComponentInstanceId : propertyKey.pid == 8 ? DisplayInstanceId : null;
			if (value == null)
				return false;
			byte[] bytes = Encoding.Unicode.GetBytes(value + "\0");
			requiredSize = (uint)bytes.Length;
			if (propertyBuffer == IntPtr.Zero || propertyBufferSize < bytes.Length)
				return false;
			Marshal.Copy(bytes, 0, propertyBuffer, bytes.Length);
			return true;
		}

		public static IntPtr SetupDiOpenDevRegKey(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, uint scope, uint hwProfile, uint keyType, uint samDesired)
		{
			DeviceList list = GetHandle<DeviceList>(deviceInfoSet);
			if (list == null || !list.Devices.Contains(deviceInfoData.DevInst))
				return new IntPtr(INVALID_HANDLE_VALUE);
			string path = keyType == DIREG_DRV ? (deviceInfoData.DevInst == ComponentDevInst ? ComponentDriverKey : DisplayDriverKey)
				: @"SYSTEM\CurrentControlSet\Enum\" + (deviceInfoData.DevInst == ComponentDevInst ? ComponentInstanceId : DisplayInstanceId) + @"\Device Parameters";
			try
			{
				// CreateSubKey makes the key when it is absent, whereas Windows'
				// SetupDiOpenDevRegKey fails on a missing key and leaves creating it to
				// SetupDiCreateDevRegKey; samDesired is not used here.
				RegistryKey key = Registry.LocalMachine.CreateSubKey(path);
				if (path == DisplayDriverKey && key.GetValue("DriverStorePathForMDF") == null)
					key.SetValue("DriverStorePathForMDF", DriverStorePath);
				return AddHandle(key);
			}
			catch (Exception)
			{
				return new IntPtr(INVALID_HANDLE_VALUE);
			}
		}

		public static bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet)
		{
			return RemoveHandle(deviceInfoSet) is DeviceList;
		}
		#endregion

		#region Reg*: keys of Mono's registry behind handles
		public static int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, uint samDesired, out IntPtr phkResult)
		{
			phkResult = IntPtr.Zero;
			// HKEY_LOCAL_MACHINE is the only predefined root known here; any other predefined key
			// gives InvalidHandle in this stub, unlike Windows, which opens it.
			RegistryKey root = hKey == HKEY_LOCAL_MACHINE ? Registry.LocalMachine : GetHandle<RegistryKey>(hKey);
			if (root == null)
				return (int)WinError.InvalidHandle;
			RegistryKey key = root.OpenSubKey(subKey ?? "", (samDesired & 0x6) != 0);  // KEY_SET_VALUE | KEY_CREATE_SUB_KEY
			if (key == null)
				return (int)WinError.FileNotFound;
			phkResult = AddHandle(key);
			return (int)WinError.Success;
		}

		public static int RegCloseKey(IntPtr hKey)
		{
			RegistryKey key = RemoveHandle(hKey) as RegistryKey;
			if (key == null)
				return (int)WinError.InvalidHandle;
			key.Close();
			return (int)WinError.Success;
		}

		/// <summary>Reads a value as the Win32 call does: its type, its bytes (strings as UTF-16 with the terminator) and its size;
		/// with a buffer (hasBuffer) too small for the bytes it answers MoreData.</summary>
		private static WinError QueryValue(IntPtr hKey, string valueName, ref int type, bool hasBuffer, ref int dataSize, out byte[] data)
		{
			data = null;
			RegistryKey key = GetHandle<RegistryKey>(hKey);
			if (key == null)
				return WinError.InvalidHandle;
			object value = key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
			if (value == null)
				return WinError.FileNotFound;
			RegistryValueKind kind = key.GetValueKind(valueName);
			type = (int)kind;
			if (value is int)
				data = BitConverter.GetBytes((int)value);
			else if (value is long)
				data = BitConverter.GetBytes((long)value);
			else if (value is byte[])
				data = (byte[])value;
			else if (value is string[])
				data = Encoding.Unicode.GetBytes(String.Join("\0", (string[])value) + "\0\0");
			else
				data = Encoding.Unicode.GetBytes(value + "\0");
			bool fits = data.Length <= dataSize;
			dataSize = data.Length;
			return hasBuffer && !fits ? WinError.MoreData : WinError.Success;
		}

		public static WinError RegQueryValueEx(IntPtr hKey, string valueName, int reserved, ref int type, StringBuilder data, ref int dataSize)
		{
			byte[] bytes;
			// For a StringBuilder buffer dataSize counts bytes, as with the wide Win32 entry point.
			WinError result = QueryValue(hKey, valueName, ref type, data != null, ref dataSize, out bytes);
			if (result == WinError.Success && data != null)
			{
				data.Length = 0;
				data.Append(Encoding.Unicode.GetString(bytes).TrimEnd('\0'));
			}
			return result;
		}

		public static WinError RegQueryValueEx(IntPtr hKey, string valueName, int reserved, ref int type, IntPtr data, ref int dataSize)
		{
			byte[] bytes;
			WinError result = QueryValue(hKey, valueName, ref type, data != IntPtr.Zero, ref dataSize, out bytes);
			if (result == WinError.Success && data != IntPtr.Zero)
				Marshal.Copy(bytes, 0, data, bytes.Length);
			return result;
		}
		#endregion
	}
}

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
	/// <summary>Native entry points of the core library; modules are the stand-ins of NativeModules.cs.</summary>
	public static partial class NativeMethods
	{
		public enum NTStatus : uint
		{
			Success = 0x00000000,
			Unsuccessful = 0xC0000001,
			InvalidParameters = 0xC000000D,
			NotSupported = 0xC00000BB,
		}

		public static IntPtr LoadLibrary(string fileName)
		{
			return MIVOVEX.ML.BackgroundSysTray.Simulation.NativeModules.Load(fileName);
		}

		public static IntPtr GetProcAddress(IntPtr module, string procName)
		{
			return MIVOVEX.ML.BackgroundSysTray.Simulation.NativeModules.GetExport(module, procName);
		}

		public static bool FreeLibrary(IntPtr module)
		{
			return MIVOVEX.ML.BackgroundSysTray.Simulation.NativeModules.Free(module);
		}

		// The driver's output-format interface of later generations, answered by the simulated driver.
		public static NTStatus GetOverrideOutputFormat(uint displayUID, ref PellaRel.ZALSAREL.CoreLibrary.Display.Model.OverrideOutputFormatPayload payload)
			=> MIVOVEX.ML.BackgroundSysTray.Simulation.SimulatedDriver.GetOverrideOutputFormat(displayUID, ref payload);

		public static NTStatus SetOverrideOutputFormat(uint displayUID, PellaRel.ZALSAREL.CoreLibrary.Display.Model.OverrideOutputFormatPayload payload)
			=> MIVOVEX.ML.BackgroundSysTray.Simulation.SimulatedDriver.SetOverrideOutputFormat(displayUID, payload);
	}
}
