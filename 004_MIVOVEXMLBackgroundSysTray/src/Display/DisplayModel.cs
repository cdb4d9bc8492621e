/*
 * Declares the plain records that the display code passes between path enumeration, mode tables
 * and colour or connector queries. DisplayAdapter gathers one target's CCD path, driver mode
 * table, OS mode list, current and optimal modes, and features. DisplayMode is one entry of an OS
 * mode list, and DisplayCustomMode appends driver custom modes to such lists. Every record except
 * ConnectorFeatures is a struct and is copied on assignment, although the List and array fields
 * inside a copy still refer to the same collections.
 */
using IXROREL.CommonLibrary.Model.Bridge.Display;
using IXROREL.CommonLibrary.Model.Display;
using IXROREL.CommonLibrary.Model.System;
using System;
using System.Collections.Generic;

namespace MIVOVEX.ML.BackgroundSysTray
{
	/// <summary>
	/// HDMI sink answer of the driver: False/InternalOrDvi = not HDMI, True/HDMI = HDMI.
	/// </summary>
	public enum HDMIData
	{
		False = 0,
		/// <summary>
		/// InternalOrDvi has the same value as False, and HDMI the same as True, so comparing the
		/// alias names gives equal results. ToString on such a value may print either name.
		/// </summary>
		InternalOrDvi = 0,
		True = 1,
		HDMI = 1
	}
}

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
	/// <summary>
	/// Scaling choices as driver compensation bits.
	/// </summary>
	[Flags]
	public enum ScalingType
	{
		/// <summary>
		/// Bits combine. For example, DisplayCustomMode gives custom modes Centered | Stretched |
		/// AspectRatio = 0x7.
		/// </summary>
		Centered = 0x1,
		Stretched = 0x2,
		AspectRatio = 0x4,
		Identity = 0x8,
		CustomScaling = 0x10
	}

	public enum DisplayOperationMode
	{
		Unknown,
		Single,
		Clone,
		Extended
	}

	public enum RefreshRateType
	{
		NotSupported,
		TrueRefresh,
		PatternMatch
	}

	public struct DisplayMode
	{
		public String DeviceName;
		public Int32 DisplayUID;
		public Int32 Width;
		public Int32 Height;
		public Int32 RefreshRate;
		public UInt32 BitsPerPixel;
		public Int32 xPosition;
		public Int32 yPosition;
		public DisplayFixedOutput FixedOutput;
		public Boolean Interlaced;
		/// <summary>
		/// When this is set, Width and Height are stored swapped. AddCustomModeToModeTable compares
		/// the height against a custom width to match the two.
		/// </summary>
		public Boolean PortraitMode;
		public Boolean IsCustom;
		public DCScaling Scaling;
		public DCRotation Orientation;
		public ScalingType SupportedScaling;

		public override String ToString()
		{
			// For example, width 1920, height 1080, rate 60 and Interlaced set give "1920 x 1080
			// 60iHz". The "i" comes before "Hz".
			return Width + " x " + Height + " " + RefreshRate + (Interlaced ? "i" : "") + "Hz";
		}
	}

	public struct DriverModeInfo
	{
		public UInt16 usSourceX;
		public UInt16 usSourceY;
		public UInt16 usRefreshRate;
		public UInt16 usCompensation;
		public Boolean bHasTimingInfo;
		public DCVideoSignalInfo timingInfo;
	}

	/// <summary>
	/// Custom modes the driver holds for one display.
	/// </summary>
	public struct MIVOVEXCustomMode
	{
		/// <summary>
		/// QueryCustomMode assigns an empty array on null or failure. CustomModes also treats null
		/// as empty, so a default value is handled too.
		/// </summary>
		public EscapeCustomMode[] customModes;
	}

	public struct DriverModeTable
	{
		public Int32 displayID;
		public Boolean validModes;
		public List<DriverModeInfo> ModeTable;
		public MIVOVEXCustomMode customModes;
	}

	public struct DisplayProcessingFeature
	{
		public Boolean Supported;
		public ITContent CurrentITContent;
		public ITContent SupportedITContent;
	}

	public struct QuantizationRangeFeature
	{
		public Boolean Supported;
		public QRange CurrentQRange;
	}

	public struct AspectRatioFeature
	{
		public Boolean Supported;
		public AspectRatioFlags SupportedRatios;
		public AspectRatioFlags CurrentRatio;
	}

	/// <summary>
	/// This is a class inside the DisplayAdapter struct, so copies of an adapter share one
	/// ConnectorFeatures instance, and a change made through one copy shows in all of them.
	/// </summary>
	public class ConnectorFeatures
	{
		public AdaptiveSync adaptiveSync;
		public DisplayProcessingFeature displayProcessing;
		public QuantizationRangeFeature quantizationRange;
		public AspectRatioFeature aspectRatio;
	}

	/// <summary>
	/// One display target as enumerated by DisplayManager.
	/// </summary>
	public struct DisplayAdapter
	{
		public Boolean intelAdapter;
		public CoreFamily GenCore;
		public UInt32 deviceIndex;
		public DCPathInfo pathInfo;
		public Int32 targetID;
		public DCVideoOutputTechnology monitorType;
		public String moitorName;
		public Boolean Miracast;
		public String HWVendorID;
		public String HWDeviceID;
		public String HWRevisionID;
		/// <summary>
		/// GetInternalDisplayIDs returns this value for each adapter whose monitorType is Internal.
		/// </summary>
		public Int32 displayUID;
		public DisplayMode OptimalMode;
		public String OSDeviceName;
		public Int32 priorityOrder;
		public Boolean Removable;
		public DriverModeTable driverModes;
		public DisplayColorFeatureData displayColor;
		public ConnectorFeatures monitorFeatures;
		public List<DisplayMode> ModeTable;
		public DisplayMode CurrentMode;
		public Int32 xPos;
		public Int32 yPos;
		public Boolean Primary;
		public Boolean Active;
		public DisplayOperationMode OpMode;
	}
}
