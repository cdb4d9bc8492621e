// Stand-in for the graphics driver's escape handler (the kernel-mode side of D3DKMTEscape). It answers the
// Gen9 escape functions by function code from the simulated machine (SimulatedMachine: monitors, EDID,
// modes) and from its own state (gamma, colour matrices, colour space, AVI infoframe, custom scaling,
// custom modes, collage, power conservation per power source and plan, output format). Set escapes change that state and
// later gets show it. Registry escapes read and write Mono's registry. The payload follows the 16-byte
// header in the caller's buffer; the reply is written back in place.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using G9 = MIVOVEX.ML.BackgroundSysTray.EscapeCallGen9;
using Status = MIVOVEX.ML.BackgroundSysTray.NativeMethods.NTStatus;
using PZCStatus = PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods.NTStatus;
using PZC = PellaRel.ZALSAREL.CoreLibrary;
using IXROREL.CommonLibrary.Constants;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using IXROREL.CommonLibrary.Model.Power;

namespace MIVOVEX.ML.BackgroundSysTray.Simulation
{
	public static class SimulatedDriver
	{
		private const int GammaEntries = 256;
		private const uint SET_REG_VALUE = 0x10;   // registry escape action (any other reads)
		private const uint CustomScalingMin = 50, CustomScalingMax = 100;
		// Power feature bits as the driver reports them, taken from the tray's own table (EscapeCallGen9.SetBitPowerFeatures).
		private static readonly uint PwrDPST = PowerBit(PowerFeatureTypes.DPST), PwrFBC = PowerBit(PowerFeatureTypes.FBC),
			PwrDPS = PowerBit(PowerFeatureTypes.DPS), PwrPSR = PowerBit(PowerFeatureTypes.PSR), PwrADT = PowerBit(PowerFeatureTypes.ADT);
		private const uint DpstLevels = 6;

		private class DisplayState
		{
			public ushort[] Red, Green, Blue;
			public ushort ValidEntries;
			public float[] HueSatCoefficients = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
			public G9.CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN CscMode = G9.CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Rgb;
			public G9.CUI_ESC_CSC_CUSTOM_WG_PARAMS WideGamut;
			public bool NarrowGamutEnabled;
			public byte YCbCrPreference;
			public byte ITContentEnabled;
			public G9.CUI_ESC_AVI_IT_CONTENT ITContentType = G9.CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_NODATA;
			public G9.CUI_ESC_INFOFRAME_QRANGE QuantRange = G9.CUI_ESC_INFOFRAME_QRANGE.CUI_ESC_QRANGE_DEFAULT;
			public uint AspectRatio = 2;    // AspectRatioFlags: 1 = 4:3, 2 = 16:9
			public List<G9.CUI_ESC_CUSTOM_MODE> CustomModes = new List<G9.CUI_ESC_CUSTOM_MODE>();
		}

		private class PowerState
		{
			public uint Enabled, DpstLevel = 3, EpsmEnabled, BaseLowRefreshRate;
		}

		private static readonly Dictionary<int, DisplayState> displays = new Dictionary<int, DisplayState>();
		private static readonly Dictionary<Tuple<G9.PWR_SRC_FLAG, G9.PWRCONS_USER_POWER_PLAN>, PowerState> power = new Dictionary<Tuple<G9.PWR_SRC_FLAG, G9.PWRCONS_USER_POWER_PLAN>, PowerState>();
		private static bool collage;

