/*
 * Declares managed mirrors of the Windows display configuration (CCD) types and the GDI DEVMODE
 * and DISPLAY_DEVICE structures, so they can be marshalled to and from native display calls. Enum
 * values and field order follow wingdi.h, so fields must not be reordered, retyped or resized. A
 * path record (DCPathInfo) points into a separate mode array through its modeInfoIdx fields. Each
 * DCModeInfo in that array holds a source mode, a target mode or a desktop image record, chosen by
 * infoType. Every device-info request starts with DCDeviceInfoHeader, whose type selects the
 * struct that follows it.
 */
using IXROREL.CommonLibrary.Model.Display;
using System;
using System.Runtime.InteropServices;

namespace MIVOVEX.ML.BackgroundSysTray
{
	/// <summary>
	/// Windows display configuration (CCD) and GDI display structures as the display code names them
	/// (DISPLAYCONFIG_* = DC*, DEVMODE, DISPLAY_DEVICE), laid out as in wingdi.h.
	/// </summary>
	[Flags]
	public enum QueryDisplayFlags : uint
	{
		/// <summary>
		/// Values match the QDC_* flags of QueryDisplayConfig. AllPaths, OnlyActivePaths and
		/// DatabaseCurrent are alternative queries, and VirtualModeAware can be ORed onto one of
		/// them to get the packed mode indices described on DCPathSourceInfo and DCPathTargetInfo.
		/// </summary>
		AllPaths = 0x00000001,
		OnlyActivePaths = 0x00000002,
		DatabaseCurrent = 0x00000004,
		VirtualModeAware = 0x00000010
	}

	[Flags]
	public enum SdcFlags : uint
	{
		/// <summary>
		/// Values match the SDC_* flags of SetDisplayConfig. The four Topology bits ask for a
		/// stored topology and have the same values as DCTopologyId. UseSuppliedDisplayConfig makes
		/// the call use the path and mode arrays that are passed in.
		/// </summary>
		TopologyInternal = 0x00000001,
		TopologyClone = 0x00000002,
		TopologyExtend = 0x00000004,
		TopologyExternal = 0x00000008,
		TopologySupplied = 0x00000010,
		UseSuppliedDisplayConfig = 0x00000020,
		/// <summary>
		/// Validate only checks a configuration, and Apply carries it out.
		/// </summary>
		Validate = 0x00000040,
		Apply = 0x00000080,
		NoOptimization = 0x00000100,
		SaveToDatabase = 0x00000200,
		AllowChanges = 0x00000400,
		PathPersistIfRequired = 0x00000800,
		ForceModeEnumeration = 0x00001000,
		AllowPathOrderChanges = 0x00002000,
		/// <summary>
		/// Tells SetDisplayConfig that the modeInfoIdx fields it receives hold packed 16-bit pairs
		/// rather than plain indices.
		/// </summary>
		VirtualModeAware = 0x00008000
	}

	/// <summary>
	/// The bit values equal the Topology* bits of SdcFlags, so a topology read here can be cast to
	/// SdcFlags and passed back unchanged.
	/// </summary>
	[Flags]
	public enum DCTopologyId : uint
	{
		None = 0,
		Internal = 0x00000001,
		Clone = 0x00000002,
		Extend = 0x00000004,
		External = 0x00000008
	}

	[Flags]
	public enum DCPathInfoFlags : uint
	{
		DCPathActive = 0x00000001,
		/// <summary>
		/// Set on a path whose modeInfoIdx values are packed 16-bit pairs.
		/// </summary>
		DCPathSupportVirtualMode = 0x00000008
	}

	public enum DCModeInfoType : uint
	{
		/// <summary>
		/// Selects which overlapping member of DCModeInfo holds valid data: Source means
		/// sourceMode, Target means targetMode and DesktopImage means desktopImageInfo.
		/// </summary>
		Source = 1,
		Target = 2,
		DesktopImage = 3
	}

