/*
 * Finds every display target through the Windows display configuration API and keeps one
 * DisplayAdapter entry per supported target in a shared static list. It also changes modes,
 * refresh rates, rotation, scaling, the primary display, clone and extend layouts, and whether a
 * display is active. EnumDisplayDevicesAsync must run first, because it rebuilds _availablePaths
 * and _displayAdapters, and most public setters turn a UID string into a target through that list.
 * Each setter reads the live configuration with GetDisplayConfig, finds the target's entry with
 * GetPathIndex, edits the path and mode arrays in place, and applies the whole arrays with one
 * SetDisplayConfig call. Driver mode tables and escape calls supply exact timings and custom
 * scaling only for adapters whose intelAdapter flag is set. Failures are logged and reported as
 * DispModeError or NTStatus values.
 */
using MIVOVEX.ML.BackgroundSysTray.SystemInformationHandler;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using IXROREL.CommonLibrary.Model.Display;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
	public static partial class DisplayManager
	{
		public const UInt32 DCInvalidPathModeIndex = 0xffffffff;
		/// <summary>
		/// The 0xffff values mark the 16-bit source, target and desktop mode index fields that
		/// virtual-mode-aware paths use as unset. DCCloneDisplays and SetIntermediateModeSet write
		/// them so that SetDisplayConfig builds those modes itself. PrepareDesktopImageInfo skips
		/// any path whose desktop index holds this value.
		/// </summary>
		public const UInt16 DCInvalidTargetModeIndex = 0xffff;
		public const UInt16 DCInvalidDesktopImageIndex = 0xffff;
		public const UInt16 DCInvalidSourceModeIndex = 0xffff;
		public const UInt16 DCInvalidCloneGroupId = 0xffff;
		/// <summary>
		/// Written into sourceInfo.id of every path being joined into a clone, so no existing
		/// source id is carried into the new shared source.
		/// </summary>
		public const UInt32 DCInvalidSrcTargetID = 0xffffffff;
		/// <summary>
		/// Returned by GetPathIndex and GetPrimayDisplayPathIndex when no path matches. Callers
		/// compare against it before they index the path array.
		/// </summary>
		public const Int32 InvalidPathIndex = -1;
		/// <summary>
		/// Returned by IsDisplayIDValid, GetPrimaryDisplayID and GetDisplayUID when a UID cannot be
		/// resolved. Enumeration then falls back to the raw target id.
		/// </summary>
		public const Int32 InvalidDisplayID = -1;
		public const UInt32 InvalidModeIndex = 0xffffffff;
		/// <summary>
		/// Smallest width and height that ValidResolution and CheckCustomModeParameters accept. OS
		/// modes below either limit are dropped from mode tables.
		/// </summary>
		public const Int32 MIN_WIDTH_SUPPORTED = 800;
		public const Int32 MIN_HEIGHT_SUPPORTED = 600;
		/// <summary>
		/// Refresh-rate bounds for custom modes. MIN_RR also heads the list of nominal rates that
		/// GetRefreshRateType recognises.
		/// </summary>
		public const Int32 MIN_RR = 24;
		public const Int32 MAX_RR = 240;
		/// <summary>
		/// One entry per supported target, rebuilt by EnumDisplayDevicesAsync and sorted by
		/// priorityOrder, then displayUID. Every lookup by UID reads it, so it reflects the
		/// topology as of the last enumeration.
		/// </summary>
		private static List<DisplayAdapter> _displayAdapters = new List<DisplayAdapter>();
		/// <summary>
		/// One path per target, active paths first, filled by DCQueryAvailableTargets.
		/// SetCurrentModeParameters, GetTargetInfo and GetPathInfo read this cache instead of
		/// querying the OS again.
		/// </summary>
		public static List<DCPathInfo> _availablePaths = new List<DCPathInfo>();

		/// <summary>
		/// Get the list of Display Adapters supported on this system along with adapter details
		/// </summary>
		public static List<DisplayAdapter> DisplayAdaptersList
		{
			// Hands out the current list object. Enumeration replaces it with a new list, so a
			// reference held across an enumeration keeps the old entries.
			get
			{
				return _displayAdapters;
			}
		}

		/// <summary>
		/// Enumerate Display Devices in Async manner
		/// </summary>
		public static async Task EnumAllDisplayDevices(bool overwrite)
		{
			// Runs the synchronous enumeration on a thread-pool thread so the awaiting caller is
			// not blocked. overwrite is passed through to the colour feature setup.
			await Task.Run(() => EnumDisplayDevicesAsync(overwrite));
		}

		/// <summary>
		/// Enumerate Display Devices and initialize the required settings
		/// </summary>
		public static void EnumDisplayDevicesAsync(bool overwrite)
		{
			// Runs synchronously on the calling thread in four stages. It queries the available
			// targets, builds one entry per supported target with its modes and scaling, sets
			// operation modes and places inactive displays, then reconciles driver custom scaling
			// and sorts. An exception in any stage skips the rest and leaves the list as far as it
			// got.
			try
			{
				DisplayAdapter displayAdapter = new DisplayAdapter();
				bool bInactiveFound = false;
				ModeValidationType ModeValidation = ModeValidationType.CheckMinSize;
				// Inactive targets have no source to name them, so they get sequential placeholder
				// GDI names: the first is \\.\DISABLED1, the next \\.\DISABLED2.
				Int32 DisabledCount = 1;  //  Initial count
				bool bIntelAdapter = false;
				// The list is cleared before the query, so a failed query leaves it empty rather
				// than holding stale entries.
				_displayAdapters.Clear();
				DCQueryAvailableTargets();
				foreach (DCPathInfo pathInfo in _availablePaths)
				{
					//	Check for a valid Graphics path
					displayAdapter = new DisplayAdapter();
					DCAdapterName adapterInfo = DCGetAdapterName(pathInfo.targetInfo);
					// Only adapters accepted by IsDisplaySupported enter the list. Rejected
					// targets are logged in the else branch and get no entry.
					if (IsDisplaySupported(adapterInfo.AdapterDevicePath, ref bIntelAdapter))
					{
						displayAdapter.intelAdapter = bIntelAdapter;
						if (displayAdapter.intelAdapter)
						{//	Get Gen Supported on the platform
							displayAdapter.GenCore = PlatformCapability.GetCoreFamily();
						}
						DCTargetDeviceName targetInfo = DCGetTargetDeviceInfo(pathInfo.targetInfo);
						displayAdapter.deviceIndex = targetInfo.connectorInstance;
						displayAdapter.pathInfo = pathInfo;
						displayAdapter.targetID = (Int32)pathInfo.targetInfo.id;
						displayAdapter.monitorType = pathInfo.targetInfo.outputTechnology;
						// Embedded panel output types are folded into Internal, so
						// GetPriorityOrder and the UI treat every built-in panel alike.
						if ((displayAdapter.monitorType == DCVideoOutputTechnology.Internal) ||
							(displayAdapter.monitorType == DCVideoOutputTechnology.Displayport_Embedded) ||
							(displayAdapter.monitorType == DCVideoOutputTechnology.Udi_Embedded))
						{
							displayAdapter.monitorType = DCVideoOutputTechnology.Internal;
						}
						displayAdapter.moitorName = GetMonitorName(displayAdapter.pathInfo.targetInfo);
						// Reset for each target, because the previous iteration may have widened
						// it to include the driver checks.
						ModeValidation = ModeValidationType.CheckMinSize;
						displayAdapter.Miracast = IsWirelessDisplay(adapterInfo.AdapterDevicePath);
						if (!displayAdapter.Miracast)
						{//	Miracast will not have these parameters set
							displayAdapter.HWVendorID = GetVendorID(adapterInfo.AdapterDevicePath);
							displayAdapter.HWDeviceID = GetDeviceID(adapterInfo.AdapterDevicePath);
							displayAdapter.HWRevisionID = GetRevisionID(adapterInfo.AdapterDevicePath);
							// Only flagged adapters get a driver mode table. They alone get the
							// driver-support and custom-mode checks in ValidResolution; other
							// adapters are filtered by minimum size only.
							if (displayAdapter.intelAdapter)
							{
								ModeValidation = ModeValidationType.CheckMinSize | ModeValidationType.CheckDriverSupport | ModeValidationType.CheckCustomMode;
							}
						}
						// GetDisplayUID reads the digits after "UID" in the monitor device path.
						// This value, not the target id, is the key that every public setter takes
						// as its displayUID string.
						displayAdapter.displayUID = GetDisplayUID(targetInfo.monitorDevicePath);
						if (displayAdapter.displayUID == InvalidDisplayID)
						{
							displayAdapter.displayUID = (Int32)pathInfo.targetInfo.id;   // For devices that do not implement UID in their deviceid fallback to id.
						}
						displayAdapter.OptimalMode = GetTargetPreferredMode(displayAdapter.pathInfo.targetInfo);
						displayAdapter.OSDeviceName = GetSourceName(pathInfo.sourceInfo);
						displayAdapter.priorityOrder = GetPriorityOrder(displayAdapter.monitorType, displayAdapter.intelAdapter, displayAdapter.Miracast);
						displayAdapter.Removable = false;
						// Only active paths have a source mode. Modes, current mode, scaling and
						// position are therefore read for active paths alone; inactive ones get
						// placeholder names here and positions later in
						// CalcluateDisplayCordinates.
						if (pathInfo.flags.HasFlag(DCPathInfoFlags.DCPathActive))
						{
							if (displayAdapter.intelAdapter)
							{
								// The driver table must be filled before EnumDisplayModes and
								// GetScalingOption run, because both consult it. For non-flagged
								// adapters driverModes keeps its default value.
								displayAdapter.driverModes = new DriverModeTable();
								QueryDriverModeTable(displayAdapter.displayUID, ref displayAdapter.driverModes);
								displayAdapter.displayColor = DisplayColor.InitDisplayColorFeatures(displayAdapter.displayUID, displayAdapter.monitorType, overwrite);
								displayAdapter.monitorFeatures = DisplayConnector.InitConnectorFeatures(displayAdapter.displayUID, displayAdapter.monitorType);
							}
							displayAdapter.ModeTable = EnumDisplayModes(displayAdapter.OSDeviceName, displayAdapter.displayUID, ModeValidation, displayAdapter.driverModes);
							displayAdapter.CurrentMode = GetTargetCurrentMode(displayAdapter.targetID);
							// Centered, stretched and aspect-ratio scaling are offered for every
							// mode. Identity and custom scaling are added below only when the
							// driver table allows them for this exact mode.
							displayAdapter.CurrentMode.SupportedScaling = ScalingType.Centered |
																	ScalingType.Stretched |
																	ScalingType.AspectRatio;
							if (displayAdapter.intelAdapter)
							{
								// GetScalingOption returns the compensation bits of the matching
								// driver mode. It returns 0 when nothing matches, which leaves
								// only the three basic options.
								var supportedScaling = (ScalingType)(GetScalingOption(displayAdapter.driverModes, 
									(Int16)displayAdapter.CurrentMode.Width, 
									(Int16)displayAdapter.CurrentMode.Height, 
									(Int16)displayAdapter.CurrentMode.RefreshRate, 
									displayAdapter.CurrentMode.PortraitMode));
								//	See if identity scaling is supported for the resolution
								if (supportedScaling.HasFlag(ScalingType.Identity) && displayAdapter.CurrentMode.Interlaced == false)
								{
									displayAdapter.CurrentMode.SupportedScaling |= ScalingType.Identity;
								}
								//	See if custom scaling is supported for the resolution
								if (supportedScaling.HasFlag(ScalingType.CustomScaling) && displayAdapter.CurrentMode.Interlaced == false)
								{
									displayAdapter.CurrentMode.SupportedScaling |= ScalingType.CustomScaling;
								}
								// The GDI mode is read only so that ValidateCurrentMode can
								// compare refresh rates. ValidateCurrentMode may also append the
								// current mode to ModeTable when the driver does not list it.
								DisplayMode legacyMode = GetCurrentMode(displayAdapter.OSDeviceName, displayAdapter.targetID);
								ValidateCurrentMode(displayAdapter.driverModes, ref displayAdapter.CurrentMode, legacyMode, ref displayAdapter.ModeTable);
							}
							// A stored scaling that this mode cannot do, such as Identity on an
							// interlaced mode, is replaced by aspect-ratio scaling. The entry
							// therefore does not report an unavailable choice.
							if (!IsScalingSupported(displayAdapter.CurrentMode.SupportedScaling, displayAdapter.CurrentMode.Scaling))
							{
								displayAdapter.CurrentMode.Scaling = DCScaling.Aspect_Ratio_Centered_Max;
							}
							displayAdapter.xPos = displayAdapter.CurrentMode.xPosition;
							displayAdapter.yPos = displayAdapter.CurrentMode.yPosition;
							// The adapter whose source sits at the desktop origin is treated as
							// primary. Clone members that share the origin source are all marked,
							// and with no adapter at (0,0) none is marked.
							if ((displayAdapter.xPos == 0) && (displayAdapter.yPos == 0))
							{
								displayAdapter.Primary = true;
							}
							displayAdapter.Active = true;
						}
						else
						{
							displayAdapter.OSDeviceName = "\\\\.\\DISABLED" + DisabledCount.ToString(CultureInfo.InvariantCulture);
							DisabledCount++;
							displayAdapter.Active = false;
							bInactiveFound = true;
						}
						// Entries are kept only when the UID is not -1. After the fallback above,
						// that happens only when the target id itself casts to -1.
						if (displayAdapter.displayUID != InvalidDisplayID)
						{
							_displayAdapters.Add(displayAdapter);
						}
					}
					else
					{
						// Unsupported targets are only logged, with their preferred size, name and
						// adapter path, which helps explain a display missing from the list.
						DisplayMode displayMode = GetTargetPreferredMode(pathInfo.targetInfo);
						LoggingServices.Instance.WriteLine<SystrayAppContext>("Display Device not supported:  Width: " + displayMode.Width.ToString() + " Height: " + displayMode.Height.ToString() + " Name: " + GetMonitorName(pathInfo.targetInfo) + " Device: " + adapterInfo.AdapterDevicePath, LogLevel.Warning);
					}
				}
				// Operation modes need every entry's Active flag and path, so this step runs after
				// the loop. It may also swap widths and heights in the mode table of a rotated
				// clone child.
				SetDisplayOperationMode();
				// Placing inactive displays needs the final position and width of every active
				// one, so this step also waits until all entries exist.
				if (bInactiveFound)
				{
					CalcluateDisplayCordinates();
				}
				// Edits are made on an array copy and the list is rebuilt from it, so assignments
				// to fields of each element land in the stored entries.
				DisplayAdapter[] adapters = _displayAdapters.ToArray();
				for (var i = 0; i < adapters.Count(); i++)
				{
					if (adapters[i].intelAdapter)
					{
						// The driver's custom scaling state overrides the stored scaling. When it
						// is enabled and the current mode supports it, the entry records
						// CustomScaling. Otherwise the driver setting is turned off and
						// aspect-ratio scaling is recorded instead.
						CustomScaling customScaling = GetCustomScaling(adapters[i].displayUID.ToString(CultureInfo.InvariantCulture));
						if (customScaling.bEnabled)
						{
							if (adapters[i].CurrentMode.SupportedScaling.HasFlag(ScalingType.CustomScaling))
							{
								adapters[i].CurrentMode.Scaling = DCScaling.CustomScaling;
							}
							else
							{
								DCDisableCustomScaling(adapters[i].displayUID);
								adapters[i].CurrentMode.Scaling = DCScaling.Aspect_Ratio_Centered_Max;
							}
						}
					}
				}
				_displayAdapters = adapters.ToList();
				// Ascending priority puts non-flagged adapters first at 0. Then come built-in,
				// HD15, DVI, external DisplayPort and HDMI, then everything else, including
				// wireless, at 10000; ties fall back to UID. Example: a flagged HDMI display with
				// UID 5 and a flagged built-in panel with UID 9 list as 9, then 5.
				_displayAdapters = _displayAdapters.OrderBy(o => o.priorityOrder).ThenBy(o => o.displayUID).ToList();               
				DumpDisplayInfomation();
			}
			catch (Exception ex)
			{
				// Any failure leaves _displayAdapters in whatever state the loop had reached.
				// Callers see fewer or unsorted entries rather than an exception.
				LoggingServices.Instance.WriteLine<SystrayAppContext>("EnumDisplayDevicesAsync:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
		}

		/// <summary>
		/// Doubles the rate reported for an interlaced mode, so 30 becomes 60. The 58 produced from
		/// 29 is turned into 59, the same label GetTargetCurrentMode gives pattern-matched 60 Hz
		/// timings.
		/// </summary>
		public static Int32 CalculateInterlacedRR(Int32 refreshRate)
		{
			refreshRate *= 2;
			if (refreshRate == 58)
			{
				refreshRate = 59;
			}
			return refreshRate;
		}

		/// <summary>
		/// Lists the OS modes for a GDI device name, keeps those that ValidResolution accepts, and
		/// then hands the list to DisplayCustomMode for driver custom modes. ValidResolution resets
		/// bCustom for every mode before CreateDisplayMode receives it. An exception stops the scan
		/// and returns the modes gathered so far.
		/// </summary>
		public static List<DisplayMode> EnumDisplayModes(String deviceName, Int32 displayUID, ModeValidationType modeValidation, DriverModeTable driverModes)
		{
			Boolean bCustom = false;
			List<DisplayMode> modes = new List<DisplayMode>();
			List<DEVMODE> devModes = GetDeviceModes(deviceName);
			try
			{
				foreach (var mode in devModes)
				{
					Int32 refreshRate = (Int32)mode.dmDisplayFrequency;
					// Interlaced rates are doubled before validation, so the driver table lookup
					// uses the same rate that CreateDisplayMode stores.
					if (mode.dmDisplayFlags == DMFlags.DM_INTERLACED)
					{
						refreshRate = CalculateInterlacedRR(refreshRate);
					}
					if (ValidResolution(displayUID, mode.dmPelsWidth, mode.dmPelsHeight, mode.dmDisplayOrientation,
						refreshRate, driverModes, modeValidation, ref bCustom) == true)
					{
						modes.Add(CreateDisplayMode(deviceName, displayUID, mode, bCustom, driverModes));
					}
				}
				DisplayCustomMode.AddCustomModeToModeTable(deviceName, displayUID, driverModes, ref modes);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("EnumDisplayModes:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return modes;
		}

		/// <summary>
		/// Builds a numbered text list with one line per adapter in priority order, for example "1:
		/// Built-in" then "2: Monitor*". Entries from adapters without the intelAdapter flag end
		/// with an asterisk. If nothing has been enumerated yet, a full synchronous enumeration
		/// runs first.
		/// </summary>
		public static String GetMonitorNameString(String localizedBuiltInName)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string monitorInfo = string.Empty;
			Int32 i = 0;
			try
			{
				if (_displayAdapters.Count == 0)
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("GetMonitorNameString: Adapter Enumeration needed first.", LogLevel.Warning);
					EnumDisplayDevicesAsync(true);
				}
				// OrderBy is stable, so re-sorting by priority alone keeps the UID order set
				// during enumeration. The sorted list replaces the shared one.
				_displayAdapters = _displayAdapters.OrderBy(o => o.priorityOrder).ToList();
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (!adapter.intelAdapter)
					{
						// "Built-In Display" is the exact placeholder GetMonitorName stores for
						// unnamed embedded panels, so only that value is swapped for the localized
						// text.
						monitorInfo = adapter.moitorName.Equals("Built-In Display", StringComparison.Ordinal) ? localizedBuiltInName + "*" : adapter.moitorName + "*";
					}
					else
					{
						monitorInfo = adapter.moitorName.Equals("Built-In Display", StringComparison.Ordinal) ? localizedBuiltInName : adapter.moitorName;
					}
					i++;
					stringBuilder.AppendLine(string.Format("{0}: {1}", i, monitorInfo));
					monitorInfo = string.Empty;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetMonitorNameString:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Returns the primary adapter's current mode as text. The string is empty when no adapter
		/// is marked primary or the list is empty.
		/// </summary>
		public static String GetCurrentMode()
		{
			string dispMode = string.Empty;
			try
			{
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (adapter.Primary)
					{
						DisplayMode currentMode = adapter.CurrentMode;
						dispMode = currentMode.ToString();
						break;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetCurrentMode:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return dispMode;
		}

		/// <summary>
		/// Overloaded to return the target state
		/// </summary>
		public static DisplayMode GetCurrentMode(Int32 targetID)
		{
			// Matches the raw target id, not the UID. An unknown id returns a freshly constructed
			// DisplayMode.
			DisplayMode displayMode = new DisplayMode();
			try
			{
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (adapter.targetID == targetID)
					{
						displayMode = adapter.CurrentMode;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetCurrentMode (targetID):" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return displayMode;
		}

		/// <summary>
		/// Compares the argument with displayUID. A miss returns a new DisplayAdapter, so callers
		/// reading CurrentMode from it get default values rather than an exception.
		/// </summary>
		public static DisplayAdapter GetDisplayAdapter(Int32 targetID)
		{
			DisplayAdapter displayAdapter = new DisplayAdapter();
			try
			{
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (targetID == adapter.displayUID)
					{
						displayAdapter = adapter;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDisplayAdapter:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return displayAdapter;
		}

		/// <summary>
		/// Returns the parsed UID when an enumerated adapter has it, otherwise -1. For example,
		/// "12" with an adapter of UID 12 returns 12. A non-numeric string makes Int32.Parse throw,
		/// which is logged and also gives -1.
		/// </summary>
		public static Int32 IsDisplayIDValid(String displayUID)
		{
			try
			{
				Int32 i32DisplayIndex = Int32.Parse(displayUID, CultureInfo.InvariantCulture);
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (i32DisplayIndex == adapter.displayUID)
					{
						return i32DisplayIndex;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("IsDisplayIDValid. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return InvalidDisplayID;
		}

		/// <summary>
		/// Maps a UID string to the adapter's GDI source name, which is a DISABLED placeholder for
		/// inactive targets. Unknown or non-numeric UIDs give an empty string.
		/// </summary>
		public static String GetOSDeviceName(String displayUID)
		{
			try
			{
				Int32 i32DisplayIndex = Int32.Parse(displayUID, CultureInfo.InvariantCulture);
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (i32DisplayIndex == adapter.displayUID)
					{
						return adapter.OSDeviceName;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetOSDeviceName. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return string.Empty;
		}

		/// <summary>
		/// Tries the display configuration route first. If that fails, it rewrites the current GDI
		/// mode through SetDisplayMode.
		/// </summary>
		public static DispModeError SetMode(String displayUID, Int32 width, Int32 height)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					// When IsRotatedClone holds, width and height are swapped before they reach
					// the source mode. A request of 1080x1920 therefore writes a 1920x1080 source.
					if (IsRotatedClone(displayID))
					{
						ret = DCSetMode(displayID, height, width);
					}
					else
					{
						ret = DCSetMode(displayID, width, height);
					}
				}
				// The fallback reads the current GDI mode, marks only the width and height fields
				// as changed, and asks for the registry to be updated.
				if (ret != DispModeError.Success)
				{
					String deviceName = GetOSDeviceName(displayUID);
					DEVMODE mode = new DEVMODE();
					if (NativeMethods.EnumDisplaySettings(deviceName, (Int32)ENUM_DISPLAY_SETTINGS_MODE.ENUM_CURRENT_SETTINGS, ref mode) != 0)
					{
						mode.dmPelsWidth = width;
						mode.dmPelsHeight = height;
						mode.dmFields = (UInt32)(DMFields.DM_PELSWIDTH | DMFields.DM_PELSHEIGHT);
						ret = SetDisplayMode(deviceName, mode, CDSFlags.CDS_UPDATEREGISTRY);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetMode. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Function to set display orientation. This function uses display config support from native.
		/// </summary>
		public static DispModeError SetDisplayOrientation(String displayUID, DCRotation dcOrientation)
		{
			// Rotation is changed only on an active path. An inactive or unknown display returns
			// Failed.
			DispModeError ret = DispModeError.Failed;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					ret = DCSetOrientation(displayID, dcOrientation);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetDisplayOrientation. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		public static DispModeError SetScaling(String displayUID, DCScaling scaling)
		{
			// Scaling requests go through DCSetScaling, which first turns off any enabled driver
			// custom scaling.
			DispModeError ret = DispModeError.Failed;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					ret = DCSetScaling(displayID, scaling);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		public static DispModeError SetRefreshRate(String displayUID, Int32 refreshRate, Boolean bInterlaced)
		{
			// The device-name lookup after the change only logs a missing GDI name. It does not
			// alter the result from DCSetRefreshRate.
			DispModeError ret = DispModeError.Failed;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					ret = DCSetRefreshRate(displayID, refreshRate, bInterlaced);
					String deviceName = GetOSDeviceName(displayUID);
					if (String.IsNullOrEmpty(deviceName))
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>("SetRefreshRate. Invalid Display Device.", LogLevel.Error);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetRefreshRate. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		public static int GetPrimaryDisplayID()
		{
			// Returns the first adapter marked primary in list order, or -1 when none is.
			try
			{
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (adapter.Primary)
					{
						return adapter.displayUID;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPrimaryDisplayID. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return InvalidDisplayID;
		}

		public static String GetPrimaryDisplay()
		{
			// Empty when no adapter is marked primary.
			String PrimaryOSDeviceName = String.Empty;
			try
			{
				DisplayAdapter primaryAdapter = new DisplayAdapter();
				if (GetPrimaryAdpater(ref primaryAdapter))
				{
					return primaryAdapter.OSDeviceName;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPrimaryDisplay. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return PrimaryOSDeviceName;
		}

		public static String GetIntelDeviceID()
		{
			// Prefers the first flagged adapter and otherwise the primary one. The result is empty
			// when neither exists or when the found entry has no hardware id, as with wireless
			// entries.
			try
			{
				DisplayAdapter intelAdapter = new DisplayAdapter();
				if (GetIntelAdpater(ref intelAdapter))
				{
					return intelAdapter.HWDeviceID;
				}
				DisplayAdapter primaryAdapter = new DisplayAdapter();
				if (GetPrimaryAdpater(ref primaryAdapter))
				{
					return primaryAdapter.HWDeviceID;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPrimaryDeviceID. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return String.Empty;
		}

		public static String GetIntelVendorID()
		{
			try
			{
				DisplayAdapter intelAdapter = new DisplayAdapter();
				if (GetIntelAdpater(ref intelAdapter))
				{
					return intelAdapter.HWVendorID;
				}
				DisplayAdapter primaryAdapter = new DisplayAdapter();
				if (GetPrimaryAdpater(ref primaryAdapter))
				{
					return primaryAdapter.HWVendorID;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPrimaryVendorID. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return String.Empty;
		}

		public static String GetIntelRevisionID()
		{
			try
			{
				DisplayAdapter intelAdapter = new DisplayAdapter();
				if (GetIntelAdpater(ref intelAdapter))
				{
					return intelAdapter.HWRevisionID;
				}
				DisplayAdapter primaryAdapter = new DisplayAdapter();
				if (GetPrimaryAdpater(ref primaryAdapter))
				{
					return primaryAdapter.HWRevisionID;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPrimaryRevisionID. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return String.Empty;
		}

		public static DisplayResultPayload SetPrimaryDisplay(String displayUID)
		{
			// The DispModeError code is returned as an integer in the payload. An unknown UID
			// leaves it at Failed.
			DisplayResultPayload resultPayload = new DisplayResultPayload();
			DispModeError ret = DispModeError.Failed;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					ret = DCSetPrimaryDisplay(displayID);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetPrimaryDisplay. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			resultPayload.Result = (Int32)ret;
			return resultPayload;
		}

		public static DisplayResultPayload CloneDisplays(String displayUID, String srcDisplayID = null)
		{
			// With no source given, the current primary becomes the clone source. An unknown
			// target UID returns Failed without touching the configuration.
			DisplayResultPayload resultPayload = new DisplayResultPayload();
			DispModeError ret = DispModeError.Failed;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					Int32 srcID = -1;
					if (srcDisplayID == null)
					{
						srcID = GetPrimaryDisplayID();
					}
					else
					{
						srcID = IsDisplayIDValid(srcDisplayID);
					}
					ret = DCCloneDisplays(displayID, srcID);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("CloneDisplays. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			resultPayload.Result = (Int32)ret;
			return resultPayload;
		}

		public static DisplayResultPayload ExtendDisplay(String displayUID)
		{
			// An unknown UID returns Failed. Otherwise DCExtendDisplay either activates the
			// display or gives it its own source.
			DisplayResultPayload resultPayload = new DisplayResultPayload();
			DispModeError ret = DispModeError.Failed;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					ret = DCExtendDisplay(displayID);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("ExtendDisplay. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			resultPayload.Result = (Int32)ret;
			return resultPayload;
		}

		public static DisplayResultPayload ApplyNewPositions(List<DisplaySetNewPosition> newPositions)
		{
			// Applies all requested positions in one configuration change and reports its
			// DispModeError code in the payload.
			DisplayResultPayload resultPayload = new DisplayResultPayload();
			DispModeError ret = DispModeError.Failed;
			try
			{
				ret = DCApplyNewPositions(newPositions);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("ApplyNewPositions. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			resultPayload.Result = (Int32)ret;
			return resultPayload;
		}

		public static DisplayResultPayload DetectDisplays()
		{
			// Success here means "changed": the driver reported a display count that differs from
			// the number of flagged adapters in the list. For example, 2 listed and 3 detected
			// gives true. A failed escape call reports no change, and the caller then decides
			// whether to enumerate again.
			DisplayResultPayload resultPayload = new DisplayResultPayload();
			Boolean bChanged = false;
			UInt32 displaysDetected = 0;
			try
			{
				EscapeCall escapeCall = EscapeCall.GetEscapeInterface();
				NativeMethods.NTStatus ntstatus = escapeCall.DetectDisplays(ref displaysDetected);
				if (ntstatus == NativeMethods.NTStatus.Success)
				{
					IEnumerable<DisplayAdapter> displayAdapters = _displayAdapters.Where(x => x.intelAdapter);
					if (displayAdapters.Count() != displaysDetected)
					{
						bChanged = true;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DetectDisplays. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			resultPayload.Success = bChanged;
			return resultPayload;
		}

		public static DisplayResultPayload ToggleDisplayPower(String displayUID)
		{
			// Toggles by path activation. An active display's path is removed; an inactive one is
			// reattached as an extended desktop to the right of the others. The choice uses the
			// cached Active flag, so the list must be current.
			DisplayResultPayload resultPayload = new DisplayResultPayload();
			DispModeError ret = DispModeError.Failed;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					foreach (DisplayAdapter adapter in _displayAdapters)
					{
						if (adapter.displayUID == displayID)
						{
							if (adapter.Active)
							{
								ret = DeActivateDisplay(displayID);
							}
							else
							{
								ret = ActivateDisplay(displayID, DCTopologyId.Extend);
							}
							break;
						}
					}
				}
				if (ret != DispModeError.Success)
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("ToggleDisplayPower: Display Power on/off failure due to display not found.", LogLevel.Error);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("ToggleDisplayPower. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			resultPayload.Result = (Int32)ret;
			return resultPayload;
		}

		public static DispModeError SetAdaptiveSync(String displayUID, Boolean bEnable)
		{
			// Returns BadParam both for an unknown UID and for a failed escape call. Only Success
			// shows that the driver accepted the change.
			DispModeError ret = DispModeError.BadParam;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					EscapeCall escapeCall = EscapeCall.GetEscapeInterface();
					NativeMethods.NTStatus ntstatus = escapeCall.SetAdaptiveSync(displayID, bEnable);
					if (ntstatus == NativeMethods.NTStatus.Success)
					{
						return DispModeError.Success;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetAdaptiveSync. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		public static DispModeError SetAdaptiveSyncLowFPS(String displayUID, Boolean bEnable)
		{
			// Same result rules as SetAdaptiveSync: BadParam for an unknown UID or a failed escape
			// call, Success only on driver success.
			DispModeError ret = DispModeError.BadParam;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					EscapeCall escapeCall = EscapeCall.GetEscapeInterface();
					NativeMethods.NTStatus ntstatus = escapeCall.SetAdaptiveSyncLowFPS(displayID, bEnable);
					if (ntstatus == NativeMethods.NTStatus.Success)
					{
						return DispModeError.Success;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetAdaptiveSyncLowFPS. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		public static DispModeError SetAdaptiveSyncHighFPS(String displayUID, Boolean bEnable)
		{
			// Same result rules as SetAdaptiveSync: BadParam for an unknown UID or a failed escape
			// call, Success only on driver success.
			DispModeError ret = DispModeError.BadParam;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					EscapeCall escapeCall = EscapeCall.GetEscapeInterface();
					NativeMethods.NTStatus ntstatus = escapeCall.SetAdaptiveSyncHighFPS(displayID, bEnable);
					if (ntstatus == NativeMethods.NTStatus.Success)
					{
						return DispModeError.Success;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetAdaptiveSyncHighFPS. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		public static NativeMethods.NTStatus SetDisplayProcessing(String displayUID, ITContent itContent)
		{
			// NotSupported is also the result for an unknown UID.
			NativeMethods.NTStatus ntstatus = NativeMethods.NTStatus.NotSupported;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					ntstatus = DisplayConnector.SetDisplayProcessing(displayID, itContent);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetDisplayProcessing. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ntstatus;
		}

		public static NativeMethods.NTStatus SetQuantizationRange(String displayUID, QRange qRange)
		{
			// NotSupported is also the result for an unknown UID.
			NativeMethods.NTStatus ntstatus = NativeMethods.NTStatus.NotSupported;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					ntstatus = DisplayConnector.SetQuantizationRange(displayID, qRange);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetQuantizationRange. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ntstatus;
		}

		public static NativeMethods.NTStatus SetAspectRatio(String displayUID, AspectRatioFlags ratio)
		{
			// NotSupported is also the result for an unknown UID.
			NativeMethods.NTStatus ntstatus = NativeMethods.NTStatus.NotSupported;
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					ntstatus = DisplayConnector.SetAspectRatio(displayID, ratio);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetAspectRatio. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}

			return ntstatus;
		}

		public static NativeMethods.NTStatus SetCustomScaling(String displayUID, UInt32 xScale, UInt32 yScale)
		{
			// Percentages above 100 on either axis are rejected before any lookup, while 0 to 100
			// pass. An unknown UID also returns InvalidParameters. NotSupported stays the result
			// when GetEscapeInterface returns null.
			NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.NotSupported;
			if ((xScale > 100) || (yScale > 100))
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetCustomScaling: Invalid Parameters.", LogLevel.Error);
				return NativeMethods.NTStatus.InvalidParameters;
			}
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					EscapeCall escape = EscapeCall.GetEscapeInterface();
					if (escape != null)
					{
						CustomScaling customScaling = new CustomScaling();
						customScaling.displayID = displayID;
						customScaling.customScalingX = xScale;
						customScaling.customScalingY = yScale;
						ntStatus = escape.SetCustomScaling(customScaling, ScalingOps.SetCustomScaling);
					}
				}
				else
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("SetCustomScaling: Invalid Parameters.", LogLevel.Error);
					return NativeMethods.NTStatus.InvalidParameters;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetCustomScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ntStatus;
		}

		public static CustomScaling GetCustomScaling(String displayUID)
		{
			// Returns a freshly constructed CustomScaling when the UID is unknown or no escape
			// interface is available. Callers read bEnabled and bSupported from it.
			CustomScaling customScaling = new CustomScaling();
			try
			{
				Int32 displayID = IsDisplayIDValid(displayUID);
				if (displayID != InvalidDisplayID)
				{
					EscapeCall escape = EscapeCall.GetEscapeInterface();
					if (escape != null)
					{
						customScaling = escape.GetCustomScaling(displayID);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetCustomScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return customScaling;
		}

		public static Boolean IsIntelAdapter(Int32 displayID)
		{
			// Returns false both for unknown ids and for adapters without the flag.
			try
			{
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (adapter.displayUID == displayID)
					{
						return adapter.intelAdapter;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("IsIntelAdapter. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return false;
		}
		#region 
		/// <summary>
		/// Set the Intermediate mode set for predictable topology sequence 
		/// </summary>
		private static void SetIntermediateModeSet(LUID adapterId, Int32 targetID)
		{
			// Builds a single active path on source 0 for the target, with every mode index unset
			// and preferred scaling, and applies it as a supplied topology. If that is refused,
			// the same path is sent again, asking the OS to complete the supplied configuration
			// and save it to the database. The result of the retry is not checked.
			SdcFlags flags = SdcFlags.TopologySupplied | SdcFlags.Apply | SdcFlags.VirtualModeAware;
			DCPathInfo[] pathInfo = new DCPathInfo[1];
			pathInfo[0].sourceInfo.id = 0;
			pathInfo[0].sourceInfo.cloneGroupId = 0;
			pathInfo[0].sourceInfo.adapterId = adapterId;
			pathInfo[0].sourceInfo.sourceModeIdx = DCInvalidSourceModeIndex;
			pathInfo[0].targetInfo.adapterId = adapterId;
			pathInfo[0].targetInfo.desktopModeIdx = DCInvalidDesktopImageIndex;
			pathInfo[0].targetInfo.targetModeIdx = DCInvalidTargetModeIndex;
			pathInfo[0].targetInfo.id = (UInt32)targetID;
			pathInfo[0].targetInfo.outputTechnology = DCVideoOutputTechnology.HD15;
			pathInfo[0].targetInfo.refreshRate.numerator = 0;
			pathInfo[0].targetInfo.refreshRate.denominator = 0;
			pathInfo[0].targetInfo.scanLineOrdering = DCScanLineOrdering.Unspecified;
			pathInfo[0].targetInfo.rotation = DCRotation.Identity;
			pathInfo[0].targetInfo.scaling = DCScaling.Preferred;
			pathInfo[0].flags = DCPathInfoFlags.DCPathActive;
			NativeMethods.WinError ret = NativeMethods.SetDisplayConfig(1, pathInfo, 0, null, flags);
			if (ret != NativeMethods.WinError.Success)
			{
				flags &= ~SdcFlags.TopologySupplied;
				flags |= SdcFlags.UseSuppliedDisplayConfig;
				flags |= SdcFlags.SaveToDatabase;
				ret = NativeMethods.SetDisplayConfig(1, pathInfo, 0, null, flags);
			}
		}

		/// <summary>
		/// Get the timing parameters from driver modetable
		/// </summary>
		private static DCVideoSignalInfo? GetTimingData(Int32 displayID, Int32 width, Int32 height, Int32 refreshRate)
		{
			// Scans the driver table of the adapter with this UID for an exact match on source
			// width, height and refresh rate. The first match ends the search: its timing is
			// returned if it has one, otherwise null. Non-flagged adapters, invalid tables and
			// misses all give null.
			DisplayAdapter adapter = GetDisplayAdapter(displayID);
			if (adapter.driverModes.validModes && adapter.intelAdapter)
			{
				foreach (DriverModeInfo driverMode in adapter.driverModes.ModeTable)
				{
					if ((driverMode.usSourceX == width) && (driverMode.usSourceY == height) && (driverMode.usRefreshRate == refreshRate))
					{
						if (driverMode.bHasTimingInfo)
						{
							return driverMode.timingInfo;
						}
						return null;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Get the Refresh Rate Type 59 Hz or 60 Hz active
		/// </summary>
		private static RefreshRateType GetRefreshRateType(DCVideoSignalInfo videoSignalInfo)
		{
			// Classifies a target timing by comparing its pixel clock with htotal × vtotal ×
			// nominal rate. Only nominal rates of 24, 30, 60 and 100 are recognised; any other
			// whole-hertz value from GetHz returns NotSupported. An interlaced signal has its
			// clock doubled first.
			UInt64 currentClock = videoSignalInfo.pixelRate;
			UInt32 htotal = videoSignalInfo.totalSize.cx;
			UInt32 vtotal = videoSignalInfo.totalSize.cy;
			Boolean bInterlaced = videoSignalInfo.ScanLineOrdering == DCScanLineOrdering.Interlaced ? true : false;
			UInt32 RR = videoSignalInfo.vSyncFreq.GetHz();
			Byte[] validRR = new Byte[] { MIN_RR, 30, 60, 100 };
			UInt32 minRR;
			UInt32 maxRR;
			UInt32 index;
			Boolean bFound = false;

			UInt64 requiredClock = currentClock;
			if (bInterlaced)
			{
				requiredClock *= 2;
			}
			for (index = 0; index < validRR.Count(); index++)
			{
				if (validRR[index] == RR)
				{
					bFound = true;
					break;
				}
			}
			if (!bFound)
			{
				return RefreshRateType.NotSupported;
			}

			// The window is ±5 parts in 10000 of the nominal rate, kept in integers by scaling
			// both sides by 10000. For 2200 × 1125 at 60 Hz the bounds are 1,484,257,500,000 and
			// 1,485,742,500,000. A clock of 148,500,000 scales to 1,485,000,000,000, inside the
			// window, giving TrueRefresh.
			minRR = (UInt32)(validRR[index] * (10000 - 5));
			maxRR = (UInt32)(validRR[index] * (10000 + 5));
			requiredClock *= 10000;

			UInt64 MinClock = ((UInt64)htotal) * ((UInt64)vtotal) * ((UInt64)minRR);
			UInt64 MaxClock = ((UInt64)htotal) * ((UInt64)vtotal) * ((UInt64)maxRR);

			if ((requiredClock >= MinClock) && (requiredClock <= MaxClock))
			{
				return RefreshRateType.TrueRefresh;
			}
			else
			{
				// A clock that misses is raised by 1001/1000 and tested again. A clock of
				// 148,351,648 scales to 1,483,516,480,000, below the window, but becomes
				// 1,484,999,996,480 after the raise, giving PatternMatch. Callers then look up and
				// report the rate one lower, 59 instead of 60.
				UInt64 calcVal = (requiredClock * 1001 / 1000);

				if ((calcVal >= MinClock) && (calcVal <= MaxClock))
				{
					return RefreshRateType.PatternMatch;
				}
				return RefreshRateType.NotSupported;
			}
		}
		#endregion

		/// <summary>
		/// Turns off any enabled driver custom scaling before applying the new type, and in that
		/// case forces NoOptimization for the call that follows. CustomScaling goes to the escape
		/// route, Identity to DCSetMDSScaling, and every other type to DCSetVirtualModeScaling,
		/// which shapes a desktop image region.
		/// </summary>
		public static DispModeError DCSetScaling(Int32 displayID, DCScaling scaling, Boolean bNoOptimization = false)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				CustomScaling customScaling = GetCustomScaling(displayID.ToString(CultureInfo.InvariantCulture));
				if (customScaling.bEnabled)
				{
					DCDisableCustomScaling(displayID);
					bNoOptimization = true;
				}
				if (scaling == DCScaling.CustomScaling)
				{
					ret = DCSetCustomScaling(displayID);
				}
				else if (scaling == DCScaling.Identity)
				{
					ret = DCSetMDSScaling(displayID, bNoOptimization);
				}
				else
				{
					ret = DCSetVirtualModeScaling(displayID, scaling, bNoOptimization);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetScaling: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Switches every flagged adapter that has an active path to aspect-ratio scaling and
		/// applies all paths together in one SetDisplayConfig call. A display currently at Identity
		/// gets the driver's timing for its preferred mode, so its target runs at the preferred
		/// size while the source is fitted inside. Adapters without an active path keep their
		/// configuration.
		/// </summary>
		public static void SetMARForPixelScaling()
		{
			try
			{
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					foreach (DisplayAdapter adapter in DisplayAdaptersList)
					{
						if (adapter.intelAdapter)
						{
							DCScaling scaling = DCScaling.Aspect_Ratio_Centered_Max;
							Int32 displayID = adapter.displayUID;
							Int32 pathIndex = GetPathIndex(displayID, pathInfo);
							if (pathIndex != InvalidPathIndex)
							{
								DCScaling currentScaling = DCGetScaling(displayID);
								// The virtual-mode-aware query fills the 16-bit sourceModeIdx and
								// targetModeIdx fields, so those are read here instead of
								// modeInfoIdx.
								Int32 sourceIndex = pathInfo[pathIndex].sourceInfo.sourceModeIdx;
								Int32 targetIndex = pathInfo[pathIndex].targetInfo.targetModeIdx;
								Int32 height = modeInfo[sourceIndex].sourceMode.height;
								Int32 width = modeInfo[sourceIndex].sourceMode.width;
								DisplayMode preferredMode = GetTargetPreferredMode(pathInfo[pathIndex].targetInfo);
								Int32 refreshRate = (Int32)modeInfo[targetIndex].targetMode.targetVideoSignalInfo.vSyncFreq.GetHz();
								DCVideoSignalInfo? timingInfo = GetTimingData(displayID, preferredMode.Width, preferredMode.Height, refreshRate);
								if (timingInfo.HasValue)
								{
									if (currentScaling == DCScaling.Identity)
									{
										DCScanLineOrdering scanLineOrdering = modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering;
										modeInfo[targetIndex].targetMode.targetVideoSignalInfo = timingInfo.Value;
										// The driver timing replaces the whole signal info,
										// including its scan line ordering, so the previous
										// ordering is put back afterwards.
										modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanLineOrdering;
									}
									width = preferredMode.Width;
									height = preferredMode.Height;
								}
								// The current source size becomes the clip and the chosen size
								// becomes the path source size, so the desktop image maps the
								// source onto that whole area.
								PrepareDesktopImageInfo(pathInfo[pathIndex], ref modeInfo, modeInfo[sourceIndex].sourceMode.width, modeInfo[sourceIndex].sourceMode.height, width, height, scaling);
								pathInfo[pathIndex].targetInfo.scaling = scaling;
							}
						}
					}
					SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.NoOptimization | SdcFlags.SaveToDatabase | SdcFlags.VirtualModeAware;
					status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
					if (status != NativeMethods.WinError.Success)
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>("SetMARForPixelScaling(). couln't apply SDC", LogLevel.Error);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetMARForPixelScaling(). Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
		}

		/// <summary>
		/// Applies centered, stretched or aspect-ratio scaling by shaping the desktop image region
		/// inside the target mode. The target moves to the driver's timing for the preferred mode
		/// when one exists. Otherwise the current source size is kept as the path size if the
		/// driver lists it, and the preferred size is used only when neither is listed. Returns
		/// Success only when SetDisplayConfig accepts the result.
		/// </summary>
		private static DispModeError DCSetVirtualModeScaling(Int32 displayID, DCScaling scaling, Boolean bNoOptimization = false)
		{
			DispModeError ret = DispModeError.Failed;
			QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
			DCPathInfo[] pathInfo = new DCPathInfo[1];
			DCModeInfo[] modeInfo = new DCModeInfo[1];
			NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
			if (status == NativeMethods.WinError.Success)
			{
				Int32 pathIndex = GetPathIndex(displayID, pathInfo);
				if (pathIndex != InvalidPathIndex)
				{
					SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.VirtualModeAware;
					Int32 sourceIndex = pathInfo[pathIndex].sourceInfo.sourceModeIdx;
					Int32 targetIndex = pathInfo[pathIndex].targetInfo.targetModeIdx;
					Int32 height = modeInfo[sourceIndex].sourceMode.height;
					Int32 width = modeInfo[sourceIndex].sourceMode.width;
					DisplayMode preferredMode = GetTargetPreferredMode(pathInfo[pathIndex].targetInfo);
					Int32 refreshRate = (Int32)modeInfo[targetIndex].targetMode.targetVideoSignalInfo.vSyncFreq.GetHz();
					// A timing that GetRefreshRateType classes as pattern-matched is looked up one
					// hertz lower, 60 becoming 59, to find its driver entry.
					RefreshRateType refreshRateType = GetRefreshRateType(modeInfo[targetIndex].targetMode.targetVideoSignalInfo);
					if (refreshRateType == RefreshRateType.PatternMatch)
					{
						refreshRate = refreshRate - 1;
					}
					DCVideoSignalInfo? timingInfo = GetTimingData(displayID, preferredMode.Width, preferredMode.Height, refreshRate);
					if (timingInfo.HasValue)
					{
						// Both active dimensions must differ from the preferred mode to force the
						// timing swap. A target already at the preferred width or height keeps its
						// timing unless no optimization was requested.
						if (modeInfo[targetIndex].targetMode.targetVideoSignalInfo.activeSize.cx != preferredMode.Width && modeInfo[targetIndex].targetMode.targetVideoSignalInfo.activeSize.cy != preferredMode.Height)
						{
							bNoOptimization = true;
						}
						if (bNoOptimization)
						{
							DCScanLineOrdering scanLineOrdering = modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering;
							modeInfo[targetIndex].targetMode.targetVideoSignalInfo = timingInfo.Value;
							modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanLineOrdering;
							flags |= SdcFlags.NoOptimization;
						}
						width = preferredMode.Width;
						height = preferredMode.Height;
					}
					else
					{
						timingInfo = GetTimingData(displayID, width, height, refreshRate);
						if (!timingInfo.HasValue)
						{
							width = preferredMode.Width;
							height = preferredMode.Height;
						}
					}
					// The source's own width and height form the clip, and the width and height
					// chosen above form the path source size that the region is fitted into.
					PrepareDesktopImageInfo(pathInfo[pathIndex], ref modeInfo, modeInfo[sourceIndex].sourceMode.width, modeInfo[sourceIndex].sourceMode.height, width, height, scaling);
					if (bNoOptimization)
					{
						flags |= SdcFlags.NoOptimization;
					}
					pathInfo[pathIndex].targetInfo.scaling = scaling;
					status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
					if (status == NativeMethods.WinError.Success)
					{
						ret = DispModeError.Success;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Reads the driver's current custom scaling record and sends it back with the requested
		/// operation, so the stored percentages go with it. Only an NTStatus of Success maps to
		/// Success.
		/// </summary>
		private static DispModeError SetCustomScalingOps(Int32 displayID, ScalingOps scalingOps)
		{
			DispModeError ret = DispModeError.Failed;
			NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.CommandFailed;
			EscapeCall escape = EscapeCall.GetEscapeInterface();
			if (escape != null)
			{
				CustomScaling customScaling = escape.GetCustomScaling(displayID);
				ntStatus = escape.SetCustomScaling(customScaling, scalingOps);
			}
			if (ntStatus == NativeMethods.NTStatus.Success)
			{
				ret = DispModeError.Success;
			}
			return ret;
		}

		/// <summary>
		/// Resets both percentages to 100 before the disable operation, so the record that
		/// SetCustomScalingOps reads and sends carries 100 on both axes. The status of the reset is
		/// ignored; only the result of the disable is returned.
		/// </summary>
		private static DispModeError DCDisableCustomScaling(Int32 displayID)
		{
			EscapeCall escape = EscapeCall.GetEscapeInterface();
			if (escape != null)
			{
				CustomScaling customScaling = new CustomScaling();
				customScaling = escape.GetCustomScaling(displayID);
				customScaling.customScalingX = 100;
				customScaling.customScalingY = 100;
				escape.SetCustomScaling(customScaling, ScalingOps.SetCustomScaling);
			}
			return SetCustomScalingOps(displayID, ScalingOps.DisableCustomScaling);
		}

		/// <summary>
		/// Enables custom scaling in the driver first and ignores that status. It then marks the
		/// active path as custom-scaled and reapplies the configuration with NoOptimization. The
		/// result reflects only the SetDisplayConfig call.
		/// </summary>
		private static DispModeError DCSetCustomScaling(Int32 displayID)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				SetCustomScalingOps(displayID, ScalingOps.EnableCustomScaling);
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					Int32 pathIndex = GetPathIndex(displayID, pathInfo);
					if (pathIndex != InvalidPathIndex)
					{
						pathInfo[pathIndex].targetInfo.scaling = DCScaling.CustomScaling;
						SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.NoOptimization | SdcFlags.SaveToDatabase;
						status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
						if (status == NativeMethods.WinError.Success)
						{
							ret = DispModeError.Success;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetCustomScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Sets Identity scaling by giving the target a driver timing whose active size matches
		/// what is shown. The lookup tries the current source size at the current rate, then the
		/// preferred mode. If neither is in the driver table, the target mode index is cleared and
		/// AllowChanges lets the OS choose a mode.
		/// </summary>
		private static DispModeError DCSetMDSScaling(Int32 displayID, Boolean bNoOptimization)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					Int32 pathIndex = GetPathIndex(displayID, pathInfo);
					if (pathIndex != InvalidPathIndex)
					{
						SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;
						if (bNoOptimization)
						{
							flags |= SdcFlags.NoOptimization;
						}
						// The plain active-path query, without virtual mode awareness, uses
						// modeInfoIdx for both the source and the target.
						Int32 sourceIndex = (Int32)pathInfo[pathIndex].sourceInfo.modeInfoIdx;
						Int32 targetIndex = (Int32)pathInfo[pathIndex].targetInfo.modeInfoIdx;
						Int32 height = modeInfo[sourceIndex].sourceMode.height;
						Int32 width = modeInfo[sourceIndex].sourceMode.width;
						Int32 refreshRate = (Int32)modeInfo[targetIndex].targetMode.targetVideoSignalInfo.vSyncFreq.GetHz();
						RefreshRateType refreshRateType = GetRefreshRateType(modeInfo[targetIndex].targetMode.targetVideoSignalInfo);
						if (refreshRateType == RefreshRateType.PatternMatch)
						{
							refreshRate = refreshRate - 1;
						}
						DCScanLineOrdering scanLineOrdering = modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering;
						DCVideoSignalInfo? timingInfo = GetTimingData(displayID, width, height, refreshRate);
						if (timingInfo.HasValue)
						{
							// The timing is replaced only when the target's active size differs
							// from the source. A target that already matches keeps its timing and
							// is applied without forcing NoOptimization.
							if (width != (Int32)modeInfo[targetIndex].targetMode.targetVideoSignalInfo.activeSize.cx || height != (Int32)modeInfo[targetIndex].targetMode.targetVideoSignalInfo.activeSize.cy)
							{
								modeInfo[targetIndex].targetMode.targetVideoSignalInfo = timingInfo.Value;
								modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanLineOrdering;
								flags |= SdcFlags.NoOptimization;
							}
						}
						else
						{
							DisplayMode preferredMode = GetTargetPreferredMode(pathInfo[pathIndex].targetInfo);
							timingInfo = GetTimingData(displayID, preferredMode.Width, preferredMode.Height, refreshRate);
							if (timingInfo.HasValue)
							{
								modeInfo[targetIndex].targetMode.targetVideoSignalInfo = timingInfo.Value;
								modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanLineOrdering;
								flags |= SdcFlags.NoOptimization;
							}
							else
							{
								// UInt32.MaxValue marks this path's target mode as unset.
								pathInfo[pathIndex].targetInfo.modeInfoIdx = UInt32.MaxValue;
								flags |= SdcFlags.AllowChanges;
							}
						}
						pathInfo[pathIndex].targetInfo.scaling = DCScaling.Identity;
						status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
						if (status == NativeMethods.WinError.Success)
						{
							ret = DispModeError.Success;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetMDSScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Fills a path's desktop image mode. width and height are the source size used for the
		/// clip; preferedWidth and preferedHeight are the area the image is placed in. The region
		/// inside that area depends on scaling, which is read from the database when Unspecified.
		/// Paths without a desktop image mode are left untouched, and unknown scaling types are
		/// only logged.
		/// </summary>
		private static void PrepareDesktopImageInfo(DCPathInfo pathInfo, ref DCModeInfo[] modeInfo, Int32 width, Int32 height, Int32 preferedWidth, Int32 preferedHeight, DCScaling scaling = DCScaling.Unspecified)
		{
			try
			{
				UInt32 targetIndex = pathInfo.targetInfo.targetModeIdx;
				UInt32 desktopIndex = pathInfo.targetInfo.desktopModeIdx;
				if (desktopIndex != DCInvalidDesktopImageIndex && modeInfo[desktopIndex].infoType == DCModeInfoType.DesktopImage)
				{
					Int32 preferredWidth = preferedWidth;
					Int32 preferredHeight = preferedHeight;
					if (scaling == DCScaling.Unspecified)
					{
						scaling = DCGetScaling((Int32)pathInfo.targetInfo.id);
					}
					// These defaults make the region equal to the clip at the origin; each scaling
					// branch below overwrites the region.
					modeInfo[desktopIndex].desktopImageInfo.PathSourceSize.x = preferredWidth;
					modeInfo[desktopIndex].desktopImageInfo.PathSourceSize.y = preferredHeight;
					modeInfo[desktopIndex].desktopImageInfo.DesktopImageClip.top = 0;
					modeInfo[desktopIndex].desktopImageInfo.DesktopImageClip.left = 0;
					modeInfo[desktopIndex].desktopImageInfo.DesktopImageClip.bottom = height;
					modeInfo[desktopIndex].desktopImageInfo.DesktopImageClip.right = width;
					modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top = 0;
					modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left = 0;
					modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.bottom = height;
					modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.right = width;
					// Stretched fills the whole area. A 1280x720 source on 1920x1080 gets the
					// region 0,0 to 1920,1080.
					if (scaling == DCScaling.Stretched)
					{
						modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top = 0;
						modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left = 0;
						modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.right = preferredWidth;
						modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.bottom = preferredHeight;
					}
					else if (scaling == DCScaling.Centered)
					{
						// Centered places the source unscaled in the middle. For 1280x720 on
						// 1920x1080 neither size is larger than the area, so the last branch gives
						// left 320, right 1600, top 180, bottom 900. When the source is larger on
						// one axis, that axis gets the full area instead.
						if (preferredWidth < width && preferredHeight < height)
						{
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top = 0;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left = 0;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.right = preferredWidth;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.bottom = preferredHeight;
						}
						else if (preferredHeight < height)
						{
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left = (preferredWidth - width) / 2;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.right = modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left + width;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top = 0;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.bottom = preferredHeight;
						}
						else if (preferredWidth < width)
						{
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left = 0;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.right = preferredWidth;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top = (preferredHeight - height) / 2;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.bottom = modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top + height;
						}
						else
						{
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left = (preferredWidth - width) / 2;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.right = modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left + width;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top = (preferredHeight - height) / 2;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.bottom = modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top + height;
						}
					}
					else if (scaling == DCScaling.Aspect_Ratio_Centered_Max)
					{
						// Aspect-ratio scaling fits the source to whichever axis leaves a gap. For
						// 1280x1024 on 1920x1080, xRatio 1.5 and yRatio 1.0546875 give scaledWidth
						// 1350 and scaledHeight 1536. xGap 615600 beats the negative yGap, so the
						// region becomes left 285, right 1635, top 0, bottom 1080.
						Double xRatio = (Double)preferredWidth / (Double)width;
						Double yRatio = (Double)preferredHeight / (Double)height;
						Double scaledWidth = width * yRatio;
						Double scaledHeight = height * xRatio;
						Double xGap = (preferredWidth - scaledWidth) * preferredHeight;
						Double yGap = preferredWidth * (preferredHeight - scaledHeight);
						if (xGap > yGap)
						{
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left = (Int32)((preferredWidth - scaledWidth) / 2);
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top = 0;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.right = (Int32)(modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left + scaledWidth);
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.bottom = preferredHeight;
						}
						else
						{
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.left = 0;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top = (Int32)((preferredHeight - scaledHeight) / 2);
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.right = preferredWidth;
							modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.bottom = (Int32)(modeInfo[desktopIndex].desktopImageInfo.DesktopImageRegion.top + scaledHeight);
						}
					}
					else if (scaling == DCScaling.Identity)
					{
						// Identity changes the target timing rather than the region. Driver timing
						// for the source size at the current rate replaces it when known, keeping
						// the scan line ordering. Otherwise only the active size is set to the
						// source size.
						Int32 refreshRate = (Int32)modeInfo[targetIndex].targetMode.targetVideoSignalInfo.vSyncFreq.GetHz();
						RefreshRateType refreshRateType = GetRefreshRateType(modeInfo[targetIndex].targetMode.targetVideoSignalInfo);
						if (refreshRateType == RefreshRateType.PatternMatch)
						{
							refreshRate = refreshRate - 1;
						}
						DCVideoSignalInfo? timingInfo = GetTimingData((Int32)pathInfo.targetInfo.id, width, height, refreshRate);
						if (timingInfo.HasValue)
						{
							DCScanLineOrdering scanLineOrdering = modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering;
							modeInfo[targetIndex].targetMode.targetVideoSignalInfo = timingInfo.Value;
							modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanLineOrdering;
						}
						else
						{
							modeInfo[targetIndex].targetMode.targetVideoSignalInfo.activeSize.cx = (UInt32)width;
							modeInfo[targetIndex].targetMode.targetVideoSignalInfo.activeSize.cy = (UInt32)height;
						}
					}
					else
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>("PrepareDesktopImageInfo: Invalid Scaling Option", LogLevel.Error);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("PrepareDesktopImageInfo: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
		}

		/// <summary>
		/// Reports the scaling stored in the display database for the target id. Identity is
		/// returned when the id is not found or the query fails.
		/// </summary>
		private static DCScaling DCGetScaling(Int32 displayID)
		{
			DCScaling scaling = DCScaling.Identity;
			try
			{
				scaling = DCGetDatabaseScaling(displayID);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCGetScaling: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return scaling;
		}

		/// <summary>
		/// Derives scaling from the GDI fixed-output field of the current mode. Center and stretch
		/// map across, any other value gives Identity, and a default or UID-less mode gives
		/// Unspecified.
		/// </summary>
		private static DCScaling GetLegacyScaling(DCPathInfo pathInfo, Int32 targetID)
		{
			DCScaling scaling = DCScaling.Identity;
			String deviceName = GetSourceName(pathInfo.sourceInfo);
			DisplayMode legacyMode = GetCurrentMode(deviceName, targetID);
			if (!legacyMode.Equals(default(DisplayMode)) && legacyMode.DisplayUID > 0)
			{
				if (legacyMode.FixedOutput == DisplayFixedOutput.Center)
				{
					scaling = DCScaling.Centered;
				}
				else if (legacyMode.FixedOutput == DisplayFixedOutput.Stretch)
				{
					scaling = DCScaling.Stretched;
				}
			}
			else
			{
				scaling = DCScaling.Unspecified;
			}
			return scaling;
		}

		/// <summary>
		/// Infers the scaling in use from the active configuration. A path that reports anything
		/// but Identity is returned as it is. A path reporting Identity is checked further by the
		/// shape of its desktop image region, and the database value decides when the shape is
		/// ambiguous.
		/// </summary>
		private static DCScaling DCIdentifyQDCScaling(Int32 displayID)
		{
			DCScaling scaling = DCScaling.Identity;
			NativeMethods.WinError status = NativeMethods.WinError.NotSupported;
			try
			{
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				Int32 pathIndex = 0;
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
				status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					foreach (DCPathInfo path in pathInfo)
					{
						if (path.targetInfo.id == displayID)
						{
							scaling = path.targetInfo.scaling;
							break;
						}
						pathIndex++;
					}
				}
				if (scaling == DCScaling.Identity)
				{
					UInt32 desktopIndex = pathInfo[pathIndex].targetInfo.desktopModeIdx;
					if (desktopIndex != DCInvalidDesktopImageIndex)
					{
						DCDesktopImageInfo imageInfo = modeInfo[desktopIndex].desktopImageInfo;
						UInt32 matches = 0;
						Double regionWidth = imageInfo.DesktopImageRegion.right - imageInfo.DesktopImageRegion.left;
						Double clipWidth = imageInfo.DesktopImageClip.right - imageInfo.DesktopImageClip.left;
						Double regionHeight = imageInfo.DesktopImageRegion.bottom - imageInfo.DesktopImageRegion.top;
						Double clipHeight = imageInfo.DesktopImageClip.bottom - imageInfo.DesktopImageClip.top;
						if (regionHeight == 0 || clipHeight == 0)
						{
							LoggingServices.Instance.WriteLine<SystrayAppContext>("DCGetScaling: Values became 0 which shouldn't have", LogLevel.Error);
							return scaling;
						}
						// Three independent tests can each claim the region: at the origin means
						// stretched, the clip's aspect ratio with one edge on the border means
						// aspect-ratio, and the clip's size means centered. Example: clip
						// 1280x1024 and region 285 to 1635 by 0 to 1080 fail the origin test,
						// share the truncated ratio 12 with top 0, and differ in size, so the
						// single match gives Aspect_Ratio_Centered_Max.
						if (imageInfo.DesktopImageRegion.left == 0 && imageInfo.DesktopImageRegion.top == 0)
						{
							scaling = DCScaling.Stretched;
							matches++;
						}
						// Ratios are compared after multiplying by 10 and truncating, so 1.25 and
						// 1.29 both give 12 and count as the same shape.
						if ((UInt32)(regionWidth / regionHeight * 10) == (UInt32)(clipWidth / clipHeight * 10))
						{
							if (imageInfo.DesktopImageRegion.left == 0 || imageInfo.DesktopImageRegion.top == 0)
							{
								scaling = DCScaling.Aspect_Ratio_Centered_Max;
								matches++;
							}
						}
						if (CheckDiff(clipWidth, regionWidth, 1) && CheckDiff(clipHeight, regionHeight, 1))
						{
							scaling = DCScaling.Centered;
							matches++;
						}
						// With zero or several matches, a path source size equal to the clip's
						// right and bottom gives Identity; otherwise the database value decides.
						if (matches != 1)
						{
							if (imageInfo.PathSourceSize.x == imageInfo.DesktopImageClip.right && imageInfo.PathSourceSize.y == imageInfo.DesktopImageClip.bottom)
							{
								scaling = DCScaling.Identity;
							}
							else
							{
								scaling = DCGetDatabaseScaling(displayID);
							}
						}
					}
					else
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>("DCGetScaling: Values became 0 which shouldn't have", LogLevel.Error);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCGetScaling: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return scaling;
		}

		/// <summary>
		/// Compares doubles by how far apart their bit patterns are, so max_diff counts adjacent
		/// representable values, not an absolute amount. With max_diff 1, 1350.0 against 1350.0 is
		/// true but 1350.0 against 1351.0 is false. Values of opposite sign match only when exactly
		/// equal, which lets +0 and -0 match.
		/// </summary>
		private static Boolean CheckDiff(Double val1, Double val2, Int32 max_diff)
		{
			Int64 bits1 = BitConverter.DoubleToInt64Bits(val1);
			Int64 bits2 = BitConverter.DoubleToInt64Bits(val2);
			if ((bits1 >> 63) != (bits2 >> 63))
			{
				return val1 == val2;
			}
			Int64 diff = Math.Abs(bits1 - bits2);
			return diff <= max_diff;
		}

		/// <summary>
		/// Reads the configuration stored in the display database rather than the active one,
		/// through the topology overload of GetDisplayConfig. Identity is returned when the target
		/// id is absent.
		/// </summary>
		private static DCScaling DCGetDatabaseScaling(Int32 displayID)
		{
			DCScaling scaling = DCScaling.Identity;
			try
			{
				DCTopologyId topologyId = DCTopologyId.None;
				QueryDisplayFlags queryFlags = QueryDisplayFlags.DatabaseCurrent;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo, ref topologyId);
				if (status == NativeMethods.WinError.Success)
				{
					foreach (DCPathInfo path in pathInfo)
					{
						if (path.targetInfo.id == displayID)
						{
							scaling = path.targetInfo.scaling;
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCGetDatabaseScaling: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return scaling;
		}

		/// <summary>
		/// Writes the requested scaling into the active path for the target and reapplies the
		/// configuration. When no path matches, the unchanged configuration is reapplied. A failure
		/// is only logged.
		/// </summary>
		private static void ValidateScaling(Int32 displayID, DCScaling scaling)
		{
			DCPathInfo[] pathInfo = new DCPathInfo[1];
			DCModeInfo[] modeInfo = new DCModeInfo[1];
			QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
			NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
			if (status == NativeMethods.WinError.Success)
			{
				for (Int32 i = 0; i < pathInfo.Count(); i++)
				{
					if (pathInfo[i].targetInfo.id == displayID)
					{
						pathInfo[i].targetInfo.scaling = scaling;
						break;
					}
				}
				SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;
				status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
				if (status != NativeMethods.WinError.Success)
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("ValidateScaling(). couln't apply SDC", LogLevel.Error);
				}
			}
		}

		/// <summary>
		/// Queries in two steps: buffer sizes first, then arrays allocated to those sizes and
		/// filled. When the size query succeeds, the arrays passed in are replaced, so callers'
		/// one-element placeholders are discarded. When it fails, the caller's arrays come back
		/// unchanged with the error status.
		/// </summary>
		public static NativeMethods.WinError GetDisplayConfig(QueryDisplayFlags queryFlags, ref DCPathInfo[] pathInfo, ref DCModeInfo[] modeInfo)
		{
			NativeMethods.WinError status = NativeMethods.WinError.GenericFailure;
			try
			{
				UInt32 pathCount = 0;
				UInt32 modeCount = 0;
				status = NativeMethods.GetDisplayConfigBufferSizes(queryFlags, out pathCount, out modeCount);
				if (status == NativeMethods.WinError.Success)
				{
					pathInfo = new DCPathInfo[pathCount];
					modeInfo = new DCModeInfo[modeCount];
					status = NativeMethods.QueryDisplayConfig(queryFlags, ref pathCount, pathInfo, ref modeCount, modeInfo, IntPtr.Zero);
					if (status != NativeMethods.WinError.Success)
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDisplayConfig: Bad Display config.", LogLevel.Error);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDisplayConfig. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return status;
		}

		/// <summary>
		/// Fills scaling from the database and rotation from the cached path. A mode whose id is
		/// not in _availablePaths is left unchanged.
		/// </summary>
		public static void SetCurrentModeParameters(Int32 displayID, ref DisplayMode mode)
		{
			try
			{
				foreach (DCPathInfo path in _availablePaths)
				{
					if (displayID == path.targetInfo.id)
					{
						mode.Scaling = DCGetScaling(displayID);
						mode.Orientation = path.targetInfo.rotation;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetCurrentModeParameters: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
		}

		public static Boolean GetTargetInfo(Int32 displayID, ref DCPathTargetInfo targetInfo)
		{
			// Searches the cached paths, not a live query, and returns false when the id is
			// absent.
			try
			{
				foreach (DCPathInfo path in _availablePaths)
				{
					if (path.targetInfo.id == displayID)
					{
						targetInfo = path.targetInfo;
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetTargetInfo: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return false;
		}

		/// <summary>
		/// The result is a position in the given array and is valid only for that array. The first
		/// pass matches an available target by raw id. The second compares the UID parsed from each
		/// path's monitor device path, so a UID resolves as well as a raw target id. A null array
		/// is logged and gives -1.
		/// </summary>
		public static Int32 GetPathIndex(Int32 displayID, DCPathInfo[] pathInfo)
		{
			Int32 index = 0;
			try
			{
				if (pathInfo == null)
				{
					LoggingServices.Instance.WriteLine<Int32>("GetPathIndex. Null", LogLevel.Error);
					throw new ArgumentNullException("pathInfo");
				}
				foreach (DCPathInfo path in pathInfo)
				{
					if (path.targetInfo.targetAvailable && displayID == path.targetInfo.id)
					{
						return index;
					}
					index++;
				}
				index = 0;
				foreach (DCPathInfo path in pathInfo)
				{
					DCTargetDeviceName targetDevice = DCGetTargetDeviceInfo(path.targetInfo);
					Int32 displayUID = GetDisplayUID(targetDevice.monitorDevicePath);
					if (displayID == displayUID)
					{
						return index;
					}
					index++;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPathIndex: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return InvalidPathIndex;
		}

		/// <summary>
		/// Returns the topology flags of the current database entry, such as clone or extend, or
		/// None when the query fails.
		/// </summary>
		public static DCTopologyId GetDisplayConnectionMode()
		{
			DCTopologyId topologyId = DCTopologyId.None;
			try
			{
				DCQueryCurrentDatabase(ref topologyId);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDisplayConnectionMode: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return topologyId;
		}

		public static DispModeError SetDummyDriverMode()
		{
			// Reapplies the active configuration unchanged with NoOptimization and SaveToDatabase.
			// Success reflects only whether SetDisplayConfig accepted it.
			DispModeError ret = DispModeError.Failed;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.NoOptimization | SdcFlags.SaveToDatabase;
					status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
					if (status == NativeMethods.WinError.Success)
					{
						ret = DispModeError.Success;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetCustomScaling. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Moves several displays in one SetDisplayConfig call, so all moves take effect together.
		/// Each DisplayName is taken as a UID string, and entries with no active path are skipped.
		/// A null list is logged and reported as Failed.
		/// </summary>
		public static DispModeError DCApplyNewPositions(List<DisplaySetNewPosition> newPositions)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				if (newPositions == null)
				{
					LoggingServices.Instance.WriteLine<DispModeError>("DCApplyNewPositions. Null", LogLevel.Error);
					throw new ArgumentNullException("newPositions");
				}
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					UInt32 pathCount = (UInt32)pathInfo.Count();
					foreach (DisplaySetNewPosition newPosition in newPositions)
					{
						Int32 displayID = IsDisplayIDValid(newPosition.DisplayName);
						Int32 pathIndex = GetPathIndex(displayID, pathInfo);
						if (pathIndex != InvalidPathIndex)
						{
							UInt32 sourceIndex = pathInfo[pathIndex].sourceInfo.modeInfoIdx;
							modeInfo[sourceIndex].sourceMode.position.x = newPosition.XPos;
							modeInfo[sourceIndex].sourceMode.position.y = newPosition.YPos;
						}
					}
					SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;
					status = NativeMethods.SetDisplayConfig(pathCount, pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
					if (status == NativeMethods.WinError.Success)
					{
						ret = DispModeError.Success;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCApplyNewPositions: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		public static DispModeError ForceModeEnumeration()
		{
			// Reapplies every path, active or not, with the ForceModeEnumeration flag. Without
			// SaveToDatabase in the flags, nothing is written to the database.
			DispModeError ret = DispModeError.Failed;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.AllPaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.NoOptimization | SdcFlags.ForceModeEnumeration;
					status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
					if (status == NativeMethods.WinError.Success)
					{
						ret = DispModeError.Success;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("ForceModeEnumeration: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Writes the new size straight into the source mode and lets SetDisplayConfig adjust the
		/// rest under AllowChanges. Width and height are used as given, so SetMode swaps them
		/// beforehand when needed.
		/// </summary>
		public static DispModeError DCSetMode(Int32 deviceID, Int32 width, Int32 height)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					Int32 pathIndex = GetPathIndex(deviceID, pathInfo);
					if (pathIndex != InvalidPathIndex)
					{
						Int32 sourceIndex = (Int32)pathInfo[pathIndex].sourceInfo.modeInfoIdx;
						modeInfo[sourceIndex].sourceMode.height = height;
						modeInfo[sourceIndex].sourceMode.width = width;
						SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges;
						status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
						if (status == NativeMethods.WinError.Success)
						{
							ret = DispModeError.Success;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetMode: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Picks a driver timing for the requested rate, first at the target's active size and then
		/// at the source size. A match is installed whole, with the requested scan line ordering,
		/// and applied with NoOptimization. With no driver timing, the target mode index is cleared
		/// and only the path refresh rate is set, leaving the OS to find a matching mode.
		/// </summary>
		public static DispModeError DCSetRefreshRate(Int32 displayID, Int32 refreshRate, Boolean bInterlaced)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					Int32 pathIndex = GetPathIndex(displayID, pathInfo);
					if (pathIndex != InvalidPathIndex)
					{
						SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;
						Int32 targetIndex = (Int32)pathInfo[pathIndex].targetInfo.modeInfoIdx;
						Int32 width = (Int32)modeInfo[targetIndex].targetMode.targetVideoSignalInfo.activeSize.cx;
						Int32 height = (Int32)modeInfo[targetIndex].targetMode.targetVideoSignalInfo.activeSize.cy;
						DCScanLineOrdering scanLineOrdering = DCScanLineOrdering.Progressive;
						if (bInterlaced)
						{
							scanLineOrdering = DCScanLineOrdering.Interlaced;
						}
						DCVideoSignalInfo? timingInfo = GetTimingData(displayID, width, height, refreshRate);
						if (timingInfo.HasValue)
						{
							DCVideoSignalInfo signalInfo = timingInfo.Value;
							// The path refresh rate is copied from the timing as a fraction, so
							// the path and the mode describe the same rate.
							pathInfo[pathIndex].targetInfo.scanLineOrdering = scanLineOrdering;
							pathInfo[pathIndex].targetInfo.refreshRate.numerator = signalInfo.vSyncFreq.numerator;
							pathInfo[pathIndex].targetInfo.refreshRate.denominator = signalInfo.vSyncFreq.denominator;
							modeInfo[targetIndex].targetMode.targetVideoSignalInfo = signalInfo;
							modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanLineOrdering;
							flags |= SdcFlags.NoOptimization;
						}
						else
						{
							Int32 sourceIndex = (Int32)pathInfo[pathIndex].sourceInfo.modeInfoIdx;
							width = modeInfo[sourceIndex].sourceMode.width;
							height = modeInfo[sourceIndex].sourceMode.height;
							timingInfo = GetTimingData(displayID, width, height, refreshRate);
							if (timingInfo.HasValue)
							{
								pathInfo[pathIndex].targetInfo.scanLineOrdering = scanLineOrdering;
								pathInfo[pathIndex].targetInfo.refreshRate.numerator = timingInfo.Value.vSyncFreq.numerator;
								pathInfo[pathIndex].targetInfo.refreshRate.denominator = timingInfo.Value.vSyncFreq.denominator;
								modeInfo[targetIndex].targetMode.targetVideoSignalInfo = timingInfo.Value;
								modeInfo[targetIndex].targetMode.targetVideoSignalInfo.ScanLineOrdering = scanLineOrdering;
								flags |= SdcFlags.NoOptimization;
							}
							else
							{
								pathInfo[pathIndex].targetInfo.modeInfoIdx = UInt32.MaxValue;
								pathInfo[pathIndex].targetInfo.refreshRate.SetHz((UInt32)refreshRate);
							}
						}
						status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
						if (status == NativeMethods.WinError.Success)
						{
							ret = DispModeError.Success;
						}
						else
						{
							// On rejection the same edits are sent again with AllowChanges added,
							// and the failure is logged.
							flags |= SdcFlags.AllowChanges;
							status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
							LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetRefreshRate: Unable to find Refrsh Rate Timings.", LogLevel.Error);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetRefreshRate: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		public static DispModeError DCSetOrientation(Int32 deviceID, DCRotation orientation)
		{
			// Only the rotation of the matching active path changes; all other paths and modes are
			// reapplied as queried.
			DispModeError ret = DispModeError.Failed;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					Int32 pathIndex = GetPathIndex(deviceID, pathInfo);
					if (pathIndex != InvalidPathIndex)
					{
						UInt32 pathCount = (UInt32)pathInfo.Count();
						pathInfo[pathIndex].targetInfo.rotation = orientation;
						SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;
						status = NativeMethods.SetDisplayConfig(pathCount, pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
						if (status == NativeMethods.WinError.Success)
						{
							ret = DispModeError.Success;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetOrientation: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// The primary is the first path whose source sits at (0,0). Paths flagged as supporting
		/// virtual mode use the 16-bit source index, the others use modeInfoIdx. Returns -1 when no
		/// source is at the origin.
		/// </summary>
		private static Int32 GetPrimayDisplayPathIndex(DCPathInfo[] pathInfo, DCModeInfo[] modeInfo)
		{
			try
			{
				for (Int32 i = 0, count = pathInfo.Count(); i < count; i++)
				{
					UInt32 sourceIndex = 0;
					if (pathInfo[i].flags.HasFlag(DCPathInfoFlags.DCPathSupportVirtualMode))
					{
						sourceIndex = pathInfo[i].sourceInfo.sourceModeIdx;
					}
					else
					{
						sourceIndex = pathInfo[i].sourceInfo.modeInfoIdx;
					}
					Int32 xPos = modeInfo[sourceIndex].sourceMode.position.x;
					Int32 yPos = modeInfo[sourceIndex].sourceMode.position.y;
					if (xPos == 0 && yPos == 0)
					{
						return i;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPrimayDisplayPathIndex: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return InvalidPathIndex;
		}

		/// <summary>
		/// An inactive display is activated in extend topology. An active one gets its own source:
		/// a copy of its current source mode is written into a mode slot appended to the array, with an id one
		/// above the highest source id and a position right of the rightmost source. The display's
		/// path is then pointed at that slot.
		/// </summary>
		private static DispModeError DCExtendDisplay(Int32 displayID)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					Int32 pathIndex = GetPathIndex(displayID, pathInfo);
					if (pathIndex == InvalidPathIndex)
					{
						ret = ActivateDisplay(displayID, DCTopologyId.Extend);
						if (ret != DispModeError.Success)
						{
							LoggingServices.Instance.WriteLine<SystrayAppContext>("DCExtendDisplay: Bad Display for extending.", LogLevel.Error);
						}
					}
					else
					{
						UInt32 pathCount = (UInt32)pathInfo.Count();
						UInt32 modeCount = (UInt32)modeInfo.Count();
						Int32 maxSourceID = -1;
						foreach (DCPathInfo path in pathInfo)
						{
							if (maxSourceID < (Int32)path.sourceInfo.id)
							{
								maxSourceID = (Int32)path.sourceInfo.id;
							}
						}
						Array.Resize(ref modeInfo, (Int32)modeCount + 1);
						UInt32 newModeIndex = modeCount++;
						UInt32 sourceModeIndex = pathInfo[pathIndex].sourceInfo.modeInfoIdx;
						modeInfo[newModeIndex].sourceMode = modeInfo[sourceModeIndex].sourceMode;
						modeInfo[newModeIndex].infoType = DCModeInfoType.Source;
						modeInfo[newModeIndex].id = (UInt32)maxSourceID + 1;
						modeInfo[newModeIndex].adapterId = pathInfo[pathIndex].sourceInfo.adapterId;
						Int32 maxX = 0;
						Int32 maxWidth = 0;
						foreach (DCPathInfo path in pathInfo)
						{
							UInt32 modeIndex = path.sourceInfo.modeInfoIdx;
							if (maxX <= modeInfo[modeIndex].sourceMode.position.x)
							{
								maxX = modeInfo[modeIndex].sourceMode.position.x;
								maxWidth = modeInfo[modeIndex].sourceMode.width;
							}
						}
						// Example: sources at x 0 with width 1920 and at x 1920 with width 2560
						// put the new source at x 4480, y 0.
						modeInfo[newModeIndex].sourceMode.position.x = maxX + maxWidth;
						modeInfo[newModeIndex].sourceMode.position.y = 0;
						pathInfo[pathIndex].sourceInfo.id = modeInfo[newModeIndex].id;
						pathInfo[pathIndex].sourceInfo.modeInfoIdx = newModeIndex;
						SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges;
						status = NativeMethods.SetDisplayConfig(pathCount, pathInfo, modeCount, modeInfo, flags);
						if (status == NativeMethods.WinError.Success)
						{
							ret = DispModeError.Success;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCExtendDisplay: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Numbers clone groups from 1 in path order, giving targets that share a source id and
		/// source mode index the same group. Example: paths A and B on source 0, mode 1, and C on
		/// source 1, mode 3, give A 1, B 1, C 2. The key keeps only the low 24 bits of each target
		/// id. A repeated key throws in Add, which is logged, and the groups found so far are
		/// returned.
		/// </summary>
		private static Dictionary<UInt32, UInt16> QueryCloneGroup()
		{
			Dictionary<UInt32, UInt16> cloneGroups = new Dictionary<UInt32, UInt16>();
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					Dictionary<Tuple<UInt32, UInt32>, UInt16> sourceGroups = new Dictionary<Tuple<UInt32, UInt32>, UInt16>();
					UInt16 groupId = 0;
					foreach (DCPathInfo path in pathInfo)
					{
						UInt32 targetID = path.targetInfo.id & 0xFFFFFF;
						Tuple<UInt32, UInt32> sourceKey = new Tuple<UInt32, UInt32>(path.sourceInfo.id, path.sourceInfo.modeInfoIdx);
						if (sourceGroups.ContainsKey(sourceKey))
						{
							UInt16 existingGroup = 0;
							sourceGroups.TryGetValue(sourceKey, out existingGroup);
							cloneGroups.Add(targetID, existingGroup);
						}
						else
						{
							groupId++;
							sourceGroups.Add(sourceKey, groupId);
							cloneGroups.Add(targetID, groupId);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("QueryCloneGroup: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return cloneGroups;
		}

		/// <summary>
		/// An inactive display is activated directly into the primary's source. For an active one,
		/// both displays and every path already in either's clone group lose their mode indexes and
		/// source id and take the source's group id. SetDisplayConfig with AllowChanges then builds
		/// one shared source for them.
		/// </summary>
		private static DispModeError DCCloneDisplays(Int32 displayID, Int32 srcDisplayID)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				NativeMethods.WinError status = NativeMethods.WinError.InvalidParameter;
				Dictionary<UInt32, UInt16> cloneGroups = QueryCloneGroup();
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					UInt32 pathCount = (UInt32)pathInfo.Count();
					UInt32 modeCount = (UInt32)modeInfo.Count();
					Int32 targetIndex = GetPathIndex(displayID, pathInfo);
					if (targetIndex == InvalidPathIndex)
					{
						ret = ActivateDisplay(displayID, DCTopologyId.Clone);
						if (ret != DispModeError.Success)
						{
							LoggingServices.Instance.WriteLine<SystrayAppContext>("CloneDisplays: Bad Display for cloning.", LogLevel.Error);
						}
					}
					else
					{
						Int32 sourceIndex = GetPathIndex(srcDisplayID, pathInfo);
						if (sourceIndex != InvalidPathIndex)
						{
							Int32 primaryIndex = GetPrimayDisplayPathIndex(pathInfo, modeInfo);
							// When the requested target is the primary, the roles are swapped, so
							// the primary's group becomes the shared one.
							if (targetIndex == primaryIndex)
							{
								Int32 temp = sourceIndex;
								sourceIndex = targetIndex;
								targetIndex = temp;
							}
							UInt16 sourceGroup = 0;
							cloneGroups.TryGetValue(pathInfo[sourceIndex].targetInfo.id & 0xFFFFFF, out sourceGroup);
							UInt16 targetGroup = 0;
							cloneGroups.TryGetValue(pathInfo[targetIndex].targetInfo.id & 0xFFFFFF, out targetGroup);
							pathInfo[targetIndex].sourceInfo.sourceModeIdx = DCInvalidSourceModeIndex;
							pathInfo[targetIndex].targetInfo.targetModeIdx = DCInvalidTargetModeIndex;
							pathInfo[targetIndex].targetInfo.desktopModeIdx = DCInvalidDesktopImageIndex;
							pathInfo[targetIndex].sourceInfo.cloneGroupId = sourceGroup;
							pathInfo[targetIndex].sourceInfo.id = DCInvalidSrcTargetID;
							pathInfo[sourceIndex].sourceInfo.sourceModeIdx = DCInvalidSourceModeIndex;
							pathInfo[sourceIndex].targetInfo.targetModeIdx = DCInvalidTargetModeIndex;
							pathInfo[sourceIndex].targetInfo.desktopModeIdx = DCInvalidDesktopImageIndex;
							pathInfo[sourceIndex].sourceInfo.cloneGroupId = sourceGroup;
							pathInfo[sourceIndex].sourceInfo.id = DCInvalidSrcTargetID;
							for (Int32 i = 0; i < pathCount; i++)
							{
								UInt16 pathGroup = 0;
								UInt32 targetID = pathInfo[i].targetInfo.id & 0xFFFFFF;
								cloneGroups.TryGetValue(targetID, out pathGroup);
								if (pathGroup == sourceGroup || pathGroup == targetGroup)
								{
									pathInfo[i].sourceInfo.sourceModeIdx = DCInvalidSourceModeIndex;
									pathInfo[i].targetInfo.targetModeIdx = DCInvalidTargetModeIndex;
									pathInfo[i].targetInfo.desktopModeIdx = DCInvalidDesktopImageIndex;
									pathInfo[i].sourceInfo.cloneGroupId = sourceGroup;
									pathInfo[i].sourceInfo.id = DCInvalidSrcTargetID;
								}
							}
							SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges | SdcFlags.VirtualModeAware;
							status = NativeMethods.SetDisplayConfig(pathCount, pathInfo, modeCount, modeInfo, flags);
							if (status == NativeMethods.WinError.Success)
							{
								ret = DispModeError.Success;
							}
						}
						else
						{
							LoggingServices.Instance.WriteLine<SystrayAppContext>("CloneDisplays: Something bad is going on No Primary Display Found.", LogLevel.Error);
							ret = DispModeError.BadParam;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("CloneDisplays: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Moves the chosen source to the desktop origin and shifts every other source by the same
		/// offset, which keeps the relative layout. Example: A at (0,0) and B at (1920,0); making B
		/// primary puts B at (0,0) and A at (-1920,0).
		/// </summary>
		private static DispModeError DCSetPrimaryDisplay(Int32 displayID)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					UInt32 pathCount = (UInt32)pathInfo.Count();
					Int32 pathIndex = GetPathIndex(displayID, pathInfo);
					if (pathIndex != InvalidPathIndex)
					{
						UInt32 sourceIndex = pathInfo[pathIndex].sourceInfo.modeInfoIdx;
						Int32 xOffset = modeInfo[sourceIndex].sourceMode.position.x;
						Int32 yOffset = modeInfo[sourceIndex].sourceMode.position.y;
						modeInfo[sourceIndex].sourceMode.position.x = 0;
						modeInfo[sourceIndex].sourceMode.position.y = 0;
						for (Int32 i = 0; i < pathCount; i++)
						{
							// Paths that share both the chosen source id and mode index use the
							// source mode that was already moved, so they are not shifted again.
							if (pathInfo[pathIndex].sourceInfo.id != pathInfo[i].sourceInfo.id || pathInfo[pathIndex].sourceInfo.modeInfoIdx != pathInfo[i].sourceInfo.modeInfoIdx)
							{
								UInt32 modeIndex = pathInfo[i].sourceInfo.modeInfoIdx;
								modeInfo[modeIndex].sourceMode.position.x -= xOffset;
								modeInfo[modeIndex].sourceMode.position.y -= yOffset;
							}
						}
						SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges;
						status = NativeMethods.SetDisplayConfig(pathCount, pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
						if (status == NativeMethods.WinError.Success)
						{
							ret = DispModeError.Success;
						}
					}
					else
					{
						LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetPrimaryDisplay: Bad Display for setting primary.", LogLevel.Error);
						ret = DispModeError.BadParam;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCSetPrimaryDisplay: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Clears the active flag and both mode indexes, so SetDisplayConfig drops this path from
		/// the desktop. An unknown display gives BadParam.
		/// </summary>
		private static DispModeError DeActivateDisplay(Int32 displayUID)
		{
			DispModeError ret = DispModeError.Failed;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					UInt32 pathCount = (UInt32)pathInfo.Count();
					Int32 pathIndex = GetPathIndex(displayUID, pathInfo);
					if (pathIndex != InvalidPathIndex)
					{
						pathInfo[pathIndex].flags &= ~DCPathInfoFlags.DCPathActive;
						pathInfo[pathIndex].sourceInfo.modeInfoIdx = UInt32.MaxValue;
						pathInfo[pathIndex].targetInfo.modeInfoIdx = UInt32.MaxValue;
						SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase;
						status = NativeMethods.SetDisplayConfig(pathCount, pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
						if (status == NativeMethods.WinError.Success)
						{
							ret = DispModeError.Success;
						}
					}
					else
					{
						ret = DispModeError.BadParam;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DeActivateDisplay: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		/// <summary>
		/// Queries all paths so that an inactive target can be found, then marks its path active.
		/// Clone shares the primary's source id and mode. Extend builds a new source at the
		/// preferred size in a mode slot appended to the array, right of the rightmost source. None only sets the
		/// flag and leaves the rest to AllowChanges. An unmatched display returns BadParam.
		/// </summary>
		private static DispModeError ActivateDisplay(Int32 displayUID, DCTopologyId topologyId = DCTopologyId.None)
		{
			DispModeError ret = DispModeError.BadParam;
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.AllPaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					Int32 pathIndex = GetPathIndex(displayUID, pathInfo);
					if (pathIndex != InvalidPathIndex)
					{
						pathInfo[pathIndex].flags |= DCPathInfoFlags.DCPathActive;
						if (topologyId == DCTopologyId.Clone)
						{
							Int32 primaryIndex = GetPrimayDisplayPathIndex(pathInfo, modeInfo);
							pathInfo[pathIndex].sourceInfo.id = pathInfo[primaryIndex].sourceInfo.id;
							pathInfo[pathIndex].sourceInfo.modeInfoIdx = pathInfo[primaryIndex].sourceInfo.modeInfoIdx;
						}
						else if (topologyId == DCTopologyId.Extend)
						{
							UInt32 modeCount = (UInt32)modeInfo.Count();
							Int32 maxSourceID = -1;
							foreach (DCPathInfo path in pathInfo)
							{
								if (path.flags.HasFlag(DCPathInfoFlags.DCPathActive) && maxSourceID < (Int32)path.sourceInfo.id)
								{
									maxSourceID = (Int32)path.sourceInfo.id;
								}
							}
							Array.Resize(ref modeInfo, (Int32)modeCount + 1);
							UInt32 newModeIndex = modeCount;
							DCSourceMode sourceMode = new DCSourceMode();
							DisplayMode preferredMode = GetTargetPreferredMode(pathInfo[pathIndex].targetInfo);
							sourceMode.height = preferredMode.Height;
							sourceMode.width = preferredMode.Width;
							modeInfo[newModeIndex].sourceMode = sourceMode;
							modeInfo[newModeIndex].infoType = DCModeInfoType.Source;
							modeInfo[newModeIndex].id = (UInt32)maxSourceID + 1;
							modeInfo[newModeIndex].adapterId = pathInfo[pathIndex].sourceInfo.adapterId;
							Int32 maxX = 0;
							Int32 maxWidth = 0;
							foreach (DCPathInfo path in pathInfo)
							{
								UInt32 modeIndex = path.sourceInfo.modeInfoIdx;
								// Inactive paths hold UInt32.MaxValue as their source index, so
								// they are skipped when finding the rightmost source.
								if (modeIndex != UInt32.MaxValue && maxX <= modeInfo[modeIndex].sourceMode.position.x)
								{
									maxX = modeInfo[modeIndex].sourceMode.position.x;
									maxWidth = modeInfo[modeIndex].sourceMode.width;
								}
							}
							modeInfo[newModeIndex].sourceMode.position.x = maxX + maxWidth;
							modeInfo[newModeIndex].sourceMode.position.y = 0;
							pathInfo[pathIndex].sourceInfo.id = modeInfo[newModeIndex].id;
							pathInfo[pathIndex].sourceInfo.modeInfoIdx = newModeIndex;
						}
						SdcFlags flags = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges;
						status = NativeMethods.SetDisplayConfig((UInt32)pathInfo.Count(), pathInfo, (UInt32)modeInfo.Count(), modeInfo, flags);
						if (status == NativeMethods.WinError.Success)
						{
							ret = DispModeError.Success;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("ActivateDisplay: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		private static String GetMonitorName(DCPathTargetInfo targetInfo)
		{
			// Returns the monitor's friendly name. An embedded panel with no name gets the fixed
			// "Built-In Display" text that GetMonitorNameString replaces with a localized one. A
			// failed query gives an empty string.
			String monitorName = String.Empty;
			try
			{
				DCTargetDeviceName deviceName = new DCTargetDeviceName();
				deviceName.header.size = (UInt32)Marshal.SizeOf(typeof(DCTargetDeviceName));
				deviceName.header.adapterId = targetInfo.adapterId;
				deviceName.header.id = targetInfo.id;
				deviceName.header.type = DCDeviceInfoType.GetTargetName;
				if (NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName) == NativeMethods.WinError.Success)
				{
					monitorName = deviceName.monitorFriendlyDeviceName;
					if (String.IsNullOrEmpty(monitorName) && (targetInfo.outputTechnology == DCVideoOutputTechnology.Internal ||
						targetInfo.outputTechnology == DCVideoOutputTechnology.Displayport_Embedded ||
						targetInfo.outputTechnology == DCVideoOutputTechnology.Udi_Embedded))
					{
						monitorName = "Built-In Display";
					}
				}
				else
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("GetMonitorName: DisplayConfigGetDeviceInfo call failed!", LogLevel.Error);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetMonitorName: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return monitorName;
		}

		private static DCTargetDeviceName DCGetTargetDeviceInfo(DCPathTargetInfo targetInfo)
		{
			// On failure the name record is returned as far as it was filled, and the failure is
			// only logged.
			DCTargetDeviceName deviceName = new DCTargetDeviceName();
			try
			{
				deviceName.header.size = (UInt32)Marshal.SizeOf(typeof(DCTargetDeviceName));
				deviceName.header.adapterId = targetInfo.adapterId;
				deviceName.header.id = targetInfo.id;
				deviceName.header.type = DCDeviceInfoType.GetTargetName;
				if (NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName) != NativeMethods.WinError.Success)
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("DCGetTargetDeviceInfo: DisplayConfigGetDeviceInfo failed", LogLevel.Error);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCGetTargetDeviceInfo: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return deviceName;
		}

		private static DCVideoOutputTechnology DCGetTargetOutputType(DCPathTargetInfo targetInfo)
		{
			// Asks the OS for the target's base output type, then folds embedded types into
			// Internal as enumeration does. The query's status is not checked.
			DCVideoOutputTechnology outputType = DCVideoOutputTechnology.Other;
			try
			{
				DCTargetBaseType baseType = new DCTargetBaseType();
				baseType.header.size = (UInt32)Marshal.SizeOf(typeof(DCTargetBaseType));
				baseType.header.adapterId = targetInfo.adapterId;
				baseType.header.id = targetInfo.id;
				baseType.header.type = DCDeviceInfoType.GetTargetBaseType;
				NativeMethods.DisplayConfigGetDeviceInfo(ref baseType);
				if (targetInfo.outputTechnology == DCVideoOutputTechnology.Internal ||
					targetInfo.outputTechnology == DCVideoOutputTechnology.Displayport_Embedded ||
					targetInfo.outputTechnology == DCVideoOutputTechnology.Udi_Embedded)
				{
					baseType.OutputTechnology = DCVideoOutputTechnology.Internal;
				}
				outputType = baseType.OutputTechnology;
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCGetTargetOutputType: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return outputType;
		}

		private static DCAdapterName DCGetAdapterName(DCPathTargetInfo targetInfo)
		{
			// The adapter device path in this record is what IsDisplaySupported, GetVendorID and
			// the other ID readers parse.
			DCAdapterName adapterName = new DCAdapterName();
			try
			{
				adapterName.header.size = (UInt32)Marshal.SizeOf(typeof(DCAdapterName));
				adapterName.header.adapterId = targetInfo.adapterId;
				adapterName.header.id = targetInfo.id;
				adapterName.header.type = DCDeviceInfoType.GetAdapterName;
				NativeMethods.DisplayConfigGetDeviceInfo(ref adapterName);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCGetAdapterName: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return adapterName;
		}

		private static DisplayMode GetTargetPreferredMode(DCPathTargetInfo targetInfo)
		{
			// Returns the target's preferred mode, with width and height swapped for 90 and 270
			// degree rotations so they describe the rotated desktop. A zero size is replaced by
			// 1920x1080 and logged. A zero refresh denominator gives 60 Hz.
			DisplayMode displayMode = new DisplayMode();
			try
			{
				DCTargetPreferredMode preferredMode = new DCTargetPreferredMode();
				preferredMode.header.size = (UInt32)Marshal.SizeOf(typeof(DCTargetPreferredMode));
				preferredMode.header.adapterId = targetInfo.adapterId;
				preferredMode.header.id = targetInfo.id;
				preferredMode.header.type = DCDeviceInfoType.GetTargetPreferredMode;
				NativeMethods.DisplayConfigGetDeviceInfo(ref preferredMode);
				displayMode.Orientation = targetInfo.rotation;
				if (IsPortrait(displayMode.Orientation))
				{
					displayMode.Width = preferredMode.Height;
					displayMode.Height = preferredMode.Width;
				}
				else
				{
					displayMode.Width = preferredMode.Width;
					displayMode.Height = preferredMode.Height;
				}
				if (displayMode.Width == 0 || displayMode.Height == 0)
				{
					displayMode.Width = 1920;
					displayMode.Height = 1080;
					LoggingServices.Instance.WriteLine<SystrayAppContext>("GetTargetPreferredMode: Invalid Perfered mode for " + targetInfo.id.ToString(), LogLevel.Error);
				}
				if (preferredMode.TargetMode.targetVideoSignalInfo.vSyncFreq.denominator != 0)
				{
					displayMode.RefreshRate = (Int32)preferredMode.TargetMode.targetVideoSignalInfo.vSyncFreq.GetHz();
				}
				else
				{
					displayMode.RefreshRate = 60;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetTargetPreferredMode: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return displayMode;
		}

		private static DisplayMode GetTargetCurrentMode(Int32 targetID)
		{
			// Builds the current mode from the active source and target modes. It takes the source
			// size (swapped for portrait), the source position, the path refresh rate (one lower
			// for pattern-matched timings, so 60 becomes 59), interlace from the target signal,
			// and database scaling. An unknown or inactive target yields a default DisplayMode.
			DisplayMode displayMode = new DisplayMode();
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.OnlyActivePaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					foreach (DCPathInfo path in pathInfo)
					{
						if (path.targetInfo.id == targetID)
						{
							DCTargetMode targetMode = modeInfo[path.targetInfo.modeInfoIdx].targetMode;
							DCSourceMode sourceMode = modeInfo[path.sourceInfo.modeInfoIdx].sourceMode;
							// A zero source size is replaced by 1920x1080, so later width and
							// height arithmetic never sees zero.
							if (sourceMode.height == 0 || sourceMode.width == 0)
							{
								sourceMode.height = 1080;
								sourceMode.width = 1920;
								LoggingServices.Instance.WriteLine<SystrayAppContext>("GetTargetCurrentMode: Invalid Current Mode.", LogLevel.Error);
							}
							displayMode.DeviceName = GetSourceName(path.sourceInfo);
							displayMode.DisplayUID = targetID;
							displayMode.Orientation = path.targetInfo.rotation;
							displayMode.PortraitMode = IsPortrait(displayMode.Orientation);
							if (displayMode.PortraitMode)
							{
								displayMode.Width = sourceMode.height;
								displayMode.Height = sourceMode.width;
							}
							else
							{
								displayMode.Width = sourceMode.width;
								displayMode.Height = sourceMode.height;
							}
							displayMode.xPosition = sourceMode.position.x;
							displayMode.yPosition = sourceMode.position.y;
							displayMode.RefreshRate = (Int32)path.targetInfo.refreshRate.GetHz();
							RefreshRateType refreshRateType = GetRefreshRateType(targetMode.targetVideoSignalInfo);
							if (refreshRateType == RefreshRateType.PatternMatch)
							{
								displayMode.RefreshRate = displayMode.RefreshRate - 1;
							}
							if (targetMode.targetVideoSignalInfo.ScanLineOrdering == DCScanLineOrdering.Interlaced)
							{
								displayMode.Interlaced = true;
							}
							displayMode.Scaling = DCGetScaling(targetID);
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetTargetCurrentMode: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return displayMode;
		}

		private static String GetSourceName(DCPathSourceInfo sourceInfo)
		{
			// Returns the GDI device name of the source, the name used by EnumDisplaySettings and
			// by the SetMode fallback.
			String sourceName = String.Empty;
			try
			{
				DCSourceDeviceName deviceName = new DCSourceDeviceName();
				deviceName.header.size = (UInt32)Marshal.SizeOf(typeof(DCSourceDeviceName));
				deviceName.header.adapterId = sourceInfo.adapterId;
				deviceName.header.id = sourceInfo.id;
				deviceName.header.type = DCDeviceInfoType.GetSourceName;
				NativeMethods.DisplayConfigGetDeviceInfo(ref deviceName);
				sourceName = deviceName.viewGdiDeviceName;
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetSourceName: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return sourceName;
		}

		private static NativeMethods.WinError GetDisplayConfig(QueryDisplayFlags queryFlags, ref DCPathInfo[] pathInfo, ref DCModeInfo[] modeInfo, ref DCTopologyId topologyId)
		{
			// Answers only database queries. Without DatabaseCurrent in the flags, nothing is
			// queried and GenericFailure is returned. The topology id comes from the same query as
			// the arrays.
			NativeMethods.WinError status = NativeMethods.WinError.GenericFailure;
			try
			{
				if ((queryFlags & QueryDisplayFlags.DatabaseCurrent) == QueryDisplayFlags.DatabaseCurrent)
				{
					UInt32 pathCount = 0;
					UInt32 modeCount = 0;
					status = NativeMethods.GetDisplayConfigBufferSizes(queryFlags, out pathCount, out modeCount);
					if (status == NativeMethods.WinError.Success)
					{
						pathInfo = new DCPathInfo[pathCount];
						modeInfo = new DCModeInfo[modeCount];
						status = NativeMethods.QueryDisplayConfig(queryFlags, ref pathCount, pathInfo, ref modeCount, modeInfo, out topologyId);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDisplayConfig (topology): Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return status;
		}

		private static NativeMethods.WinError DCQueryAvailableTargets()
		{
			// Rebuilds _availablePaths with one path per target. All active paths come first;
			// then, for each target id, the first path in the full list is added if that target is
			// available and not yet present. Keys combine adapter LUID and target id. A repeated
			// active key throws in Add and leaves the list partly filled.
			NativeMethods.WinError status = NativeMethods.WinError.GenericFailure;
			try
			{
				_availablePaths.Clear();
				QueryDisplayFlags queryFlags = QueryDisplayFlags.AllPaths;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo);
				if (status == NativeMethods.WinError.Success)
				{
					Dictionary<Tuple<LUID, UInt32>, DCPathInfo> addedTargets = new Dictionary<Tuple<LUID, UInt32>, DCPathInfo>();
					DCPathInfo[] activePaths = pathInfo.Where(paths => paths.flags.HasFlag(DCPathInfoFlags.DCPathActive)).ToArray();
					foreach (DCPathInfo path in activePaths)
					{
						Tuple<LUID, UInt32> targetKey = new Tuple<LUID, UInt32>(path.targetInfo.adapterId, path.targetInfo.id);
						addedTargets.Add(targetKey, path);
						_availablePaths.Add(path);
					}
					// GroupBy keeps the query order, so First picks the earliest path for each
					// target id, whether or not that path is active.
					DCPathInfo[] uniqueTargets = pathInfo.GroupBy(x => x.targetInfo.id).Select(g => g.First()).ToArray();
					DCPathInfo[] availableTargets = uniqueTargets.Where(paths => paths.targetInfo.targetAvailable).ToArray();
					foreach (DCPathInfo path in availableTargets)
					{
						Tuple<LUID, UInt32> targetKey = new Tuple<LUID, UInt32>(path.targetInfo.adapterId, path.targetInfo.id);
						if (!addedTargets.ContainsKey(targetKey))
						{
							addedTargets.Add(targetKey, path);
							_availablePaths.Add(path);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCQueryAvailableTargets: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return status;
		}

		private static Boolean DCQueryCurrentDatabase(ref DCTopologyId topologyId)
		{
			// Returns true only when the database query succeeds. topologyId is set by that same
			// query.
			try
			{
				QueryDisplayFlags queryFlags = QueryDisplayFlags.DatabaseCurrent | QueryDisplayFlags.VirtualModeAware;
				DCPathInfo[] pathInfo = new DCPathInfo[1];
				DCModeInfo[] modeInfo = new DCModeInfo[1];
				NativeMethods.WinError status = GetDisplayConfig(queryFlags, ref pathInfo, ref modeInfo, ref topologyId);
				if (status == NativeMethods.WinError.Success)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("DCQueryCurrentDatabase: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return false;
		}

		private static Boolean GetPathInfo(Int32 displayID, ref DCPathInfo dcPathInfo)
		{
			// Returns the first cached path for the id and leaves dcPathInfo unchanged when none
			// is cached.
			Boolean bFound = false;
			try
			{
				IEnumerable<DCPathInfo> paths = _availablePaths.Where(p => p.targetInfo.id == displayID);
				if (paths.Count() > 0)
				{
					bFound = true;
					dcPathInfo = paths.FirstOrDefault();
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPathInfo: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return bFound;
		}

		private static Boolean GetPrimaryAdpater(ref DisplayAdapter primaryAdapter)
		{
			// Returns the first adapter marked primary. The ref argument is left as passed when
			// none is found.
			Boolean bFound = false;
			try
			{
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (adapter.Primary)
					{
						primaryAdapter = adapter;
						bFound = true;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPrimaryAdpater. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return bFound;
		}

		private static Boolean GetIntelAdpater(ref DisplayAdapter intelAdapter)
		{
			// Returns the first flagged adapter in list order. The ref argument is left as passed
			// when none is found.
			Boolean bFound = false;
			try
			{
				foreach (DisplayAdapter adapter in _displayAdapters)
				{
					if (adapter.intelAdapter)
					{
						intelAdapter = adapter;
						bFound = true;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetPrimaryAdpater. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return bFound;
		}

		private static Boolean IsDisplaySupported(String deviceAdapter, ref Boolean intelAdapter)
		{
			// Accepts an adapter path when the vendor code after "VEN_" is one of three listed
			// codes, when it carries the USB tag that IsDisplayLinkAdapter checks, or when it
			// names a wireless display. intelAdapter is set only for the first vendor code; every
			// other accepted adapter, and every rejected one, leaves it false.
			intelAdapter = false;
			try
			{
				if (GetVendorID(deviceAdapter) == "8086")
				{
					intelAdapter = true;
					return true;
				}
				if (GetVendorID(deviceAdapter) == "1002" || GetVendorID(deviceAdapter) == "10DE")
				{
					intelAdapter = false;
					return true;
				}
				if (IsDisplayLinkAdapter(deviceAdapter))
				{
					intelAdapter = false;
					return true;
				}
				if (IsWirelessDisplay(deviceAdapter))
				{
					intelAdapter = false;
					return true;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("IsDisplaySupported:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return false;
		}

		private static Boolean IsWirelessDisplay(String deviceAdapter)
		{
			// Case-sensitive substring test on the adapter path. A null path throws, which is
			// logged and gives false.
			try
			{
				if (deviceAdapter.Contains("Miracast"))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("IsWirelessDisplay:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return false;
		}

		private static Boolean IsDisplayLinkAdapter(String deviceAdapter)
		{
			// Case-sensitive substring test for a fixed USB vendor tag in the adapter path. A null
			// path gives false after logging.
			try
			{
				if (deviceAdapter.Contains("VID_17E9"))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("IsDisplayLinkAdapter:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return false;
		}

		private static String GetVendorID(String adapterPath)
		{
			// Returns the four characters after "VEN_", so "PCI\VEN_ABCD&DEV_1234&REV_05" gives
			// ABCD. A path without the marker gives an empty string. A path ending too soon throws
			// in Substring, which is logged and also gives an empty string.
			String vendorID = String.Empty;
			try
			{
				Int32 index = adapterPath.IndexOf("VEN_", StringComparison.Ordinal);
				if (index != -1)
				{
					vendorID = adapterPath.Substring(index + 4, 4);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetVendorID:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return vendorID;
		}

		private static String GetDeviceID(String adapterPath)
		{
			// Returns the four characters after "DEV_", so the example path gives 1234. A missing
			// marker or a path that is too short gives an empty string.
			String deviceID = String.Empty;
			try
			{
				Int32 index = adapterPath.IndexOf("DEV_", StringComparison.Ordinal);
				if (index != -1)
				{
					deviceID = adapterPath.Substring(index + 4, 4);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDeviceID:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return deviceID;
		}

		private static String GetRevisionID(String adapterPath)
		{
			// Returns the two characters after "REV_", so the example path gives 05. A missing
			// marker or a path that is too short gives an empty string.
			String revisionID = String.Empty;
			try
			{
				Int32 index = adapterPath.IndexOf("REV_", StringComparison.Ordinal);
				if (index != -1)
				{
					revisionID = adapterPath.Substring(index + 4, 2);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetRevisionID:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return revisionID;
		}

		private static Int32 GetDisplayUID(String monitorDeviceID)
		{
			// Parses the digits between the first "UID" and the next "#". For "X#UID1234#Y" the
			// start lands just past UID, the remainder "1234#Y" has # at 4, and 1234 is returned.
			// Null or empty input, or text that does not parse as an integer, gives -1.
			try
			{
				if (String.IsNullOrEmpty(monitorDeviceID))
				{
					return InvalidDisplayID;
				}
				Int32 start = monitorDeviceID.IndexOf("UID", StringComparison.Ordinal) + 3;
				String remainder = monitorDeviceID.Substring(start);
				Int32 length = remainder.IndexOf("#", StringComparison.Ordinal);
				String uid = monitorDeviceID.Substring(start, length);
				return Int32.Parse(uid, CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetDisplayUID:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
			return InvalidDisplayID;
		}

		private static void CalcluateDisplayCordinates()
		{
			// Gives each inactive adapter a preferred-mode placeholder and a position right of the
			// rightmost active display, and places further inactive ones after it in turn.
			// Example: an active display 1920 wide at x 0 puts a 1366-wide inactive one at x 1920
			// and the next inactive one at x 3286.
			Int32 maxX = 0;
			Int32 maxWidth = 0;
			foreach (DisplayAdapter adapter in _displayAdapters)
			{
				if (adapter.Active && maxX <= adapter.xPos)
				{
					maxX = adapter.xPos;
					maxWidth = adapter.CurrentMode.Width;
				}
			}
			for (Int32 i = 0; i < _displayAdapters.Count; i++)
			{
				DisplayAdapter adapter = _displayAdapters[i];
				if (!adapter.Active)
				{
					adapter.yPos = 0;
					adapter.xPos = maxX + maxWidth;
					DisplayMode preferredMode = GetTargetPreferredMode(adapter.pathInfo.targetInfo);
					adapter.CurrentMode = new DisplayMode()
					{
						Width = preferredMode.Width,
						Height = preferredMode.Height,
						RefreshRate = preferredMode.RefreshRate,
						Orientation = DCRotation.Identity,
						Scaling = DCScaling.Identity
					};
					_displayAdapters[i] = adapter;
					maxX = adapter.xPos;
					maxWidth = preferredMode.Width;
				}
			}
		}

		private static void SetDisplayOperationMode()
		{
			// Labels each adapter Single, Clone or Extended. With two active displays the database
			// topology decides, falling back to whether both share a source id and mode index.
			// With more, every pair sharing a source is marked Clone and the rest Extended. A
			// clone child shown in the other orientation from its partner has the widths and
			// heights in its mode table swapped.
			try
			{
				DisplayAdapter[] activeAdapters = _displayAdapters.Where(x => x.Active).ToArray();
				Int32 activeCount = activeAdapters.Count();
				if (activeCount == 1)
				{
					// With one active display, the first entry in the list is labelled Single.
					DisplayAdapter adapter = _displayAdapters[0];
					adapter.OpMode = DisplayOperationMode.Single;
					_displayAdapters[0] = adapter;
				}
				else if (activeCount == 2)
				{
					DCTopologyId topologyId = GetDisplayConnectionMode();
					DisplayOperationMode opMode = DisplayOperationMode.Unknown;
					if (topologyId.HasFlag(DCTopologyId.Clone))
					{
						opMode = DisplayOperationMode.Clone;
						if (IsRotatedChildClone(_displayAdapters[1].displayUID))
						{
							SwapAdapterResolutions(ref _displayAdapters, 1);
						}
					}
					else if (topologyId.HasFlag(DCTopologyId.Extend))
					{
						opMode = DisplayOperationMode.Extended;
					}
					else
					{
						DisplayAdapter firstAdapter = activeAdapters[0];
						DisplayAdapter secondAdapter = activeAdapters[1];
						if (firstAdapter.pathInfo.sourceInfo.id == secondAdapter.pathInfo.sourceInfo.id && firstAdapter.pathInfo.sourceInfo.modeInfoIdx == secondAdapter.pathInfo.sourceInfo.modeInfoIdx)
						{
							opMode = DisplayOperationMode.Clone;
							if (IsRotatedChildClone(_displayAdapters[1].displayUID))
							{
								SwapAdapterResolutions(ref _displayAdapters, 1);
							}
						}
						else
						{
							opMode = DisplayOperationMode.Extended;
						}
					}
					DisplayAdapter[] adapters = _displayAdapters.ToArray();
					for (Int32 i = 0; i < adapters.Count(); i++)
					{
						if (adapters[i].Active)
						{
							adapters[i].OpMode = opMode;
						}
						else
						{
							// Inactive entries are labelled Extended, the layout
							// ToggleDisplayPower gives them when they are reactivated.
							adapters[i].OpMode = DisplayOperationMode.Extended;
						}
					}
					_displayAdapters = adapters.ToList();
				}
				else
				{
					DisplayAdapter[] adapters = _displayAdapters.ToArray();
					List<Int32> cloneSources = new List<Int32>();
					List<Int32> cloneChildren = new List<Int32>();
					for (Int32 i = 0; i < activeCount; i++)
					{
						adapters[i].OpMode = DisplayOperationMode.Extended;
					}
					for (Int32 i = 0; i < activeCount; i++)
					{
						for (Int32 j = i + 1; j < activeCount; j++)
						{
							// Adapters are compared in list order, so the earlier one of a sharing
							// pair is recorded as the clone source and the later one as its child.
							// A child is recorded only once, even when several earlier entries
							// share its source.
							if (adapters[i].pathInfo.sourceInfo.id == adapters[j].pathInfo.sourceInfo.id && adapters[i].pathInfo.sourceInfo.modeInfoIdx == adapters[j].pathInfo.sourceInfo.modeInfoIdx)
							{
								if (!cloneChildren.Contains(j))
								{
									if (!cloneSources.Contains(i))
									{
										cloneSources.Add(i);
									}
									cloneChildren.Add(j);
								}
								adapters[i].OpMode = DisplayOperationMode.Clone;
								adapters[j].OpMode = DisplayOperationMode.Clone;
								if (IsRotatedChildClone(_displayAdapters[j].displayUID) && cloneSources.Contains(i))
								{
									SwapAdapterResolutions(ref _displayAdapters, j);
								}
							}
						}
					}
					_displayAdapters = adapters.ToList();
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SetDisplayOperationMode:" + ex.InnerException + ex.Message, LogLevel.Error);
			}
		}

		private static Boolean SwapAdapterResolutions(ref List<DisplayAdapter> adapters, Int32 index)
		{
			// Makes every mode in the adapter's table match its current orientation. In portrait,
			// landscape-shaped modes are flipped; in landscape, portrait-shaped ones are flipped;
			// square modes stay. The list is cleared and refilled in place, so every holder of
			// that list sees the change. A bad index is logged and returns false.
			try
			{
				if (adapters.Count >= index)
				{
					DCRotation orientation = adapters[index].CurrentMode.Orientation;
					Boolean bLandscape = orientation == DCRotation.Identity || orientation == DCRotation.Rotate180;
					List<DisplayMode> swappedModes = new List<DisplayMode>();
					foreach (DisplayMode mode in adapters[index].ModeTable)
					{
						DisplayMode swappedMode = mode;
						if ((mode.Width > mode.Height && !bLandscape) || (mode.Height > mode.Width && bLandscape))
						{
							Int32 height = mode.Height;
							swappedMode.Height = mode.Width;
							swappedMode.Width = height;
						}
						swappedModes.Add(swappedMode);
					}
					adapters[index].ModeTable.Clear();
					adapters[index].ModeTable.AddRange(swappedModes);
					return true;
				}
				throw new ArgumentOutOfRangeException("index");
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("SwapAdapterResolutions:" + ex.InnerException + ex.Message, LogLevel.Error);
				return false;
			}
		}

		private static Int32 GetPriorityOrder(DCVideoOutputTechnology monitorType, Boolean intelDisplay, Boolean bWireless)
		{
			// Lower numbers sort first. Wireless displays always get 10000, and any other
			// non-flagged adapter gets 0 whatever its output type. Flagged adapters rank built-in
			// 1, HD15 2, DVI 3, external DisplayPort 4, HDMI 5, and other types 10000.
			Int32 priority = -1;
			Int32 lowestPriority = 10000;
			if (bWireless)
			{
				return lowestPriority;
			}
			if (!intelDisplay)
			{
				priority = 0;
				return priority;
			}
			switch (monitorType)
			{
				case DCVideoOutputTechnology.Internal:
					priority = 1;
					break;
				case DCVideoOutputTechnology.HD15:
					priority = 2;
					break;
				case DCVideoOutputTechnology.DVI:
					priority = 3;
					break;
				case DCVideoOutputTechnology.Displayport_External:
					priority = 4;
					break;
				case DCVideoOutputTechnology.HDMI:
					priority = 5;
					break;
				default:
					priority = lowestPriority;
					break;
			}
			return priority;
		}

		private static void DumpDisplayInfomation()
		{
		}

		public static DispModeError CheckCustomModeParameters(Int32 dipslayID, UInt16 width, UInt16 height, UInt16 refreshRate = 0)
		{
			// Checks, in order, minimum height, minimum width, the refresh range when the rate is
			// non-zero, then even width and height; the first failure returns BadParam. Example:
			// 1366x768 at 60 passes, 1365x768 fails on the odd width, and a rate of 0 skips the
			// range check. The display id is not used.
			DispModeError ret = DispModeError.Success;
			try
			{
				if (height < MIN_HEIGHT_SUPPORTED)
				{
					return DispModeError.BadParam;
				}
				if (width < MIN_WIDTH_SUPPORTED)
				{
					return DispModeError.BadParam;
				}
				if (refreshRate != 0 && (refreshRate < MIN_RR || refreshRate > MAX_RR))
				{
					return DispModeError.BadParam;
				}
				if (width % 2 != 0)
				{
					return DispModeError.BadParam;
				}
				if (height % 2 != 0)
				{
					return DispModeError.BadParam;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("CheckCustomModeParameters. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ret;
		}

		public static Boolean IsPortrait(DCRotation orientation)
		{
			// Returns true for 90 and 270 degree rotations. Every other DCRotation value,
			// including unspecified, counts as landscape.
			if (orientation == DCRotation.Rotate90 || orientation == DCRotation.Rotate270)
			{
				return true;
			}
			return false;
		}

		public static List<DISPLAY_DEVICE> GetGraphicsAdapters()
		{
			// Enumerates with a null device name until EnumDisplayDevices returns false. cb is set
			// once and the same structure is reused for each index.
			List<DISPLAY_DEVICE> adapters = new List<DISPLAY_DEVICE>();
			try
			{
				Int32 index = 0;
				DISPLAY_DEVICE displayDevice = new DISPLAY_DEVICE();
				displayDevice.cb = Marshal.SizeOf<DISPLAY_DEVICE>(displayDevice);
				for (; NativeMethods.EnumDisplayDevices(null, index, ref displayDevice, 0); index++)
				{
					adapters.Add(displayDevice);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("GetGraphicsAdapters: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return adapters;
		}

		public static List<DISPLAY_DEVICE> GetMonitors(String graphicsAdapter)
		{
			// Same loop as GetGraphicsAdapters, scoped to the named adapter, so each entry
			// describes one monitor on it.
			List<DISPLAY_DEVICE> monitors = new List<DISPLAY_DEVICE>();
			try
			{
				Int32 index = 0;
				DISPLAY_DEVICE displayDevice = new DISPLAY_DEVICE();
				displayDevice.cb = Marshal.SizeOf<DISPLAY_DEVICE>(displayDevice);
				for (; NativeMethods.EnumDisplayDevices(graphicsAdapter, index, ref displayDevice, 1); index++)
				{
					monitors.Add(displayDevice);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<AGSService>("GetMonitors. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return monitors;
		}

		public static List<DEVMODE> GetDeviceModes(String graphicsAdapter)
		{
			// Counts mode indexes from 0 until EnumDisplaySettings returns 0. Each added entry is
			// the structure's value at that point.
			List<DEVMODE> modes = new List<DEVMODE>();
			try
			{
				Int32 index = 0;
				DEVMODE mode = new DEVMODE();
				for (; NativeMethods.EnumDisplaySettings(graphicsAdapter, index, ref mode) != 0; index++)
				{
					modes.Add(mode);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<AGSService>("GetDeviceModes. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return modes;
		}

		public static DisplayMode GetCurrentMode(String graphicsAdapter, Int32 targetID)
		{
			// An invalid driver table is passed, so GetScalingOption returns 0 and the result
			// offers only the three basic scaling options.
			DisplayMode displayMode = new DisplayMode();
			try
			{
				DriverModeTable driverModes = new DriverModeTable() { validModes = false };
				DEVMODE mode = new DEVMODE();
				if (NativeMethods.EnumDisplaySettings(graphicsAdapter, (Int32)ENUM_DISPLAY_SETTINGS_MODE.ENUM_CURRENT_SETTINGS, ref mode) != 0)
				{
					displayMode = CreateDisplayMode(graphicsAdapter, targetID, mode, false, driverModes);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<AGSService>("GetCurrentMode. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return displayMode;
		}

		public static Int32 GetLastError()
		{
			return Marshal.GetLastWin32Error();
		}

		private static DisplayMode CreateDisplayMode(String deviceName, Int32 displayUID, DEVMODE mode, Boolean bCustom, DriverModeTable driverModes)
		{
			// Converts one GDI mode into a DisplayMode. An interlaced mode stores its doubled
			// rate, and Identity or CustomScaling is offered only when the driver entry for that
			// size and rate allows it and the mode is progressive. Scaling and Orientation start
			// at Identity; callers overwrite them where they know better.
			DisplayMode displayMode = new DisplayMode();
			try
			{
				displayMode.DeviceName = deviceName;
				displayMode.DisplayUID = displayUID;
				displayMode.Width = mode.dmPelsWidth;
				displayMode.Height = mode.dmPelsHeight;
				displayMode.RefreshRate = (Int32)mode.dmDisplayFrequency;
				displayMode.BitsPerPixel = mode.dmBitsPerPel;
				displayMode.xPosition = mode.dmPosition.x;
				displayMode.yPosition = mode.dmPosition.y;
				displayMode.FixedOutput = (DisplayFixedOutput)mode.dmDisplayFixedOutput;
				displayMode.Interlaced = false;
				if (mode.dmDisplayFlags.HasFlag(DMFlags.DM_INTERLACED))
				{
					displayMode.Interlaced = true;
					displayMode.RefreshRate = CalculateInterlacedRR((Int32)mode.dmDisplayFrequency);
				}
				displayMode.Scaling = DCScaling.Identity;
				displayMode.Orientation = DCRotation.Identity;
				displayMode.PortraitMode = IsPortrait(mode.dmDisplayOrientation);
				// The lookup uses the doubled interlaced rate. GetScalingOption swaps portrait
				// sizes itself, so the driver entry is found in landscape terms.
				ScalingType supportedScaling = (ScalingType)GetScalingOption(driverModes, (Int16)displayMode.Width, (Int16)displayMode.Height, (Int16)displayMode.RefreshRate, displayMode.PortraitMode);
				displayMode.SupportedScaling = ScalingType.Centered | ScalingType.Stretched | ScalingType.AspectRatio;
				if (supportedScaling.HasFlag(ScalingType.Identity) && !displayMode.Interlaced)
				{
					displayMode.SupportedScaling |= ScalingType.Identity;
				}
				if (supportedScaling.HasFlag(ScalingType.CustomScaling) && !displayMode.Interlaced)
				{
					displayMode.SupportedScaling |= ScalingType.CustomScaling;
				}
				displayMode.IsCustom = bCustom;
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("CreateDisplayMode. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return displayMode;
		}

		private static void ValidateCurrentMode(DriverModeTable driverModes, ref DisplayMode currentMode, DisplayMode legacyMode, ref List<DisplayMode> modeTable)
		{
			// When the driver table lacks the current width, height and rate, and the mode table
			// has no entry of that size, the current mode is appended and logged. For portrait
			// modes the size is compared in landscape terms. When the driver knows the mode, only
			// a refresh mismatch with the GDI mode is logged.
			try
			{
				Boolean bSupported = IsDriverModeSupported(driverModes, currentMode.Width, currentMode.Height, currentMode.RefreshRate);
				if (!bSupported)
				{
					Int32 width = currentMode.Width;
					Int32 height = currentMode.Height;
					if (currentMode.PortraitMode)
					{
						Int32 temp = width;
						width = height;
						height = temp;
					}
					DisplayMode[] matchingModes = modeTable.Where(x => x.Width == width && x.Height == height).ToArray();
					if (matchingModes.Count() == 0)
					{
						modeTable.Add(currentMode);
						LoggingServices.Instance.WriteLine<SystrayAppContext>("ValidateCurrentMode: Invalid Current mode - width = " + currentMode.Width.ToString() + " height = " + currentMode.Height.ToString() + " refresh rate = " + currentMode.RefreshRate.ToString(), LogLevel.Error);
					}
				}
				else if (currentMode.RefreshRate != legacyMode.RefreshRate)
				{
					LoggingServices.Instance.WriteLine<SystrayAppContext>("ValidateCurrentMode: refresh rate mismatch current RR " + currentMode.RefreshRate.ToString() + " legacy RR = " + legacyMode.RefreshRate.ToString(), LogLevel.Error);
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("ValidateCurrentMode. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
		}

		private static Boolean ValidResolution(Int32 displayID, Int32 width, Int32 height, DMOrientation dmOrientation, Int32 refreshRate, DriverModeTable driverModes, ModeValidationType modeValidation, ref Boolean bCustom)
		{
			// Applies the requested checks in order. NoModeValidation accepts everything, and
			// portrait modes are compared with swapped sizes, so 768x1024 rotated 90 degrees is
			// tested as 1024x768. Without CheckDriverSupport, or with an invalid driver table, a
			// mode that passes the size check is accepted. Exceptions also accept the mode.
			try
			{
				bCustom = false;
				if (modeValidation.HasFlag(ModeValidationType.NoModeValidation))
				{
					return true;
				}
				if (IsPortrait(dmOrientation))
				{
					Int32 temp = width;
					width = height;
					height = temp;
				}
				if (modeValidation.HasFlag(ModeValidationType.CheckMinSize))
				{
					if (height < MIN_HEIGHT_SUPPORTED)
					{
						return false;
					}
					if (width < MIN_WIDTH_SUPPORTED)
					{
						return false;
					}
				}
				if (modeValidation.HasFlag(ModeValidationType.CheckCustomMode))
				{
					bCustom = DisplayCustomMode.IsCustomMode(driverModes, width, height, refreshRate);
				}
				if (modeValidation.HasFlag(ModeValidationType.CheckDriverSupport))
				{
					Boolean bSupported = false;
					if (driverModes.validModes)
					{
						bSupported = IsDriverModeSupported(driverModes, width, height, refreshRate);
					}
					else
					{
						bSupported = true;
					}
					return bSupported;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("ValidResolution: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return true;
		}

		private static Boolean IsRotatedClone(Int32 displayID)
		{
			// True when another active path shares the display's clone group and the display's
			// cached orientation is 90 or 270 degrees.
			try
			{
				Dictionary<UInt32, UInt16> cloneGroups = QueryCloneGroup();
				if (cloneGroups == null || !cloneGroups.ContainsKey((UInt32)displayID))
				{
					return false;
				}
				UInt16 groupId = cloneGroups[(UInt32)displayID];
				Int32 cloneCount = 0;
				foreach (KeyValuePair<UInt32, UInt16> cloneGroup in cloneGroups)
				{
					if (cloneGroup.Value == groupId)
					{
						cloneCount++;
					}
				}
				DCRotation orientation = GetDisplayAdapter(displayID).CurrentMode.Orientation;
				return cloneCount > 1 && (orientation == DCRotation.Rotate90 || orientation == DCRotation.Rotate270);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("IsRotatedClone: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
				return false;
			}
		}

		private static Boolean IsRotatedChildClone(Int32 displayID)
		{
			// True only when another member of the display's clone group comes earlier in the
			// dictionary's enumeration and one of the two is landscape while the other is
			// portrait. The first member of a group, or a display alone in its group, gives false.
			Boolean bRotatedChild = false;
			try
			{
				Dictionary<UInt32, UInt16> cloneGroups = QueryCloneGroup();
				if (!cloneGroups.ContainsKey((UInt32)displayID))
				{
					return bRotatedChild;
				}
				UInt16 groupId = cloneGroups[(UInt32)displayID];
				Int32 displayIndex = -1;
				Int32 firstCloneIndex = -1;
				Int32 index = 0;
				foreach (KeyValuePair<UInt32, UInt16> cloneGroup in cloneGroups)
				{
					if (cloneGroup.Key == displayID)
					{
						displayIndex = index;
					}
					if (cloneGroup.Value == groupId && cloneGroup.Key != displayID && firstCloneIndex == -1)
					{
						firstCloneIndex = index;
					}
					index++;
				}
				if (firstCloneIndex == -1 || firstCloneIndex > displayIndex)
				{
					return false;
				}
				Int32 firstCloneID = (Int32)cloneGroups.ElementAt(firstCloneIndex).Key;
				DCRotation firstOrientation = GetDisplayAdapter(firstCloneID).CurrentMode.Orientation;
				DCRotation orientation = GetDisplayAdapter(displayID).CurrentMode.Orientation;
				Boolean bFirstLandscape = firstOrientation == DCRotation.Identity || firstOrientation == DCRotation.Rotate180;
				Boolean bFirstPortrait = firstOrientation == DCRotation.Rotate90 || firstOrientation == DCRotation.Rotate270;
				Boolean bLandscape = orientation == DCRotation.Identity || orientation == DCRotation.Rotate180;
				Boolean bPortrait = orientation == DCRotation.Rotate90 || orientation == DCRotation.Rotate270;
				if ((bFirstLandscape && bPortrait) || (bFirstPortrait && bLandscape))
				{
					bRotatedChild = true;
				}
				return bRotatedChild;
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("IsFirstClone: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
				return bRotatedChild;
			}
		}

		private static Boolean IsLandscape(DMOrientation orientation)
		{
			if (orientation == DMOrientation.Default || orientation == DMOrientation.Rotate180)
			{
				return true;
			}
			return false;
		}

		private static Boolean IsPortrait(DMOrientation orientation)
		{
			// Returns true only for the 90 and 270 degree GDI orientations. ValidResolution uses
			// it to swap mode sizes before checking them.
			if (orientation == DMOrientation.Rotate90 || orientation == DMOrientation.Rotate270)
			{
				return true;
			}
			return false;
		}

		private static UInt32 GetScalingOption(DriverModeTable driverModes, Int16 width, Int16 height, Int16 refreshRate, Boolean portraitMode)
		{
			// Returns the usCompensation bits of the first driver entry matching size and rate,
			// with portrait sizes swapped first. It returns 0 when the table is invalid or nothing
			// matches.
			UInt32 scalingOption = 0;
			try
			{
				if (!driverModes.validModes)
				{
					return scalingOption;
				}
				if (portraitMode)
				{
					Int16 temp = width;
					width = height;
					height = temp;
				}
				IEnumerable<DriverModeInfo> matchingModes = driverModes.ModeTable.Where(p => p.usSourceX == width && p.usSourceY == height && p.usRefreshRate == refreshRate);
				if (matchingModes.Count() > 0)
				{
					scalingOption = matchingModes.FirstOrDefault().usCompensation;
					return scalingOption;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<AGSService>("GetScalingOption. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return scalingOption;
		}

		private static Boolean CustomScalingSupported(Int32 displayID)
		{
			// Reads bSupported from the record GetCustomScaling returns, including the freshly
			// constructed record returned for an unknown UID.
			CustomScaling customScaling = GetCustomScaling(displayID.ToString(CultureInfo.InvariantCulture));
			return customScaling.bSupported;
		}

		private static Boolean IsScalingSupported(ScalingType SupportedScaling, DCScaling Scaling)
		{
			// Maps a path scaling value to its ScalingType bit. Preferred, Unspecified and any
			// other value count as unsupported, so enumeration moves such displays to aspect-ratio
			// scaling.
			Boolean bSupported = false;
			try
			{
				switch (Scaling)
				{
					case DCScaling.Aspect_Ratio_Centered_Max:
						bSupported = SupportedScaling.HasFlag(ScalingType.AspectRatio);
						break;
					case DCScaling.Centered:
						bSupported = SupportedScaling.HasFlag(ScalingType.Centered);
						break;
					case DCScaling.Identity:
						bSupported = SupportedScaling.HasFlag(ScalingType.Identity);
						break;
					case DCScaling.Stretched:
						bSupported = SupportedScaling.HasFlag(ScalingType.Stretched);
						break;
					case DCScaling.CustomScaling:
						bSupported = SupportedScaling.HasFlag(ScalingType.CustomScaling);
						break;
					default:
						bSupported = false;
						break;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<AGSService>("IsScalingSupported. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return bSupported;
		}

		private static Boolean IsDriverModeSupported(DriverModeTable driverModes, Int32 width, Int32 height, Int32 refreshRate)
		{
			// An invalid table imposes no limit and returns true. Otherwise width, height and rate
			// must all match one driver entry exactly, so 1920x1080 at 59 does not match an entry
			// for 60.
			try
			{
				if (!driverModes.validModes)
				{
					return true;
				}
				IEnumerable<DriverModeInfo> matchingModes = driverModes.ModeTable.Where(p => p.usSourceX == width && p.usSourceY == height && p.usRefreshRate == refreshRate);
				if (matchingModes.Count() > 0)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<AGSService>("IsDriverModeSupported. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return false;
		}

		private static NativeMethods.NTStatus QueryDriverModeTable(Int32 displayID, ref DriverModeTable driverModes)
		{
			// Starts from an empty table marked invalid, so validModes turns true only when the
			// escape call succeeds and returns a table. Custom modes are queried whatever that
			// result was. If no escape interface is returned, the resulting exception is logged
			// and the table stays invalid.
			NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.Success;
			try
			{
				driverModes = new DriverModeTable() { displayID = displayID, validModes = false };
				EscapeCall escape = EscapeCall.GetEscapeInterface();
				ntStatus = escape.QueryModeTable(ref driverModes);
				if (ntStatus == NativeMethods.NTStatus.Success && driverModes.ModeTable != null)
				{
					driverModes.validModes = true;
				}
				driverModes.customModes = new MIVOVEXCustomMode();
				DisplayCustomMode.QueryCustomMode(displayID, ref driverModes.customModes);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<SystrayAppContext>("QueryDriverModeTable. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
			}
			return ntStatus;
		}
	}
}