		public static Status Escape(GFX_ESCAPE_HEADER header, IntPtr data, int size)
		{
			if (header.ulMajorEscapeCode != 1 || header.usEscapeVersion != 2)
				return Status.InvalidParameters;
			lock (SimulatedMachine.Sync)
			{
				switch ((G9.CUI_COM_FUNCTIONS)header.uiMinorEscapeCode)
				{
					case G9.CUI_COM_FUNCTIONS.COM_ESC_GET_VERSION:
						return Reply(data, size, new CUI_ESC_GET_VERSION_ARGS { EscapeVersion = 2, FileVersion = 1 });
					case G9.CUI_COM_FUNCTIONS.COM_ESC_GET_SYSTEM_INFO: return SystemInfo(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_DETECT_DEVICE: return DetectDevice(data, size);
					case G9.CUI_COM_FUNCTIONS.SB_ESC_QUERY_DISPLAY_DETAILS: return DisplayDetails(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_GET_EDID: return Edid(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_QUERY_CURRENT_CONFIG:
						return Reply(data, size, new G9.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS { stTopology = CurrentTopology() });
					case G9.CUI_COM_FUNCTIONS.COM_ESC_QUERY_COMPENSATION_IN_TOPOLOGY: return Compensation(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_QUERY_MODE_TABLE: return ModeTable(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_CONVERT_RR_RATIONAL: return RefreshRateRational(data, size);
					case G9.CUI_COM_FUNCTIONS.SB_ESC_SET_CUSTOM_SCALING: return CustomScaling(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_SET_GAMMA:
					case G9.CUI_COM_FUNCTIONS.COM_ESC_GET_LAST_APPLIED_GAMMA:
					case G9.CUI_COM_FUNCTIONS.COM_ESC_GET_DEFAULT_GAMMA:
						return Gamma((G9.CUI_COM_FUNCTIONS)header.uiMinorEscapeCode, data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS: return Csc(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_GET_SET_COLORSPACE: return ColorSpace(data, size);
					case G9.CUI_COM_FUNCTIONS.SB_ESC_GET_SET_DISPLAY_PARAM: return DisplayParam(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_DWORD: return RegistryDword(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_CUI_REGISTRY_BINARY: return RegistryBinary(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_POWER_CONSERVATION: return PowerConservation(data, size);
					case G9.CUI_COM_FUNCTIONS.COM_ESC_ENABLE_DISABLE_COLLAGE: return Collage(data, size);
					case G9.CUI_COM_FUNCTIONS.SB_ESC_ADD_CUSTOM_MODE: return AddCustomMode(data, size);
					case G9.CUI_COM_FUNCTIONS.SB_ESC_GET_CUSTOM_MODES: return GetCustomModes(data, size);
					case G9.CUI_COM_FUNCTIONS.SB_ESC_REMOVE_CUSTOM_MODE: return RemoveCustomModes(data, size);
					case G9.CUI_COM_FUNCTIONS.SB_ESC_GET_SET_LOCK_DISPLAY_CONFIG: return LockDisplay(data, size);
					default:
						return Status.NotSupported;
				}
			}
		}

		#region Buffer helpers
		private static bool Read<T>(IntPtr data, int size, out T value) where T : struct
		{
			value = default(T);
			if (size < Marshal.SizeOf(typeof(T)))
				return false;
			value = (T)Marshal.PtrToStructure(data, typeof(T));
			return true;
		}

		private static Status Reply<T>(IntPtr data, int size, T value) where T : struct
		{
			if (size < Marshal.SizeOf(typeof(T)))
				return Status.InvalidParameters;
			Marshal.StructureToPtr(value, data, false);
			return Status.Success;
		}

		private static DisplayState State(int uid)
		{
			DisplayState state;
			if (!displays.TryGetValue(uid, out state))
				displays[uid] = state = new DisplayState();
			return state;
		}
		#endregion

		#region System, detection, display details, EDID
		private static Status SystemInfo(IntPtr data, int size)
		{
			// The GOP build string, video memory sizes, SKU media features, WDDM version and CPU
			// type set below are constants here, the same on every run, whereas the driver reports
			// those of the installed hardware and firmware.
			byte[] gop = new byte[32];
			Encoding.ASCII.GetBytes("1055").CopyTo(gop, 0);
			var args = new G9.CUI_ESC_GET_SYSTEM_INFO_ARGS();
			// Video memory sizes in bytes, as the tray reads them (PlatformCapability.GetGfxMaxMemorySize).
			args.dvmtMemSize = new G9.CUI_ESC_DVMT_MEM_SIZE { ulMinVidMemSize = 128u << 20, ulMaxVidMemSize = 2048u << 20, ulInUseVidMemSize = 512u << 20, ulSystemMemTotal = 16384 };
			args.ulskuFeatureList = (uint)(MEDIA_FEATURE_SUPPORTED.VIDEO_CVT | MEDIA_FEATURE_SUPPORTED.VIDEO_FMD | MEDIA_FEATURE_SUPPORTED.VIDEO_NOISE
				| MEDIA_FEATURE_SUPPORTED.VIDEO_PROCAMP | MEDIA_FEATURE_SUPPORTED.VIDEO_SHARPNESS | MEDIA_FEATURE_SUPPORTED.VIDEO_TCC
				| MEDIA_FEATURE_SUPPORTED.VIDEO_STE | MEDIA_FEATURE_SUPPORTED.VIDEO_ACE | MEDIA_FEATURE_SUPPORTED.VIDEO_IS);
			args.stOSInfo = new G9.CUI_ESC_OS_INFO { ulWDDMVer = 0x2600, bVMSSupport = 0 };
			args.stBiosGopInfo = new G9.CUI_ESC_BIOS_GOP_INFO { versionType = G9.BIOS_GOP_INFO_VERSION_TYPES.BIOS_GOP_INFO_VERSION_TYPE_VBT, ucBuildNum = gop };
			args.stChipSetInfo = new G9.CUI_ESC_CHIPSET_INFO
			{
				// The adapter's product family from machine.json, numbered as the tray's GFX_PRODUCT_FAMILY.
				eChipsetFamily = (G9.CUI_ESC_PRODUCT_FAMILY)(uint)(GFX_PRODUCT_FAMILY)Enum.Parse(typeof(GFX_PRODUCT_FAMILY), SimulatedMachine.AdapterProductFamily),
				ePlatformType = SimulatedMachine.Connected.Any(m => m.Internal) ? G9.CUI_ESC_PLATFORM_TYPE.PLATFORM_MOBILE : G9.CUI_ESC_PLATFORM_TYPE.PLATFORM_DESKTOP
			};
			args.stCPUInfo = new G9.CUI_ESC_CPU_INFO { eCPU_ID = G9.CUI_ESC_CPU_ID.CUI_ESC_CPU_CORE_I7, wcAdpterType = SimulatedMachine.AdapterName };
			return Reply(data, size, args);
		}

		private static Status DetectDevice(IntPtr data, int size)
		{
			G9.CUI_ESC_DETECT_DEVICE_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			List<SimMonitor> connected = SimulatedMachine.Connected.ToList();
			args.DispList.nDisplays = (uint)connected.Count;
			args.DispList.ulDisplayUID = new uint[32];
			for (int i = 0; i < connected.Count && i < 32; i++)
				args.DispList.ulDisplayUID[i] = (uint)connected[i].Uid;
			args.bInternalPortraitPanel = 0;
			return Reply(data, size, args);
		}

		private static Status DisplayDetails(IntPtr data, int size)
		{
			G9.CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			SimMonitor monitor = SimulatedMachine.ByUid(args.ulDisplayUID);
			if (monitor == null)
				return Status.InvalidParameters;
			bool hdmi = monitor.Connector == 5;
			SimMode native = monitor.Modes.FirstOrDefault() ?? monitor.Current;
			args.ePortType = hdmi ? G9.CUI_ESC_PORT_TYPES.CUI_ESC_INTHDMIB_PORT : G9.CUI_ESC_PORT_TYPES.CUI_ESC_INTDPA_PORT;
			args.stDisplayDeviceCaps.usHorizontalRes = (ushort)monitor.Current.Width;
			args.stDisplayDeviceCaps.usVerticalRes = (ushort)monitor.Current.Height;
			args.stDisplayDeviceCaps.usRefreshRate = (ushort)monitor.Current.RefreshRate;
			args.stDisplayDeviceCaps.usNativeHRes = (ushort)native.Width;
			args.stDisplayDeviceCaps.usNativeVRes = (ushort)native.Height;
			args.stDisplayDeviceCaps.usNativeRRate = (ushort)native.RefreshRate;
			args.stDisplayDeviceCaps.stPsrCapability.bPsrSupported = (byte)(monitor.Internal ? 1 : 0);
			args.stDisplayDeviceCaps.stDiagInfo.HdcpVersionInfo.MonitorHdcpVersion = hdmi ? G9.CUI_ESC_HDCP_VERSION.CUI_ESC_HDCP1_4 : G9.CUI_ESC_HDCP_VERSION.CUI_ESC_INVALIDHDCPVERSION;
			args.stDisplayDeviceCaps.stDiagInfo.ResolutionCaps = new G9.CUI_ESC_RESOLUTION_CAPABILITIES { usMaxXRes = (ushort)monitor.Modes.Max(m => m.Width), usMaxYRes = (ushort)monitor.Modes.Max(m => m.Height) };
			return Reply(data, size, args);
		}

		private static Status Edid(IntPtr data, int size)
		{
			G9.CUI_ESC_GET_EDID_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			SimMonitor monitor = SimulatedMachine.ByUid(args.ulDisplayUID);
			if (monitor == null || monitor.Edid == null || (args.ulEdidBlockNum + 1) * 128 > monitor.Edid.Length)
				return Status.InvalidParameters;
			args.EdidData = new byte[128];
			Array.Copy(monitor.Edid, args.ulEdidBlockNum * 128, args.EdidData, 0, 128);
			return Reply(data, size, args);
		}
		#endregion

		#region Topology, modes, scaling
		private static List<SimMode> DriverModes(SimMonitor monitor)
		{
			return monitor.Modes.Where(m => !m.Interlaced).ToList();
		}

		private static G9.CUI_ESC_COMPENSATION_ARGS CurrentCompensation(SimMonitor monitor)
		{
			Display.ScalingType current;
			switch (monitor.Scaling)
			{
				case 1: current = Display.ScalingType.Identity; break;
				case 2: current = Display.ScalingType.Centered; break;
				case 3: current = Display.ScalingType.Stretched; break;
				default: current = Display.ScalingType.AspectRatio; break;
			}
			if (monitor.CustomScalingEnabled)
				current = Display.ScalingType.CustomScaling;
			return new G9.CUI_ESC_COMPENSATION_ARGS
			{
				usCompensation = (ushort)current,
				CustomCompX = ScalingRange((uint)monitor.CustomScalingX),
				CustomCompY = ScalingRange((uint)monitor.CustomScalingY)
			};
		}

		private static G9.CUI_ESC_CUSTOM_COMPENSATION_INFO ScalingRange(uint current)
		{
			return new G9.CUI_ESC_CUSTOM_COMPENSATION_INFO { ulMinCustomScaling = CustomScalingMin, ulMaxCustomScaling = CustomScalingMax, ulStep = 1, ulCurrentCustomScaling = current, ulDefault = CustomScalingMax };
		}

		private static G9.CUI_ESC_TOPOLOGY CurrentTopology()
		{
			var topology = new G9.CUI_ESC_TOPOLOGY { stPathInfo = new G9.CUI_ESC_PATH_INFO[G9.CUI_ESC_MAX_PATHS] };
			foreach (SimMonitor monitor in SimulatedMachine.Connected.Where(m => m.Active).OrderBy(m => m.Source).Take(G9.CUI_ESC_MAX_PATHS))
			{
				topology.stPathInfo[topology.ulNumOfPaths++] = new G9.CUI_ESC_PATH_INFO
				{
					ulTargetId = monitor.TargetId,
					eModeInfoType = G9.CUI_ESC_MODE_INFO_TYPE.MODE_INFO_CURRENT,
					stModeInfo = new G9.CUI_ESC_PATH_MODE_INFO
					{
						usSourceX = (ushort)monitor.Current.Width, usSourceY = (ushort)monitor.Current.Height,
						usRefreshRate = (ushort)monitor.Current.RefreshRate, stCurrentCompensation = CurrentCompensation(monitor)
					}
				};
			}
			return topology;
		}

		private static Status Compensation(IntPtr data, int size)
		{
			G9.CUI_ESC_QUERY_CURRENT_CONFIG_ARGS args;
			if (!Read(data, size, out args) || args.stTopology.ulNumOfPaths > G9.CUI_ESC_MAX_PATHS)
				return Status.InvalidParameters;
			for (int i = 0; i < args.stTopology.ulNumOfPaths; i++)
			{
				SimMonitor monitor = SimulatedMachine.ByUid(args.stTopology.stPathInfo[i].ulTargetId);
				if (monitor == null)
					return Status.InvalidParameters;
				args.stTopology.stPathInfo[i].stModeInfo.stCurrentCompensation = CurrentCompensation(monitor);
			}
			return Reply(data, size, args);
		}

		/// <summary>Count of the modes of the queried path, or (details) the count followed by the modes.</summary>
		private static Status ModeTable(IntPtr data, int size)
		{
			G9.CUI_ESC_QUERY_MODE_TABLE_ARGS args;
			if (!Read(data, size, out args) || args.stCuiTopology.ulNumOfPaths > G9.CUI_ESC_MAX_PATHS)
				return Status.InvalidParameters;
			for (int i = 0; i < args.stCuiTopology.ulNumOfPaths; i++)
			{
				G9.CUI_ESC_MODE_INFO_TYPE type = args.stCuiTopology.stPathInfo[i].eModeInfoType;
				if (type != G9.CUI_ESC_MODE_INFO_TYPE.MODE_LIST_NUM_ONLY_QUERIED && type != G9.CUI_ESC_MODE_INFO_TYPE.MODE_LIST_DETAILS_QUERIED)
					continue;
				SimMonitor monitor = SimulatedMachine.ByUid(args.stCuiTopology.stPathInfo[i].ulTargetId);
				if (monitor == null)
					return Status.InvalidParameters;
				List<SimMode> modes = DriverModes(monitor);
				args.ulNumOfModes = (uint)modes.Count;
				int fixedSize = Marshal.SizeOf(typeof(G9.CUI_ESC_QUERY_MODE_TABLE_ARGS));
				int modeSize = Marshal.SizeOf(typeof(G9.CUI_ESC_MODE_INFO));
				if (type == G9.CUI_ESC_MODE_INFO_TYPE.MODE_LIST_DETAILS_QUERIED)
				{
					if (size < fixedSize + modeSize * modes.Count)
						return Status.InvalidParameters;
					ushort caps = (ushort)(Display.ScalingType.Centered | Display.ScalingType.Stretched | Display.ScalingType.AspectRatio | Display.ScalingType.Identity | Display.ScalingType.CustomScaling);
					for (int m = 0; m < modes.Count; m++)
					{
						var info = new G9.CUI_ESC_MODE_INFO { usSourceX = (ushort)modes[m].Width, usSourceY = (ushort)modes[m].Height, usRefreshRate = (ushort)modes[m].RefreshRate };
						info.stCompensationCaps = new G9.CUI_ESC_COMPENSATION_ARGS { usCompensation = caps, CustomCompX = ScalingRange(CustomScalingMax), CustomCompY = ScalingRange(CustomScalingMax) };
						Marshal.StructureToPtr(info, data + fixedSize + m * modeSize, false);
					}
				}
				return Reply(data, size, args);
			}
			return Status.InvalidParameters;
		}

		/// <summary>Timing of each path's mode (zero for a mode the monitor lacks).</summary>
		private static Status RefreshRateRational(IntPtr data, int size)
		{
			G9.CUI_ESC_CONVERT_RR_RATIONAL_ARGS args;
			if (!Read(data, size, out args) || args.stTopology.ulNumOfPaths > G9.CUI_ESC_MAX_PATHS)
				return Status.InvalidParameters;
			args.stRR_RationalInfo = new G9.CUI_ESC_RR_RATIONAL_INFO[8];
			for (int i = 0; i < args.stTopology.ulNumOfPaths; i++)
			{
				SimMonitor monitor = SimulatedMachine.ByUid(args.stTopology.stPathInfo[i].ulTargetId);
				G9.CUI_ESC_PATH_MODE_INFO mode = args.stTopology.stPathInfo[i].stModeInfo;
				SimMode known = monitor == null ? null : DriverModes(monitor).FirstOrDefault(m => m.Width == mode.usSourceX && m.Height == mode.usSourceY && m.RefreshRate == mode.usRefreshRate);
				if (known == null)
					continue;
				// The same timing the OS reports for the mode (QueryDisplayConfig).
				DCVideoSignalInfo signal = NativeMethods.SimSignal(known);
				args.stRR_RationalInfo[i] = new G9.CUI_ESC_RR_RATIONAL_INFO
				{
					ulVSyncNumerator = signal.vSyncFreq.numerator, ulVSyncDenominator = signal.vSyncFreq.denominator, ulHSyncNumerator = signal.hSyncFreq.numerator, ulHSyncDenominator = signal.hSyncFreq.denominator,
					ulPixelRate = (uint)signal.pixelRate, ulHActive = signal.activeSize.cx, ulVActive = signal.activeSize.cy, ulHTotal = signal.totalSize.cx, ulVTotal = signal.totalSize.cy
				};
			}
			return Reply(data, size, args);
		}

		private static Status CustomScaling(IntPtr data, int size)
		{
			G9.CUI_ESC_SET_CUSTOM_SCALING_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			SimMonitor monitor = SimulatedMachine.ByUid(args.ulDisplayUID);
			if (monitor == null)
				return Status.InvalidParameters;
			// Each operation only updates the SimMonitor fields that CurrentCompensation reports
			// back, and no output is rescaled as it would be under the driver.
			switch (args.eCustomScalingOpType)
			{
				case G9.CUI_ESC_CUSTOM_SCALING_OP_TYPE.CUI_ESC_CUSTOM_SCALING_ENABLE:
					monitor.CustomScalingEnabled = true;
					break;
				case G9.CUI_ESC_CUSTOM_SCALING_OP_TYPE.CUI_ESC_CUSTOM_SCALING_DISABLE:
					monitor.CustomScalingEnabled = false;
					break;
				case G9.CUI_ESC_CUSTOM_SCALING_OP_TYPE.CUI_ESC_CUSTOM_SCALING_APPLY:
					if (args.ulCustomScalingX < CustomScalingMin || args.ulCustomScalingX > CustomScalingMax || args.ulCustomScalingY < CustomScalingMin || args.ulCustomScalingY > CustomScalingMax)
						return Status.InvalidParameters;
					monitor.CustomScalingX = (int)args.ulCustomScalingX;
					monitor.CustomScalingY = (int)args.ulCustomScalingY;
					monitor.CustomScalingEnabled = true;
					break;
				default:
					return Status.InvalidParameters;
			}
			return Status.Success;
		}
		#endregion

		#region Colour
		private static Status Gamma(G9.CUI_COM_FUNCTIONS function, IntPtr data, int size)
		{
			G9.CUI_ESC_SET_GAMMA_ARGS args;
			if (!Read(data, size, out args) || SimulatedMachine.ByUid(args.ulDeviceUID) == null)
				return Status.InvalidParameters;
			DisplayState state = State(args.ulDeviceUID);
			// A set only keeps the three tables for a later COM_ESC_GET_LAST_APPLIED_GAMMA, and no
			// output's colours change as they do when the driver loads a gamma ramp.
			if (function == G9.CUI_COM_FUNCTIONS.COM_ESC_SET_GAMMA)
			{
				G9.CUI_ESC_GAMMA_DATA gamma = args.GammaData;
				if (gamma.Red == null || gamma.usValidEntries == 0 || gamma.usValidEntries > GammaEntries)
					return Status.InvalidParameters;
				state.Red = (ushort[])gamma.Red.Clone();
				state.Green = (ushort[])gamma.Green.Clone();
				state.Blue = (ushort[])gamma.Blue.Clone();
				state.ValidEntries = gamma.usValidEntries;
				return Status.Success;
			}
			bool last = function == G9.CUI_COM_FUNCTIONS.COM_ESC_GET_LAST_APPLIED_GAMMA && state.Red != null;
			// Linear default ramp of GammaEntries entries, in the 1024-entry tables of the escape.
			ushort[] ramp = Enumerable.Range(0, 1024).Select(i => (ushort)(i < GammaEntries ? i * 256 : 0)).ToArray();
			args.GammaData.Red = last ? state.Red : ramp;
			args.GammaData.Green = last ? state.Green : ramp;
			args.GammaData.Blue = last ? state.Blue : ramp;
			args.GammaData.usValidEntries = last ? state.ValidEntries : (ushort)GammaEntries;
			return Reply(data, size, args);
		}

		/// <summary>Primaries and white point of the EDID (10-bit CIE x/y, i.e. scaled by 1024).</summary>
		private static G9.CUI_ESC_DISPLAY_CHROMATICITY_DETAILS Chromaticity(SimMonitor monitor)
		{
			var details = new G9.CUI_ESC_DISPLAY_CHROMATICITY_DETAILS { eDisplayColorSpace = G9.CUI_ESC_COLORSPACE_TYPES.CUI_ESC_eSRGB };
			byte[] e = monitor.Edid;
			if (e == null || e.Length < 35)
				return details;
			Func<int, int, ushort> value = (high, lowShift) => (ushort)((e[high] << 2) | ((e[high < 31 ? 25 : 26] >> lowShift) & 3));
			details.bNarrowGamutChromacitySupported = 1;
			details.Red = new G9.CUI_ESC_CHROMATICITY_COORDINATE { usXScaledBy1024 = value(27, 6), usYScaledBy1024 = value(28, 4) };
			details.Green = new G9.CUI_ESC_CHROMATICITY_COORDINATE { usXScaledBy1024 = value(29, 2), usYScaledBy1024 = value(30, 0) };
			details.Blue = new G9.CUI_ESC_CHROMATICITY_COORDINATE { usXScaledBy1024 = value(31, 6), usYScaledBy1024 = value(32, 4) };
			details.White = new G9.CUI_ESC_CHROMATICITY_COORDINATE { usXScaledBy1024 = value(33, 2), usYScaledBy1024 = value(34, 0) };
			return details;
		}

		private static bool WideGamut(SimMonitor monitor)
		{
			return !monitor.Internal;
		}

		/// <summary>Hue/saturation matrix and narrow gamut (colour accuracy) matrix for every display; the wide gamut matrix for the external one.</summary>
		private static Status Csc(IntPtr data, int size)
		{
			if (size < 16)
				return Status.InvalidParameters;
			int uid = (int)Marshal.ReadInt64(data);
			var operation = (G9.CUI_ESC_CSC_OPERATION_TYPE)(uint)Marshal.ReadInt32(data, 8);
			var matrixType = (G9.CUI_ESC_CSC_MATRIX_TYPE_EN)(uint)Marshal.ReadInt32(data, 12);
			SimMonitor monitor = SimulatedMachine.ByUid(uid);
			if (monitor == null)
				return Status.InvalidParameters;
			DisplayState state = State(uid);
			bool set = operation == G9.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
			if (matrixType == G9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eHueAndSaturationMatrixType)
			{
				G9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS args;
				if (!Read(data, size, out args))
					return Status.InvalidParameters;
				if (set)
				{
					if (args.stConfigParams.flCSCCoefecients == null)
						return Status.InvalidParameters;
					// The coefficients and CSC mode are only kept for later gets, and no output's
					// colour conversion changes as it would under the driver.
					state.HueSatCoefficients = (float[])args.stConfigParams.flCSCCoefecients.Clone();
					state.CscMode = args.stConfigParams.eCSCMode;
					return Status.Success;
				}
				args.bCSCFeatureSupport = 1;
				args.bIsWGFeatureSuported = (byte)(WideGamut(monitor) ? 1 : 0);
				args.stConfigParams.flCSCCoefecients = (float[])state.HueSatCoefficients.Clone();
				args.stConfigParams.eCSCMode = state.CscMode;
				return Reply(data, size, args);
			}
			G9.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG wg;
			if (!Read(data, size, out wg))
				return Status.InvalidParameters;
			// The external monitor has a wide gamut panel (custom matrix + gamut expansion table); the
			// narrow gamut matrix (colour accuracy) is offered on every display.
			bool narrowGamut = matrixType == G9.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType;
			if (set)
			{
				if (narrowGamut)
					state.NarrowGamutEnabled = wg.stCustomWGParams.bEnable == 1;
				else if (!WideGamut(monitor))
					return Status.NotSupported;
				else if (wg.stCustomWGParams.flCSCCoefecients == null || wg.stCustomWGParams.flGELUTCoefficients == null)
					return Status.InvalidParameters;
				else
					state.WideGamut = wg.stCustomWGParams;
				return Status.Success;
			}
			wg.bIsWGFeatureSuported = (byte)(WideGamut(monitor) && !narrowGamut ? 1 : 0);
			wg.bIsNarrowGamutFeatureSuported = 1;
			wg.stCustomWGParams = state.WideGamut;
			wg.stCustomWGParams.flCSCCoefecients = wg.stCustomWGParams.flCSCCoefecients ?? new float[36];
			wg.stCustomWGParams.flGELUTCoefficients = wg.stCustomWGParams.flGELUTCoefficients ?? new float[17];
			wg.stCustomWGParams.stChromaticityDetails = Chromaticity(monitor);
			wg.stCustomWGParams.bIsGamutExpansionEnabled = narrowGamut ? (byte)(state.NarrowGamutEnabled ? 1 : 0) : state.WideGamut.bEnableGamutExpansion;
			return Reply(data, size, wg);
		}

		/// <summary>YCbCr output preference, offered on the HDMI monitor.</summary>
		private static Status ColorSpace(IntPtr data, int size)
		{
			G9.CUI_ESC_GET_SET_COLORSPACE args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			SimMonitor monitor = SimulatedMachine.ByUid(args.ulDisplayUID);
			if (monitor == null)
				return Status.InvalidParameters;
			DisplayState state = State(args.ulDisplayUID);
			bool supported = monitor.Connector == 5;
			if (args.OpType == G9.CUI_ESC_OPERATION_TYPE.CUI_ESC_COLORSPACE_OPTYPE_SET)
			{
				if (!supported)
					return Status.NotSupported;
				state.YCbCrPreference = (byte)(args.bEnablePreference == 1 ? 1 : 0);
				return Status.Success;
			}
			args.eColorspace = supported ? G9.CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_YCbCr : G9.CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_NONE;
			args.bEnablePreference = state.YCbCrPreference;
			return Reply(data, size, args);
		}

		/// <summary>AVI infoframe of the HDMI monitor (IT content, quantization range, aspect ratio).</summary>
		private static Status DisplayParam(IntPtr data, int size)
		{
			G9.CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			SimMonitor monitor = SimulatedMachine.ByUid(args.ulDisplayUID);
			if (monitor == null)
				return Status.InvalidParameters;
			G9.CUI_ESC_AVI_INFOFRAME_CUSTOM avi = args.AVIInfoFrame();
			if (avi.guid != EscapeCall.CUI_ESC_AVI_INFOFRAME_GUID || monitor.Connector != 5)
				return Status.NotSupported;
			DisplayState state = State(monitor.Uid);
			if (avi.dwCommand == G9.CUI_ESC_HDMI_COMMAND.CUI_ESC_HDMI_COMMAND_SET)
			{
				// Only the flagged sections change; a value outside the infoframe's range (or a ratio
				// other than 4:3 / 16:9) is refused.
				uint ratio = avi.dwAspectRatio & 0xFFFF;
				bool it = avi.dwFlags.HasFlag(G9.CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_ITCONTENT), quant = avi.dwFlags.HasFlag(G9.CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE), par = avi.dwFlags.HasFlag(G9.CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_PAR_INFO);
				if ((it && (avi.bITContent > 1 || avi.dwITContentType > G9.CUI_ESC_AVI_IT_CONTENT.CUI_ESC_AVI_ITC_GAME))
					|| (quant && avi.dwQuantRange > G9.CUI_ESC_INFOFRAME_QRANGE.CUI_ESC_QRANGE_FULL) || (par && ratio != 1 && ratio != 2))
					return Status.InvalidParameters;
				// The flagged values are only kept for later gets, and no AVI infoframe goes out
				// to the HDMI monitor as it would with the driver.
				if (it)
				{
					state.ITContentEnabled = avi.bITContent;
					state.ITContentType = avi.dwITContentType;
				}
				if (quant)
					state.QuantRange = avi.dwQuantRange;
				if (par)
					state.AspectRatio = ratio;
				return Status.Success;
			}
			avi.dwFlags = G9.CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_ITCONTENT | G9.CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE | G9.CUI_ESC_INFOFRAME_FLAG.CUI_ESC_AVI_FLAG_PAR_INFO;
			avi.bITContent = state.ITContentEnabled;
			avi.dwITContentType = state.ITContentType;
			avi.stITContentCaps = new G9.CUI_ESC_AVI_IT_CONTENT_TYPE { bGraphicsContent = 1, bPhotoContent = 1, bCinemaContent = 1, bGameContent = 1 };
			avi.dwQuantRange = state.QuantRange;
			avi.dwAspectRatio = (3u << 16) | state.AspectRatio;   // 4:3 and 16:9 supported
			avi.byBarInfo = avi.byBarInfo ?? new byte[8];
			args.Set(avi);
			return Reply(data, size, args);
		}
		#endregion

		#region Output format (the later-generation driver interface's override output format)
		private static readonly Dictionary<int, PZC.Display.Model.OverrideOutputFormatPayload> outputFormats = new Dictionary<int, PZC.Display.Model.OverrideOutputFormatPayload>();

		/// <summary>Encodings and bit depths a display takes: RGB 6/8 bpc on the internal panel, RGB and YCbCr 8-12 bpc on HDMI.</summary>
		private static PZC.Display.Model.OverrideOutputFormatPayload OutputFormatCaps(SimMonitor monitor)
		{
			return monitor.Internal
				? new PZC.Display.Model.OverrideOutputFormatPayload { OutputEncoding = OverrideOutputEncoding.ENC_DEFAULT | OverrideOutputEncoding.RGB, OutputBPC = OverrideOutputBPC.BPC_DEFAULT | OverrideOutputBPC.BPC_6 | OverrideOutputBPC.BPC_8 }
				: new PZC.Display.Model.OverrideOutputFormatPayload { OutputEncoding = OverrideOutputEncoding.ENC_DEFAULT | OverrideOutputEncoding.RGB | OverrideOutputEncoding.YCBCR_420 | OverrideOutputEncoding.YCBCR_422 | OverrideOutputEncoding.YCBCR_444, OutputBPC = OverrideOutputBPC.BPC_DEFAULT | OverrideOutputBPC.BPC_8 | OverrideOutputBPC.BPC_10 | OverrideOutputBPC.BPC_12 };
		}

		public static PZCStatus GetOverrideOutputFormat(uint displayUID, ref PZC.Display.Model.OverrideOutputFormatPayload payload)
		{
			lock (SimulatedMachine.Sync)
			{
				SimMonitor monitor = SimulatedMachine.ByUid(displayUID);
				if (monitor == null)
					return PZCStatus.InvalidParameters;
				PZC.Display.Model.OverrideOutputFormatPayload current;
				payload = outputFormats.TryGetValue(monitor.Uid, out current) ? current
					: new PZC.Display.Model.OverrideOutputFormatPayload { OutputEncoding = OverrideOutputEncoding.RGB, OutputBPC = OverrideOutputBPC.BPC_8 };
				return PZCStatus.Success;
			}
		}

		/// <summary>Takes one encoding and one bit depth that the display offers.</summary>
		public static PZCStatus SetOverrideOutputFormat(uint displayUID, PZC.Display.Model.OverrideOutputFormatPayload payload)
		{
			lock (SimulatedMachine.Sync)
			{
				SimMonitor monitor = SimulatedMachine.ByUid(displayUID);
				if (monitor == null)
					return PZCStatus.InvalidParameters;
				PZC.Display.Model.OverrideOutputFormatPayload caps = OutputFormatCaps(monitor);
				Func<uint, uint, bool> single = (value, offered) => value != 0 && (value & (value - 1)) == 0 && (value & offered) == value;
				if (!single((uint)payload.OutputEncoding, (uint)caps.OutputEncoding) || !single((uint)payload.OutputBPC, (uint)caps.OutputBPC))
					return PZCStatus.InvalidParameters;
				// The payload is only kept for GetOverrideOutputFormat, and the display's output
				// signal does not change as it would under the driver.
				outputFormats[monitor.Uid] = payload;
				return PZCStatus.Success;
			}
		}
		#endregion

		#region Lock display (offered while the internal panel is connected)
		private static bool lockDisplay;

		private static Status LockDisplay(IntPtr data, int size)
		{
			G9.CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS args;
			if (!Read(data, size, out args) || args.ulOperation > 1)
				return Status.InvalidParameters;
			bool supported = SimulatedMachine.Connected.Any(m => m.Internal);
			// Only the flag is kept for later gets, and the display configuration is not locked
			// against changes as it would be under the driver.
			if (args.ulOperation == 1 && supported)
				lockDisplay = args.bEnabled != 0;
			args.bSupported = (byte)(supported ? 1 : 0);
			args.bEnabled = (byte)(supported && lockDisplay ? 1 : 0);
			Reply(data, size, args);
			return supported ? Status.Success : Status.NotSupported;
		}
		#endregion

		#region Registry
		/// <summary>Where the driver keeps a location's values: the CUI keys for 3D and media, else the driver key.</summary>
		private static RegistryKey OpenLocation(G9.CUI_ESC_REG_LOC location)
		{
			switch (location)
			{
				case G9.CUI_ESC_REG_LOC.CUI_ESC_D3D: return Registry.LocalMachine.CreateSubKey(Constants.CUI_ROOT_REGKEY + Constants.REG_SUBKEY_D3D);
				case G9.CUI_ESC_REG_LOC.CUI_ESC_MEDIA: return Registry.LocalMachine.CreateSubKey(Constants.REG_SUBKEY_MEDIAKEYS);
				default: return Registry.LocalMachine.CreateSubKey(NativeMethods.DisplayDriverKey);
			}
		}

		private static Status RegistryDword(IntPtr data, int size)
		{
			G9.CUI_ESC_REGISTRY_DWORD_ARGS args;
			if (!Read(data, size, out args) || String.IsNullOrEmpty(args.pwszValueName))
				return Status.InvalidParameters;
			using (RegistryKey key = OpenLocation(args.eLocation))
			{
				if (args.Action == SET_REG_VALUE)
				{
					key.SetValue(args.pwszValueName, unchecked((int)args.dwValue), RegistryValueKind.DWord);
					return Status.Success;
				}
				object value = key.GetValue(args.pwszValueName);
				args.dwValue = value is int ? unchecked((uint)(int)value) : 0;
				Reply(data, size, args);
				return value is int ? Status.Success : Status.Unsuccessful;
			}
		}

		private static Status RegistryBinary(IntPtr data, int size)
		{
			G9.CUI_ESC_REGISTRY_BINARY_ARGS args;
			if (!Read(data, size, out args) || String.IsNullOrEmpty(args.pwszValueName) || args.dwSize > (uint)EscapeConst.MAX_REG_BUFFER_SIZE)
				return Status.InvalidParameters;
			using (RegistryKey key = OpenLocation(args.eLocation))
			{
				if (args.Action == SET_REG_VALUE)
				{
					byte[] bytes = new byte[args.dwSize];
					Array.Copy(args.buffer, bytes, bytes.Length);
					key.SetValue(args.pwszValueName, bytes, RegistryValueKind.Binary);
					return Status.Success;
				}
				byte[] value = key.GetValue(args.pwszValueName) as byte[];
				args.buffer = new byte[(int)EscapeConst.MAX_REG_BUFFER_SIZE];
				if (value != null)
				{
					Array.Copy(value, args.buffer, Math.Min(value.Length, args.buffer.Length));
					args.dwSize = (uint)Math.Min(value.Length, args.buffer.Length);
				}
				Reply(data, size, args);
				return value != null ? Status.Success : Status.Unsuccessful;
			}
		}
		#endregion

		#region Power conservation
		private static PowerState Power(G9.PWR_SRC_FLAG source, G9.PWRCONS_USER_POWER_PLAN plan, uint supported, uint lowestRefreshRate)
		{
			var key = Tuple.Create(source, plan);
			PowerState state;
			if (!power.TryGetValue(key, out state))
			{
				// Defaults: everything supported on best savings, no DRRS on better savings (none of DPST/DRRS on AC), nothing when disabled.
				uint enabled = plan == G9.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS ? supported
					: plan == G9.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BETTER_POWER_SAVINGS ? supported & ~PwrDPS & (source == G9.PWR_SRC_FLAG.PWR_AC ? ~PwrDPST : ~0u) : 0;
				power[key] = state = new PowerState { Enabled = enabled, BaseLowRefreshRate = lowestRefreshRate };
			}
			return state;
		}

		private static uint PowerBit(PowerFeatureTypes feature)
		{
			return new G9().SetBitPowerFeatures(new G9.PowerFeatures(), true, feature);
		}

		private static Status PowerConservation(IntPtr data, int size)
		{
			G9.COM_ESC_POWER_CONSERVATION_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			G9.PWRCONS_USER_POWER_PLAN plan = args.OpParameters.FeatureSettingsParam.PowerPlan;
			if (args.Operation != G9.PWRCONS_OPERATION.PWRCONS_OP_FEATURE_SETTINGS || plan > G9.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_DISABLE_POWER_SAVINGS)
				return Status.NotSupported;
			SimMonitor panel = SimulatedMachine.Connected.FirstOrDefault(m => m.Internal);
			// Display power features need the internal panel; frame buffer compression works on any display.
			uint supported = panel != null ? PwrDPST | PwrFBC | PwrDPS | PwrPSR | PwrADT : PwrFBC;
			List<uint> rates = panel == null ? new List<uint>() : panel.Modes.Where(m => m.Width == panel.Modes[0].Width && m.Height == panel.Modes[0].Height && !m.Interlaced)
				.Select(m => (uint)m.RefreshRate).Distinct().OrderByDescending(r => r).Take(10).ToList();
			G9.PWR_SRC_FLAG source = args.PwrSrcType == G9.PWR_SRC_FLAG.PWR_DC ? G9.PWR_SRC_FLAG.PWR_DC : G9.PWR_SRC_FLAG.PWR_AC;
			PowerState state = Power(source, plan, supported, rates.Count > 0 ? rates.Last() : 0);
			G9.PWRCONS_OP_FEATURE_SETTINGS_PARAM param = args.OpParameters.FeatureSettingsParam;
			if (args.OpType == G9.PWRCONS_OPERATION_TYPE.PWRCONS_OPTYPE_SET)
			{
				if (param.DpstParams.UserMaximumAggrLevel > DpstLevels || (rates.Count > 0 && !rates.Contains(param.DpsParams.BaseLowRefreshRate)))
				{
					args.OpStatus = G9.PWRCONS_OPERATION_STATUS.PWRCONS_OPSTATUS_INVALID_PARAMETER;
					Reply(data, size, args);
					return Status.InvalidParameters;
				}
				// Features, DPST level, EPSM flag and low refresh rate are only kept per power
				// source and plan, so panel backlight, compression and refresh rate do not change
				// as they would under the driver.
				state.Enabled = param.Policy.Enabled.PowerFeatures & supported;
				state.DpstLevel = param.DpstParams.UserMaximumAggrLevel;
				state.EpsmEnabled = param.DpstParams.IsEPSMEnabled == 1 ? 1u : 0u;
				state.BaseLowRefreshRate = param.DpsParams.BaseLowRefreshRate;
			}
			param.Policy.Supported.PowerFeatures = supported;
			param.Policy.Enabled.PowerFeatures = state.Enabled;
			param.DpstParams = new G9.PWRCONS_DPST_PARAM { IsEPSMSupported = panel != null ? 1u : 0u, IsEPSMEnabled = state.EpsmEnabled, UserMaximumAggrLevel = state.DpstLevel, NumOfAvailableAggrLevel = DpstLevels };
			uint[] rr = new uint[10];
			rates.CopyTo(rr);
			param.DpsParams = new G9.PWRCONS_DPS_PARAM
			{
				BaseLowRefreshRate = state.BaseLowRefreshRate, DpsRefreshRate0 = rr[0], DpsRefreshRate1 = rr[1], DpsRefreshRate2 = rr[2], DpsRefreshRate3 = rr[3],
				DpsRefreshRate4 = rr[4], DpsRefreshRate5 = rr[5], DpsRefreshRate6 = rr[6], DpsRefreshRate7 = rr[7], DpsRefreshRate8 = rr[8], DpsRefreshRate9 = rr[9],
				IsSupportForStaticDRRS = rates.Count > 1 ? 1u : 0u, LastUserSelectedModeSetRR = panel != null ? (uint)panel.Current.RefreshRate : 0, NumOfRefreshRates = (uint)rates.Count
			};
			args.OpParameters.FeatureSettingsParam = param;
			args.OpStatus = G9.PWRCONS_OPERATION_STATUS.PWRCONS_OPSTATUS_SUCCESS;
			return Reply(data, size, args);
		}
		#endregion

		#region Collage and custom modes
		private static Status Collage(IntPtr data, int size)
		{
			G9.CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			bool supported = SimulatedMachine.Connected.Count() >= 2;
			args.ulErr = supported ? EscapeError.NO_ERROR : EscapeError.ERROR_COLLAGE_NOT_SUPPPORTED;
			// Turning collage on only keeps this flag, so CurrentTopology still reports each
			// active monitor as its own path, whereas the driver joins the displays into one
			// desktop.
			if (args.eOperation == G9.CUI_ESC_ENABLE_DISABLE_COLLAGE_OP.CUI_ESC_COLLAGE_SET && supported)
				collage = args.bCollage == 1;
			args.bCollage = (byte)(collage ? 1 : 0);
			return Reply(data, size, args);
		}

		private static SimMode ModeOf(G9.CUI_ESC_CUSTOM_MODE mode)
		{
			if (mode.eCustomModeType == G9.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
			{
				G9.CUI_ESC_STANDARD_CUSTOM_MODE s = mode.GetStandardMode();
				return new SimMode { Width = s.usXRes, Height = s.usYRes, RefreshRate = s.ucRRValue, Interlaced = s.bInterlaced != 0 };
			}
			if (mode.eCustomModeType == G9.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
			{
				G9.CUI_ESC_DETAILED_CUSTOM_MODE d = mode.GetDetailedMode();
				return new SimMode { Width = d.usHActive, Height = d.usVActive, RefreshRate = d.usVScanRate / 100, Interlaced = d.bInterlaced != 0 };
			}
			return null;
		}

		/// <summary>Adds a custom mode; the mode then also appears in the monitor's (OS) mode list.</summary>
		private static Status AddCustomMode(IntPtr data, int size)
		{
			G9.CUI_ESC_ADD_CUSTOM_MODE_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			SimMonitor monitor = SimulatedMachine.ByUid(args.ulDisplayID);
			SimMode mode = ModeOf(args.stCustomMode);
			DisplayState state = State(args.ulDisplayID);
			List<SimMode> custom = state.CustomModes.Select(ModeOf).ToList();
			if (monitor == null || mode == null || mode.Width <= 0 || mode.Height <= 0 || mode.RefreshRate <= 0)
				args.eReturnValue = G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_INVALID_PARAMETER;
			else if (mode.RefreshRate > 240)
				args.eReturnValue = G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_UNSUPPORTED_REFRESH_RATE;
			else if (mode.Width > monitor.Modes.Max(m => m.Width) || mode.Height > monitor.Modes.Max(m => m.Height))
				args.eReturnValue = G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_UNSUPPORTED_TIMING;
			else if (custom.Any(mode.Same))
				args.eReturnValue = args.stCustomMode.eCustomModeType == G9.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE
					? G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS : G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_DETAILED_CUSTOM_MODE_EXISTS;
			else if (monitor.Modes.Any(mode.Same) && args.bForcedAddition == 0)
				args.eReturnValue = G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS;
			else
			{
				state.CustomModes.Add(args.stCustomMode);
				if (!monitor.Modes.Any(mode.Same))
					monitor.Modes.Add(mode);
				args.eReturnValue = G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR;
			}
			return Reply(data, size, args);
		}

		/// <summary>The count of the display's custom modes, followed by the modes when the buffer has room.</summary>
		private static Status GetCustomModes(IntPtr data, int size)
		{
			G9.CUI_ESC_GET_CUSTOM_MODES_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			if (SimulatedMachine.ByUid(args.ulDisplayID) == null)
			{
				args.eReturnValue = G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_INVALID_PARAMETER;
				return Reply(data, size, args);
			}
			List<G9.CUI_ESC_CUSTOM_MODE> modes = State(args.ulDisplayID).CustomModes;
			int fixedSize = Marshal.SizeOf(typeof(G9.CUI_ESC_GET_CUSTOM_MODES_ARGS)), modeSize = Marshal.SizeOf(typeof(G9.CUI_ESC_CUSTOM_MODE));
			args.ulNumberOfCustomModes = (uint)modes.Count;
			args.eReturnValue = G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR;
			if (size >= fixedSize + modeSize * modes.Count)
			{
				for (int i = 0; i < modes.Count; i++)
					Marshal.StructureToPtr(modes[i], data + fixedSize + i * modeSize, false);
			}
			return Reply(data, size, args);
		}

		/// <summary>Removes the custom modes listed after the header (matched by size and refresh rate).</summary>
		private static Status RemoveCustomModes(IntPtr data, int size)
		{
			G9.CUI_ESC_GET_CUSTOM_MODES_ARGS args;
			if (!Read(data, size, out args))
				return Status.InvalidParameters;
			int fixedSize = Marshal.SizeOf(typeof(G9.CUI_ESC_GET_CUSTOM_MODES_ARGS)), modeSize = Marshal.SizeOf(typeof(G9.CUI_ESC_CUSTOM_MODE));
			SimMonitor monitor = SimulatedMachine.ByUid(args.ulDisplayID);
			if (monitor == null || size < fixedSize + modeSize * args.ulNumberOfCustomModes)
				return Status.InvalidParameters;
			DisplayState state = State(args.ulDisplayID);
			int removed = 0;
			for (int i = 0; i < args.ulNumberOfCustomModes; i++)
			{
				var request = (G9.CUI_ESC_CUSTOM_MODE)Marshal.PtrToStructure(data + fixedSize + i * modeSize, typeof(G9.CUI_ESC_CUSTOM_MODE));
				SimMode mode = ModeOf(request);
				if (mode == null)
					continue;
				removed += state.CustomModes.RemoveAll(c => mode.Same(ModeOf(c)));
				monitor.Modes.RemoveAll(m => m.Same(mode) && !m.Same(monitor.Current));
			}
			args.eReturnValue = removed > 0 ? G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR : G9.CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_INVALID_PARAMETER;
			return Reply(data, size, args);
		}
		#endregion
	}
}