	public enum DCDeviceInfoType : int
	{
		/// <summary>
		/// Each value goes in DCDeviceInfoHeader.type and pairs with one struct below:
		/// GetSourceName with DCSourceDeviceName, GetTargetName with DCTargetDeviceName,
		/// GetTargetPreferredMode with DCTargetPreferredMode, GetAdapterName with DCAdapterName,
		/// and GetTargetBaseType with DCTargetBaseType.
		/// </summary>
		GetSourceName = 1,
		GetTargetName = 2,
		GetTargetPreferredMode = 3,
		GetAdapterName = 4,
		GetTargetBaseType = 6
	}

	public enum DCRotation : uint
	{
		/// <summary>
		/// Counting starts at 1 for no rotation, so each value is one above the DMOrientation value
		/// for the same angle. For example, Rotate90 is 2 here and 1 in DMOrientation.
		/// </summary>
		Identity = 1,
		Rotate90 = 2,
		Rotate180 = 3,
		Rotate270 = 4
	}

	public enum DCScaling : uint
	{
		Unspecified = 0,
		Identity = 1,
		Centered = 2,
		Stretched = 3,
		Aspect_Ratio_Centered_Max = 4,
		CustomScaling = 5,
		/// <summary>
		/// Preferred is a value of its own and is not a bit to combine with the values above it.
		/// </summary>
		Preferred = 128
	}

