// Stand-in for the Windows display entry points of user32.dll (display configuration API:
// GetDisplayConfigBufferSizes, QueryDisplayConfig, SetDisplayConfig, DisplayConfigGetDeviceInfo; GDI:
// EnumDisplayDevices, EnumDisplaySettings, ChangeDisplaySettingsEx). They answer from, and change,
// the simulated display state in SimulatedMachine (machine.json); a change raises the display-change
// event the OS would.
using MIVOVEX.ML.BackgroundSysTray.Simulation;
using IXROREL.CommonLibrary.Model.Display;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIVOVEX.ML.BackgroundSysTray
{
	public static partial class NativeMethods
	{
		public const Int32 DISP_CHANGE_SUCCESSFUL = 0;
		public const Int32 DISP_CHANGE_BADMODE = -2;
		public const Int32 DISP_CHANGE_BADPARAM = -5;
		private const UInt32 InvalidIndex = 0xFFFFFFFF;

		private static LUID SimAdapterLuid()
		{
			return new LUID { LowPart = SimulatedMachine.AdapterLuidLow, HighPart = SimulatedMachine.AdapterLuidHigh };
		}

		internal static DCVideoSignalInfo SimSignal(SimMode mode)
		{
			// CEA-like totals (1920x1080 -> 2200x1125); an interlaced mode sends half the frames.
			var signal = new DCVideoSignalInfo();
			signal.activeSize.cx = (UInt32)mode.Width;
			signal.activeSize.cy = (UInt32)mode.Height;
			signal.totalSize.cx = (UInt32)Math.Round(mode.Width * 2200.0 / 1920);
			signal.totalSize.cy = (UInt32)Math.Round(mode.Height * 1125.0 / 1080);
			signal.pixelRate = (UInt64)signal.totalSize.cx * signal.totalSize.cy * (UInt64)mode.RefreshRate / (mode.Interlaced ? 2UL : 1UL);
			signal.hSyncFreq.numerator = (UInt32)signal.pixelRate;
			signal.hSyncFreq.denominator = signal.totalSize.cx;
			signal.vSyncFreq.SetHz((UInt32)mode.RefreshRate);
			signal.ScanLineOrdering = mode.Interlaced ? DCScanLineOrdering.Interlaced : DCScanLineOrdering.Progressive;
			return signal;
		}

		private static void SimBuildConfig(QueryDisplayFlags flags, List<DCPathInfo> paths, List<DCModeInfo> modes)
		{
			LUID luid = SimAdapterLuid();
			bool virtualAware = flags.HasFlag(QueryDisplayFlags.VirtualModeAware);
			var sourceModes = new Dictionary<Int32, Int32>();
			foreach (SimMonitor m in SimulatedMachine.Connected.Where(x => x.Active).OrderBy(x => x.Source).ThenBy(x => x.Uid))
			{
				var path = new DCPathInfo();
				path.flags = DCPathInfoFlags.DCPathActive;
				path.sourceInfo.adapterId = luid;
				path.sourceInfo.id = (UInt32)m.Source;
				path.targetInfo.adapterId = luid;
				path.targetInfo.id = m.TargetId;
				path.targetInfo.outputTechnology = (DCVideoOutputTechnology)m.Connector;
				path.targetInfo.rotation = (DCRotation)m.Rotation;
				path.targetInfo.scaling = (DCScaling)m.Scaling;
				path.targetInfo.refreshRate.SetHz((UInt32)m.Current.RefreshRate);
				path.targetInfo.scanLineOrdering = m.Current.Interlaced ? DCScanLineOrdering.Interlaced : DCScanLineOrdering.Progressive;
				path.targetInfo.targetAvailable = true;
				Int32 sourceIndex;
				if (!sourceModes.TryGetValue(m.Source, out sourceIndex))
				{
					var source = new DCModeInfo { infoType = DCModeInfoType.Source, id = (UInt32)m.Source, adapterId = luid };
					source.sourceMode.width = m.DesktopWidth;
					source.sourceMode.height = m.DesktopHeight;
					source.sourceMode.pixelFormat = 4;
					source.sourceMode.position.x = m.X;
					source.sourceMode.position.y = m.Y;
					sourceIndex = modes.Count;
					sourceModes[m.Source] = sourceIndex;
					modes.Add(source);
				}
				var target = new DCModeInfo { infoType = DCModeInfoType.Target, id = m.TargetId, adapterId = luid };
				target.targetMode.targetVideoSignalInfo = SimSignal(m.Current);
				modes.Add(target);
				if (virtualAware)
				{
					var desktop = new DCModeInfo { infoType = DCModeInfoType.DesktopImage, id = m.TargetId, adapterId = luid };
					desktop.desktopImageInfo.PathSourceSize.x = m.DesktopWidth;
					desktop.desktopImageInfo.PathSourceSize.y = m.DesktopHeight;
					desktop.desktopImageInfo.DesktopImageRegion.right = m.DesktopWidth;
					desktop.desktopImageInfo.DesktopImageRegion.bottom = m.DesktopHeight;
					desktop.desktopImageInfo.DesktopImageClip.right = m.DesktopWidth;
					desktop.desktopImageInfo.DesktopImageClip.bottom = m.DesktopHeight;
					modes.Add(desktop);
					path.flags |= DCPathInfoFlags.DCPathSupportVirtualMode;
					path.sourceInfo.cloneGroupId = (UInt16)m.Source;
					path.sourceInfo.sourceModeIdx = (UInt16)sourceIndex;
					path.targetInfo.targetModeIdx = (UInt16)(modes.Count - 2);
					path.targetInfo.desktopModeIdx = (UInt16)(modes.Count - 1);
				}
				else
				{
					path.sourceInfo.modeInfoIdx = (UInt32)sourceIndex;
					path.targetInfo.modeInfoIdx = (UInt32)(modes.Count - 1);
				}
				paths.Add(path);
			}
			if (flags.HasFlag(QueryDisplayFlags.AllPaths))
			{
				// One path per inactive target, on a source no active path uses.
				Int32 freeSource = 0;
				foreach (SimMonitor m in SimulatedMachine.Connected.Where(x => !x.Active).OrderBy(x => x.Uid))
				{
					while (sourceModes.ContainsKey(freeSource))
						freeSource++;
					var path = new DCPathInfo();
					path.flags = virtualAware ? DCPathInfoFlags.DCPathSupportVirtualMode : 0;
					path.sourceInfo.adapterId = luid;
					path.sourceInfo.id = (UInt32)freeSource++;
					path.sourceInfo.modeInfoIdx = InvalidIndex;
					path.targetInfo.adapterId = luid;
					path.targetInfo.id = m.TargetId;
					path.targetInfo.modeInfoIdx = InvalidIndex;
					path.targetInfo.outputTechnology = (DCVideoOutputTechnology)m.Connector;
					path.targetInfo.rotation = DCRotation.Identity;
					path.targetInfo.scaling = DCScaling.Preferred;
					path.targetInfo.targetAvailable = true;
					paths.Add(path);
				}
			}
		}

		/// <summary>
		/// Any flags, zero included, succeed here and give the active paths; Windows answers
		/// ERROR_INVALID_PARAMETER unless exactly one of the all-paths, active-paths or
		/// database-current flags is given.
		/// </summary>
		public static WinError GetDisplayConfigBufferSizes(QueryDisplayFlags flags, out UInt32 numPathArrayElements, out UInt32 numModeInfoArrayElements)
		{
			var paths = new List<DCPathInfo>();
			var modes = new List<DCModeInfo>();
			lock (SimulatedMachine.Sync)
			{
				SimBuildConfig(flags, paths, modes);
			}
			numPathArrayElements = (UInt32)paths.Count;
			numModeInfoArrayElements = (UInt32)modes.Count;
			return WinError.Success;
		}

		/// <summary>
		/// The topology pointer is ignored, so nothing is written through it even with the
		/// database-current flag, where Windows fills it in.
		/// </summary>
		public static WinError QueryDisplayConfig(QueryDisplayFlags flags, ref UInt32 numPathArrayElements, DCPathInfo[] pathInfoArray, ref UInt32 numModeInfoArrayElements, DCModeInfo[] modeInfoArray, IntPtr currentTopologyId)
		{
			DCTopologyId topologyId;
			return QueryDisplayConfig(flags, ref numPathArrayElements, pathInfoArray, ref numModeInfoArrayElements, modeInfoArray, out topologyId);
		}

		public static WinError QueryDisplayConfig(QueryDisplayFlags flags, ref UInt32 numPathArrayElements, DCPathInfo[] pathInfoArray, ref UInt32 numModeInfoArrayElements, DCModeInfo[] modeInfoArray, out DCTopologyId currentTopologyId)
		{
			currentTopologyId = DCTopologyId.None;
			if (pathInfoArray == null || modeInfoArray == null)
				return WinError.InvalidParameter;
			var paths = new List<DCPathInfo>();
			var modes = new List<DCModeInfo>();
			lock (SimulatedMachine.Sync)
			{
				SimBuildConfig(flags, paths, modes);
				if (flags.HasFlag(QueryDisplayFlags.DatabaseCurrent))
				{
					var active = SimulatedMachine.Connected.Where(m => m.Active).ToList();
					if (active.Count == 1)
						currentTopologyId = active[0].Internal ? DCTopologyId.Internal : DCTopologyId.External;
					else if (active.Count > 1)
						currentTopologyId = active.Select(m => m.Source).Distinct().Count() == 1 ? DCTopologyId.Clone : DCTopologyId.Extend;
				}
			}
			// Arrays too small for the configuration give InvalidParameter in this stub, whereas
			// Windows answers ERROR_INSUFFICIENT_BUFFER in that case.
			if (paths.Count > numPathArrayElements || paths.Count > pathInfoArray.Length || modes.Count > numModeInfoArrayElements || modes.Count > modeInfoArray.Length)
				return WinError.InvalidParameter;
			paths.CopyTo(pathInfoArray);
			modes.CopyTo(modeInfoArray);
			numPathArrayElements = (UInt32)paths.Count;
			numModeInfoArrayElements = (UInt32)modes.Count;
			return WinError.Success;
		}

		public static WinError SetDisplayConfig(UInt32 numPathArrayElements, DCPathInfo[] pathArray, UInt32 numModeInfoArrayElements, DCModeInfo[] modeInfoArray, SdcFlags flags)
		{
			if (!flags.HasFlag(SdcFlags.Apply) && !flags.HasFlag(SdcFlags.Validate))
				return WinError.InvalidParameter;
			// Without supplied paths or a supplied topology this stub answers NotSupported, so the
			// internal, clone, extend and external topologies that Windows applies from flags
			// alone with null arrays cannot be set here.
			if (!flags.HasFlag(SdcFlags.UseSuppliedDisplayConfig) && !flags.HasFlag(SdcFlags.TopologySupplied))
				return WinError.NotSupported;
			if (pathArray == null || numPathArrayElements == 0 || numPathArrayElements > pathArray.Length)
				return WinError.InvalidParameter;
			UInt32 modeCount = modeInfoArray == null ? 0 : Math.Min(numModeInfoArrayElements, (UInt32)modeInfoArray.Length);
			bool allowChanges = flags.HasFlag(SdcFlags.AllowChanges);
			bool changed;
			lock (SimulatedMachine.Sync)
			{
				var next = SimulatedMachine.Connected.ToDictionary(m => m.Uid, m => m.Copy());
				var seen = new HashSet<Int32>();
				// Source key -> (size and position) of the members placed on that source.
				var sources = new Dictionary<Int64, DCSourceMode?>();
				var members = new List<Tuple<SimMonitor, Int64, UInt32, bool>>();
				for (Int32 i = 0; i < numPathArrayElements; i++)
				{
					DCPathInfo path = pathArray[i];
					SimMonitor m;
					if (!SimulatedMachine.IsAdapter(path.targetInfo.adapterId.LowPart, path.targetInfo.adapterId.HighPart) ||
						!next.TryGetValue((Int32)(path.targetInfo.id & 0xFFFFFF), out m) || !seen.Add(m.Uid))
						return WinError.InvalidParameter;
					bool packed = flags.HasFlag(SdcFlags.VirtualModeAware) && path.flags.HasFlag(DCPathInfoFlags.DCPathSupportVirtualMode);
					UInt32 sourceIndex = packed ? (path.sourceInfo.sourceModeIdx == 0xFFFF ? InvalidIndex : path.sourceInfo.sourceModeIdx) : path.sourceInfo.modeInfoIdx;
					UInt32 targetIndex = packed ? (path.targetInfo.targetModeIdx == 0xFFFF ? InvalidIndex : path.targetInfo.targetModeIdx) : path.targetInfo.modeInfoIdx;
					// A mode index is either unset or names a mode of the matching kind.
					if ((sourceIndex != InvalidIndex && (sourceIndex >= modeCount || modeInfoArray[sourceIndex].infoType != DCModeInfoType.Source)) ||
						(targetIndex != InvalidIndex && (targetIndex >= modeCount || modeInfoArray[targetIndex].infoType != DCModeInfoType.Target)))
						return WinError.InvalidParameter;
					if (!path.flags.HasFlag(DCPathInfoFlags.DCPathActive))
					{
						m.Active = false;
						continue;
					}
					// Sources given as "invalid" are joined by clone group.
					Int64 sourceKey = path.sourceInfo.id == InvalidIndex && packed ? 0x100000000L + path.sourceInfo.cloneGroupId : path.sourceInfo.id;
					DCSourceMode? sourceMode = null;
					if (sourceIndex != InvalidIndex)
						sourceMode = modeInfoArray[sourceIndex].sourceMode;
					DCSourceMode? known;
					if (!sources.TryGetValue(sourceKey, out known) || !known.HasValue)
						sources[sourceKey] = sourceMode;
					UInt32 refreshRate = path.targetInfo.refreshRate.GetHz();
					bool interlaced = path.targetInfo.scanLineOrdering == DCScanLineOrdering.Interlaced;
					if (targetIndex != InvalidIndex)
					{
						DCVideoSignalInfo signal = modeInfoArray[targetIndex].targetMode.targetVideoSignalInfo;
						refreshRate = signal.vSyncFreq.GetHz();
						interlaced = signal.ScanLineOrdering == DCScanLineOrdering.Interlaced;
					}
					if (path.targetInfo.rotation < DCRotation.Identity || path.targetInfo.rotation > DCRotation.Rotate270 || path.targetInfo.scaling == DCScaling.Unspecified)
						return WinError.InvalidParameter;
					m.Rotation = (Int32)path.targetInfo.rotation;
					if (path.targetInfo.scaling != DCScaling.Preferred)
						m.Scaling = (Int32)path.targetInfo.scaling;
					members.Add(Tuple.Create(m, sourceKey, refreshRate, interlaced));
				}
				if (members.Count == 0)
					return WinError.InvalidParameter;
				// Targets left out of the supplied configuration are switched off.
				foreach (SimMonitor m in next.Values.Where(x => !seen.Contains(x.Uid)))
					m.Active = false;
				Int32 rightEdge = members.Where(x => x.Item1.Active).Select(x => x.Item1.X + x.Item1.DesktopWidth).DefaultIfEmpty(0).Max();
				// Given source ids are kept; a clone group takes the source of its first member (the
				// primary comes first, and a group without a source mode takes its desktop).
				var ordered = members.OrderBy(x => x.Item1.Primary ? 0 : 1).ToList();
				var sourceIds = members.Where(x => x.Item2 < 0x100000000L).Select(x => x.Item2).Distinct().ToDictionary(x => x, x => (Int32)x);
				foreach (var member in ordered.Where(x => !sourceIds.ContainsKey(x.Item2)))
				{
					Int32 id = member.Item1.Source;
					while (sourceIds.ContainsValue(id))
						id = Enumerable.Range(0, 16).First(x => !sourceIds.ContainsValue(x));
					sourceIds[member.Item2] = id;
				}
				foreach (var member in ordered)
				{
					SimMonitor m = member.Item1;
					DCSourceMode? sourceMode = sources[member.Item2];
					Int32 width, height;
					if (sourceMode.HasValue)
					{
						bool portrait = m.Rotation == 2 || m.Rotation == 4;
						width = portrait ? sourceMode.Value.height : sourceMode.Value.width;
						height = portrait ? sourceMode.Value.width : sourceMode.Value.height;
						m.X = sourceMode.Value.position.x;
						m.Y = sourceMode.Value.position.y;
					}
					else if (m.Active)
					{
						width = m.Current.Width;
						height = m.Current.Height;
						sources[member.Item2] = new DCSourceMode { width = m.DesktopWidth, height = m.DesktopHeight, position = new DCPoint { x = m.X, y = m.Y } };
					}
					else
					{
						// A newly switched-on target without a source mode gets its preferred mode,
						// right of the desktop.
						width = m.Modes[0].Width;
						height = m.Modes[0].Height;
						m.X = rightEdge;
						m.Y = 0;
						sources[member.Item2] = new DCSourceMode { width = width, height = height, position = new DCPoint { x = m.X, y = 0 } };
					}
					UInt32 refreshRate = member.Item3 != 0 ? member.Item3 : (UInt32)m.Current.RefreshRate;
					var sizes = m.Modes.Where(x => x.Width == width && x.Height == height).ToList();
					if (sizes.Count == 0 && sourceMode.HasValue)
					{
						// A rotation change alone keeps the landscape source size: the size of the
						// source is turned with the target, as the OS does.
						sizes = m.Modes.Where(x => x.Width == height && x.Height == width).ToList();
					}
					SimMode mode = sizes.FirstOrDefault(x => x.RefreshRate == refreshRate && x.Interlaced == member.Item4);
					if (mode == null && allowChanges)
						mode = sizes.FirstOrDefault(x => x.RefreshRate == refreshRate) ?? sizes.FirstOrDefault();
					if (mode == null)
						return WinError.InvalidParameter;
					m.Current = mode.Copy();
					m.Active = true;
					m.Source = sourceIds[member.Item2];
				}
				var activeMonitors = next.Values.Where(x => x.Active).ToList();
				SimMonitor primary = activeMonitors.FirstOrDefault(x => x.X == 0 && x.Y == 0);
				if (primary == null)
				{
					// As the OS does, the desktop is moved so that a source sits at the origin.
					primary = activeMonitors.FirstOrDefault(x => SimulatedMachine.Monitors.Any(o => o.Uid == x.Uid && o.Primary)) ?? activeMonitors[0];
					Int32 dx = primary.X, dy = primary.Y;
					activeMonitors.ForEach(x => { x.X -= dx; x.Y -= dy; });
				}
				foreach (SimMonitor m in next.Values)
					m.Primary = m.Active && m.X == 0 && m.Y == 0;
				if (!flags.HasFlag(SdcFlags.Apply))
					return WinError.Success;
				changed = false;
				foreach (SimMonitor m in SimulatedMachine.Connected)
				{
					SimMonitor n = next[m.Uid];
					changed |= m.Active != n.Active || m.Source != n.Source || m.X != n.X || m.Y != n.Y || m.Rotation != n.Rotation || m.Scaling != n.Scaling || !m.Current.Same(n.Current) || m.Primary != n.Primary;
					m.Active = n.Active; m.Source = n.Source; m.X = n.X; m.Y = n.Y; m.Rotation = n.Rotation; m.Scaling = n.Scaling; m.Current = n.Current; m.Primary = n.Primary;
				}
			}
			if (changed)
				SimulatedMachine.RaiseDisplayChanged();
			return WinError.Success;
		}

		private static SimMonitor SimTarget(DCDeviceInfoHeader header)
		{
			if (!SimulatedMachine.IsAdapter(header.adapterId.LowPart, header.adapterId.HighPart))
				return null;
			return SimulatedMachine.ByUid(header.id);
		}

		/// <summary>
		/// The header's type and size are not checked in this stub; Windows answers
		/// ERROR_INVALID_PARAMETER when the size does not match the request.
		/// </summary>
		public static WinError DisplayConfigGetDeviceInfo(ref DCTargetDeviceName deviceName)
		{
			SimMonitor m = SimTarget(deviceName.header);
			if (m == null)
				return WinError.InvalidParameter;
			deviceName.flags = (String.IsNullOrEmpty(m.FriendlyName) ? 0u : 1u) | 4u;
			deviceName.outputTechnology = (DCVideoOutputTechnology)m.Connector;
			deviceName.edidManufactureId = (UInt16)(m.Edid[8] << 8 | m.Edid[9]);
			deviceName.edidProductCodeId = (UInt16)(m.Edid[10] | m.Edid[11] << 8);
			deviceName.connectorInstance = (UInt32)SimulatedMachine.Monitors.Where(x => x.Connector == m.Connector).ToList().IndexOf(m) + 1;
			deviceName.monitorFriendlyDeviceName = m.FriendlyName ?? String.Empty;
			deviceName.monitorDevicePath = m.DevicePath;
			return WinError.Success;
		}

		public static WinError DisplayConfigGetDeviceInfo(ref DCSourceDeviceName deviceName)
		{
			if (!SimulatedMachine.IsAdapter(deviceName.header.adapterId.LowPart, deviceName.header.adapterId.HighPart) || deviceName.header.id >= 16)
				return WinError.InvalidParameter;
			deviceName.viewGdiDeviceName = @"\\.\DISPLAY" + (deviceName.header.id + 1);
			return WinError.Success;
		}

		public static WinError DisplayConfigGetDeviceInfo(ref DCAdapterName adapterName)
		{
			if (!SimulatedMachine.IsAdapter(adapterName.header.adapterId.LowPart, adapterName.header.adapterId.HighPart))
				return WinError.InvalidParameter;
			adapterName.AdapterDevicePath = SimulatedMachine.AdapterDevicePath;
			return WinError.Success;
		}

		public static WinError DisplayConfigGetDeviceInfo(ref DCTargetPreferredMode preferredMode)
		{
			SimMonitor m = SimTarget(preferredMode.header);
			if (m == null)
				return WinError.InvalidParameter;
			preferredMode.Width = m.Modes[0].Width;
			preferredMode.Height = m.Modes[0].Height;
			preferredMode.TargetMode.targetVideoSignalInfo = SimSignal(m.Modes[0]);
			return WinError.Success;
		}

		public static WinError DisplayConfigGetDeviceInfo(ref DCTargetBaseType baseType)
		{
			SimMonitor m = SimTarget(baseType.header);
			if (m == null)
				return WinError.InvalidParameter;
			baseType.OutputTechnology = (DCVideoOutputTechnology)m.Connector;
			return WinError.Success;
		}

		/// <summary>
		/// The cb field of the record is neither read nor checked here, though Windows requires it
		/// to be set to the record's size before the call.
		/// </summary>
		public static bool EnumDisplayDevices(String lpDevice, Int32 iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, UInt32 dwFlags)
		{
			lock (SimulatedMachine.Sync)
			{
				if (String.IsNullOrEmpty(lpDevice))
				{
					// One GDI source per connected monitor.
					if (iDevNum < 0 || iDevNum >= SimulatedMachine.Connected.Count())
						return false;
					String name = @"\\.\DISPLAY" + (iDevNum + 1);
					SimMonitor m = SimulatedMachine.ByDeviceName(name);
					lpDisplayDevice.DeviceName = name;
					lpDisplayDevice.DeviceString = SimulatedMachine.AdapterName;
					lpDisplayDevice.StateFlags = (m != null ? 0x1u : 0u) | (m != null && m.Primary ? 0x4u : 0u);
					String[] parts = SimulatedMachine.AdapterDevicePath.Substring(4).Split('#');
					lpDisplayDevice.DeviceID = parts[0] + @"\" + parts[1];
					lpDisplayDevice.DeviceKey = @"\Registry\Machine\System\CurrentControlSet\Control\Video\{5B45201D-F2F2-4F3B-85BB-30FF1F953599}\" + iDevNum.ToString("0000");
					return true;
				}
				var monitors = SimulatedMachine.Connected.Where(x => x.Active && String.Equals(x.DeviceName, lpDevice, StringComparison.OrdinalIgnoreCase)).ToList();
				if (iDevNum < 0 || iDevNum >= monitors.Count)
					return false;
				SimMonitor monitor = monitors[iDevNum];
				lpDisplayDevice.DeviceName = lpDevice + @"\Monitor" + iDevNum;
				lpDisplayDevice.DeviceString = String.IsNullOrEmpty(monitor.FriendlyName) ? "Generic PnP Monitor" : monitor.FriendlyName;
				lpDisplayDevice.StateFlags = 0x3;
				lpDisplayDevice.DeviceID = (dwFlags & 1) != 0 ? monitor.DevicePath : @"MONITOR\" + monitor.PnpId + @"\{4d36e96e-e325-11ce-bfc1-08002be10318}\" + monitor.Uid.ToString("0000");
				lpDisplayDevice.DeviceKey = @"\Registry\Machine\System\CurrentControlSet\Control\Class\{4d36e96e-e325-11ce-bfc1-08002be10318}\" + monitor.Uid.ToString("0000");
				return true;
			}
		}

		private static void SimFillDevMode(SimMonitor m, SimMode mode, ref DEVMODE devMode)
		{
			bool portrait = m.Rotation == 2 || m.Rotation == 4;
			devMode.dmDeviceName = m.DeviceName;
			devMode.dmFields = (UInt32)(DMFields.DM_BITSPERPEL | DMFields.DM_PELSWIDTH | DMFields.DM_PELSHEIGHT | DMFields.DM_DISPLAYFLAGS |
				DMFields.DM_DISPLAYFREQUENCY | DMFields.DM_POSITION | DMFields.DM_DISPLAYORIENTATION | DMFields.DM_DISPLAYFIXEDOUTPUT);
			devMode.dmBitsPerPel = 32;
			devMode.dmPelsWidth = portrait ? mode.Height : mode.Width;
			devMode.dmPelsHeight = portrait ? mode.Width : mode.Height;
			// GDI gives the frame rate of an interlaced mode (1080i60 -> 30).
			devMode.dmDisplayFrequency = (UInt32)(mode.Interlaced ? mode.RefreshRate / 2 : mode.RefreshRate);
			devMode.dmDisplayFlags = mode.Interlaced ? DMFlags.DM_INTERLACED : 0;
			devMode.dmDisplayOrientation = (DMOrientation)(m.Rotation - 1);
			devMode.dmPosition.x = m.X;
			devMode.dmPosition.y = m.Y;
			devMode.dmDisplayFixedOutput = (UInt32)(m.Scaling == 2 ? DisplayFixedOutput.Center : m.Scaling == 3 ? DisplayFixedOutput.Stretch : DisplayFixedOutput.Default);
		}

		public static Int32 EnumDisplaySettings(String deviceName, Int32 modeNum, ref DEVMODE devMode)
		{
			lock (SimulatedMachine.Sync)
			{
				SimMonitor m = deviceName == null ? SimulatedMachine.Connected.FirstOrDefault(x => x.Primary) : SimulatedMachine.ByDeviceName(deviceName);
				if (m == null)
					return 0;
				// Registry settings answer the current mode in this stub; Windows gives the mode
				// stored in the registry, which can differ from the one in use.
				if (modeNum == (Int32)ENUM_DISPLAY_SETTINGS_MODE.ENUM_CURRENT_SETTINGS || modeNum == (Int32)ENUM_DISPLAY_SETTINGS_MODE.ENUM_REGISTRY_SETTINGS)
					SimFillDevMode(m, m.Current, ref devMode);
				else if (modeNum >= 0 && modeNum < m.Modes.Count)
					SimFillDevMode(m, m.Modes[modeNum], ref devMode);
				else
					return 0;
				return 1;
			}
		}

		public static Int32 ChangeDisplaySettingsEx(String deviceName, ref DEVMODE devMode, IntPtr hwnd, CDSFlags dwflags, IntPtr lParam)
		{
			bool changed;
			lock (SimulatedMachine.Sync)
			{
				SimMonitor m = deviceName == null ? SimulatedMachine.Connected.FirstOrDefault(x => x.Primary) : SimulatedMachine.ByDeviceName(deviceName);
				if (m == null)
					return DISP_CHANGE_BADPARAM;
				// dmBitsPerPel is never read, so any colour depth is accepted here, where Windows
				// answers DISP_CHANGE_BADMODE for a depth the display does not offer.
				DMFields fields = (DMFields)devMode.dmFields;
				Int32 rotation = fields.HasFlag(DMFields.DM_DISPLAYORIENTATION) ? (Int32)devMode.dmDisplayOrientation + 1 : m.Rotation;
				bool portrait = rotation == 2 || rotation == 4;
				Int32 width = fields.HasFlag(DMFields.DM_PELSWIDTH) ? devMode.dmPelsWidth : m.DesktopWidth;
				Int32 height = fields.HasFlag(DMFields.DM_PELSHEIGHT) ? devMode.dmPelsHeight : m.DesktopHeight;
				if (portrait)
				{
					Int32 temp = width;
					width = height;
					height = temp;
				}
				bool interlaced = fields.HasFlag(DMFields.DM_DISPLAYFLAGS) ? devMode.dmDisplayFlags.HasFlag(DMFlags.DM_INTERLACED) : m.Current.Interlaced;
				Int32 refreshRate = fields.HasFlag(DMFields.DM_DISPLAYFREQUENCY) ? (Int32)devMode.dmDisplayFrequency * (interlaced ? 2 : 1) : m.Current.RefreshRate;
				var sizes = m.Modes.Where(x => x.Width == width && x.Height == height).ToList();
				SimMode mode = sizes.FirstOrDefault(x => x.RefreshRate == refreshRate && x.Interlaced == interlaced) ?? (fields.HasFlag(DMFields.DM_DISPLAYFREQUENCY) ? null : sizes.FirstOrDefault());
				if (mode == null || rotation < 1 || rotation > 4)
					return DISP_CHANGE_BADMODE;
				// CDS_TEST is the only flag read: any other call applies at once, while Windows
				// with CDS_NORESET only stores the settings without applying them.
				if (dwflags.HasFlag(CDSFlags.CDS_TEST))
					return DISP_CHANGE_SUCCESSFUL;
				changed = !m.Current.Same(mode) || m.Rotation != rotation;
				m.Current = mode.Copy();
				m.Rotation = rotation;
				if (fields.HasFlag(DMFields.DM_POSITION))
				{
					changed |= m.X != devMode.dmPosition.x || m.Y != devMode.dmPosition.y;
					m.X = devMode.dmPosition.x;
					m.Y = devMode.dmPosition.y;
				}
			}
			if (changed)
				SimulatedMachine.RaiseDisplayChanged();
			return DISP_CHANGE_SUCCESSFUL;
		}
	}
}