	public enum DCScanLineOrdering : uint
	{
		Unspecified = 0,
		Progressive = 1,
		Interlaced = 2
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCRational
	{
		public UInt32 numerator;
		public UInt32 denominator;

		/// <summary>Rate rounded to whole hertz (0 when the denominator is 0).</summary>
		public UInt32 GetHz()
		{
			// Widening to UInt64 keeps numerator plus half the denominator from overflowing, and
			// adding half rounds to the nearest hertz. For example, 60000/1001 gives (60000 + 500)
			// / 1001 = 60.
			return denominator == 0 ? 0 : (UInt32)(((UInt64)numerator + denominator / 2) / denominator);
		}

		public void SetHz(UInt32 hz)
		{
			// Only whole rates can be stored this way. Reading one back through GetHz returns the
			// same number.
			numerator = hz;
			denominator = 1;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCRegion
	{
		public UInt32 cx;
		public UInt32 cy;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCPoint
	{
		public Int32 x;
		public Int32 y;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCRect
	{
		public Int32 left;
		public Int32 top;
		public Int32 right;
		public Int32 bottom;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCPathSourceInfo
	{
		public LUID adapterId;
		public UInt32 id;
		/// <summary>Mode index; with virtual-mode awareness the low 16 bits are the clone group
		/// and the high 16 bits the source mode index.</summary>
		public UInt32 modeInfoIdx;
		public UInt32 statusFlags;

		public UInt16 cloneGroupId
		{
			get { return (UInt16)(modeInfoIdx & 0xFFFF); }
			// The setter keeps the high half. For example, modeInfoIdx 0x00030002 reads as clone
			// group 2 and source mode 3, and setting the clone group to 5 gives 0x00030005.
			set { modeInfoIdx = (modeInfoIdx & 0xFFFF0000) | value; }
		}

		public UInt16 sourceModeIdx
		{
			get { return (UInt16)(modeInfoIdx >> 16); }
			// The setter keeps the low half and replaces the top 16 bits, so the two properties
			// can be set in either order.
			set { modeInfoIdx = (modeInfoIdx & 0xFFFF) | ((UInt32)value << 16); }
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCPathTargetInfo
	{
		public LUID adapterId;
		public UInt32 id;
		/// <summary>Mode index; with virtual-mode awareness the low 16 bits are the desktop image
		/// mode index and the high 16 bits the target mode index.</summary>
		public UInt32 modeInfoIdx;
		public DCVideoOutputTechnology outputTechnology;
		public DCRotation rotation;
		public DCScaling scaling;
		public DCRational refreshRate;
		public DCScanLineOrdering scanLineOrdering;
		/// <summary>
		/// Marshalled as a 4-byte Win32 BOOL, so the struct keeps the native field offsets that
		/// follow.
		/// </summary>
		[MarshalAs(UnmanagedType.Bool)]
		public Boolean targetAvailable;
		public UInt32 statusFlags;

		public UInt16 desktopModeIdx
		{
			get { return (UInt16)(modeInfoIdx & 0xFFFF); }
			// Uses the same split as DCPathSourceInfo, with the desktop image index in the low
			// half and the target mode index in the high half.
			set { modeInfoIdx = (modeInfoIdx & 0xFFFF0000) | value; }
		}

		public UInt16 targetModeIdx
		{
			get { return (UInt16)(modeInfoIdx >> 16); }
			set { modeInfoIdx = (modeInfoIdx & 0xFFFF) | ((UInt32)value << 16); }
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCPathInfo
	{
		public DCPathSourceInfo sourceInfo;
		public DCPathTargetInfo targetInfo;
		public DCPathInfoFlags flags;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCVideoSignalInfo
	{
		public UInt64 pixelRate;
		public DCRational hSyncFreq;
		public DCRational vSyncFreq;
		public DCRegion activeSize;
		public DCRegion totalSize;
		public UInt32 videoStandard;
		public DCScanLineOrdering ScanLineOrdering;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCTargetMode
	{
		public DCVideoSignalInfo targetVideoSignalInfo;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCSourceMode
	{
		public Int32 width;
		public Int32 height;
		public UInt32 pixelFormat;
		public DCPoint position;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCDesktopImageInfo
	{
		public DCPoint PathSourceSize;
		public DCRect DesktopImageRegion;
		public DCRect DesktopImageClip;
	}

	/// <summary>
	/// The explicit offsets reproduce the native union. All three mode members start at byte 16,
	/// after infoType, id and adapterId, so writing one overwrites the others. Only the member
	/// named by infoType holds meaningful data.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct DCModeInfo
	{
		[FieldOffset(0)]
		public DCModeInfoType infoType;
		[FieldOffset(4)]
		public UInt32 id;
		[FieldOffset(8)]
		public LUID adapterId;
		[FieldOffset(16)]
		public DCTargetMode targetMode;
		[FieldOffset(16)]
		public DCSourceMode sourceMode;
		[FieldOffset(16)]
		public DCDesktopImageInfo desktopImageInfo;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCDeviceInfoHeader
	{
		public DCDeviceInfoType type;
		/// <summary>
		/// The caller sets this to the byte size of the whole request struct, header included, for
		/// example with Marshal.SizeOf of DCTargetDeviceName.
		/// </summary>
		public UInt32 size;
		public LUID adapterId;
		public UInt32 id;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DCTargetDeviceName
	{
		public DCDeviceInfoHeader header;
		public UInt32 flags;
		public DCVideoOutputTechnology outputTechnology;
		public UInt16 edidManufactureId;
		public UInt16 edidProductCodeId;
		public UInt32 connectorInstance;
		/// <summary>
		/// ByValTStr with SizeConst 64 is an inline buffer of 64 UTF-16 characters. The managed
		/// string ends at the first null, and longer text is cut to fit.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public String monitorFriendlyDeviceName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public String monitorDevicePath;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DCSourceDeviceName
	{
		public DCDeviceInfoHeader header;
		/// <summary>
		/// This is the 32-character GDI device name that DEVMODE.dmDeviceName and
		/// DISPLAY_DEVICE.DeviceName also hold. It links a CCD source to GDI calls such as
		/// SetDisplayMode.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public String viewGdiDeviceName;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DCAdapterName
	{
		public DCDeviceInfoHeader header;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public String AdapterDevicePath;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCTargetPreferredMode
	{
		public DCDeviceInfoHeader header;
		public Int32 Width;
		public Int32 Height;
		public DCTargetMode TargetMode;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct DCTargetBaseType
	{
		public DCDeviceInfoHeader header;
		public DCVideoOutputTechnology OutputTechnology;
	}

	public enum DMOrientation : uint
	{
		/// <summary>
		/// Counting starts at 0 for no rotation, one below DCRotation. Converting between the two
		/// needs a +1 or -1 step, not a cast.
		/// </summary>
		Default = 0,
		Rotate90 = 1,
		Rotate180 = 2,
		Rotate270 = 3
	}

	public enum DisplayFixedOutput : uint
	{
		/// <summary>
		/// DEVMODE.dmDisplayFixedOutput is declared as UInt32, so these values are cast when stored
		/// there.
		/// </summary>
		Default = 0,
		Stretch = 1,
		Center = 2
	}

	[Flags]
	public enum DMFields : uint
	{
		/// <summary>
		/// ChangeDisplaySettingsEx applies only the DEVMODE fields whose bit is set in dmFields.
		/// For example, a size change needs DM_PELSWIDTH | DM_PELSHEIGHT = 0x00180000, and a rate
		/// change also needs DM_DISPLAYFREQUENCY.
		/// </summary>
		DM_BITSPERPEL = 0x00040000,
		DM_PELSWIDTH = 0x00080000,
		DM_PELSHEIGHT = 0x00100000,
		DM_DISPLAYFLAGS = 0x00200000,
		DM_DISPLAYFREQUENCY = 0x00400000,
		DM_POSITION = 0x00000020,
		DM_DISPLAYORIENTATION = 0x00000080,
		DM_DISPLAYFIXEDOUTPUT = 0x20000000
	}

	[Flags]
	public enum DMFlags : uint
	{
		DM_INTERLACED = 0x00000002
	}

	[Flags]
	public enum CDSFlags : uint
	{
		CDS_NONE = 0,
		CDS_UPDATEREGISTRY = 0x00000001,
		/// <summary>
		/// CDS_TEST checks whether the mode could be set without changing it. CDS_UPDATEREGISTRY
		/// also stores the mode so that it persists.
		/// </summary>
		CDS_TEST = 0x00000002
	}

	public enum ENUM_DISPLAY_SETTINGS_MODE : int
	{
		/// <summary>
		/// These negative values are passed as the mode number to read the current or stored mode.
		/// Non-negative numbers enumerate supported modes by index.
		/// </summary>
		ENUM_CURRENT_SETTINGS = -1,
		ENUM_REGISTRY_SETTINGS = -2
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DEVMODE
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public String dmDeviceName;
		public UInt16 dmSpecVersion;
		public UInt16 dmDriverVersion;
		/// <summary>
		/// Set dmSize to the marshalled size of this struct before any call, because the API reads
		/// dmSize to know how much of the struct is present.
		/// </summary>
		public UInt16 dmSize;
		public UInt16 dmDriverExtra;
		public UInt32 dmFields;
		/// <summary>
		/// dmPosition, dmDisplayOrientation and dmDisplayFixedOutput are the display side of the
		/// native union. Printer devices use these bytes for paper fields.
		/// </summary>
		public DCPoint dmPosition;
		public DMOrientation dmDisplayOrientation;
		public UInt32 dmDisplayFixedOutput;
		public Int16 dmColor;
		public Int16 dmDuplex;
		public Int16 dmYResolution;
		public Int16 dmTTOption;
		public Int16 dmCollate;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public String dmFormName;
		public UInt16 dmLogPixels;
		public UInt32 dmBitsPerPel;
		public Int32 dmPelsWidth;
		public Int32 dmPelsHeight;
		public DMFlags dmDisplayFlags;
		public UInt32 dmDisplayFrequency;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct DISPLAY_DEVICE
	{
		/// <summary>
		/// Set cb to the marshalled size of this struct before EnumDisplayDevices fills it in.
		/// </summary>
		public Int32 cb;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public String DeviceName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public String DeviceString;
		public UInt32 StateFlags;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public String DeviceID;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public String DeviceKey;
	}
}
