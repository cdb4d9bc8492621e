/*
 * Declares, inside the partial EscapeCallGen9 class, the codes and fixed-layout records that cross
 * between managed code and the display driver. Nearly every struct uses sequential layout with
 * Pack = 1, so field order and field types fix the exact byte image, and larger argument records
 * embed smaller ones by value. The only executable code is in CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS.
 * Its Set overloads write one of three payloads into the front of the shared displayParamData
 * buffer, and its three accessors read those same leading bytes back. The buffer is therefore
 * filled with Set before use and read with the matching accessor afterwards.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using MIVOVEX.DataAccessLibrary;

namespace MIVOVEX.ML.BackgroundSysTray
{
    /// <summary>
    /// Gen 9 specific escape call definitions
    /// </summary>
    public partial class EscapeCallGen9 : EscapeCall
    {
        #region SOC Wireless Display
        #region Public Enumerations
        /// <summary>
        /// Every value from 0 to 12 is set explicitly, so moving members around does not change
        /// their numbers; casting an out-of-range uint to this type still succeeds and yields an
        /// unnamed value.
        /// </summary>
        public enum COM_DEVICE_MODE : uint
        {
            COM_DDMODE_SINGLE_PIPE = 0,  		//!< ulMode = 0 corresponds to 1 independent adapter
            COM_DDMODE_DUALVIEW_TWIN = 1,  		//!< ulMode = 1 corresponds to 2 independent adapter
            COM_DDMODE_DUALVIEW_TWINPLUS = 2, 	//!< ulMode = 2 corresponds to 3 independent adapter
            COM_DDMODE_MDS = 3, 				//!< ulMode = 3 indicated MDS, and 4+ indicates Multi-displays
            COM_DDMODE_DUALVIEW_CINEMA = 4, 	//!< ulMode = 4  indicated Cinema mode.
            COM_DDMODE_DUALVIEW_MULTI = 5, 		//!< ulMode = 5  indicated this is the first time Multi Display was enabled
            COM_DDMODE_DUALVIEW_HOR_COLLAGE = 6, //!< ulMode = 6 corresponds to horizontal collage mode
            COM_DDMODE_DUALVIEW_VER_COLLAGE = 7, //!< ulMode = 7 corresponds to vertical collage mode
            COM_DDMODE_TRIVIEW = 8, 				//!< ulMode = 8 corresponds to TriView
            COM_DDMODE_QUADVIEW = 9,
            COM_DDMODE_TRIVIEW_CLONE = 10,
            COM_DDMODE_TRIVIEW_HOR_COLLAGE = 11,
            COM_DDMODE_TRIVIEW_VER_COLLAGE = 12,

        };
        #endregion


        #region Public Structures
        /// <summary>
        /// Bezel data structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_BEZEL_VALUES
        {
            /// <summary>
            /// Both offsets are signed 32-bit fields, so the pair is exactly 8 bytes with Pack = 1
            /// and either offset can hold a negative number.
            /// </summary>
            public int lBezelX;   //! Bezel X offset
            public int lBezelY;   //! Bezel Y offset
        };
        #endregion

        #region Wireless Display - Usages
        /// <summary>
        /// Numbering starts at 1, so the zero default of a new field of this type matches no named
        /// operation and has to be set explicitly.
        /// </summary>
        public enum CUI_ESC_CSC_OPERATION_TYPE : uint
        {
            CUI_ESC_GET_CSC_PARAMETERS = 0x01,
            CUI_ESC_SET_CSC_PARAMETERS = 0x02
        };

        /// <summary>
        /// CUI_ESC_eMaxCSCMatrixType (4) equals the number of matrix types before it, so it works
        /// as an exclusive upper bound when validating or iterating.
        /// </summary>
        public enum CUI_ESC_CSC_MATRIX_TYPE_EN : uint
        {
            CUI_ESC_eHueAndSaturationMatrixType = 0,
            CUI_ESC_eCustomWideGamutMatrixType = 1,
            CUI_ESC_eCustomGamutLUTMatrix = 2,
            CUI_ESC_eCustomNarrowGamutMatrixType = 3,
            CUI_ESC_eMaxCSCMatrixType = 4
        };

        /// <summary>
        /// The desktop and video flags are separate bits: 0x3 is exactly 0x1 | 0x2, so combining
        /// the two single flags with a bitwise OR yields the DesktopAndVideo member.
        /// </summary>
        public enum CUI_ESC_CSC_CUSTOM_FLAG_EN : uint
        {
            CUI_ESC_eEnCustomCSCForDesktop = 0x00000001,
            CUI_ESC_eEnCustomCSCForVideo = 0x00000002,
            CUI_ESC_eEnCustomCSCForDesktopAndVideo = 0x00000003
        };

        /// <summary>
        /// Zero means no conversion is active, so a zero-initialized CUI_ESC_CSCUNIT_CONFIG_PARAMS
        /// reports CUI_ESC_eCSC_NotActive.
        /// </summary>
        public enum CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN : uint
        {
            CUI_ESC_eCSC_NotActive = 0x00000000,
            CUI_ESC_eCSC_Rgb_Yuv = 0x00000001,
            CUI_ESC_eCSC_Rgb_Rgb = 0x00000002,
            CUI_ESC_eCSC_Yuv_Rgb = 0x00000003

        };


        /// <summary>
        /// Offsets 0 through 3 name four custom matrices and CUI_ESC_eMaxCustomWGMatrix (4) is
        /// their count; 4 × 9 coefficients equals the 36-float array in
        /// CUI_ESC_CSC_CUSTOM_WG_PARAMS.
        /// </summary>
        public enum CUI_ESC_CSC_WG_MATRIX_OFFSET_EN : uint
        {

            CUI_ESC_eCustomRGB601MatrixOffset = 0x00,
            CUI_ESC_eCustomRGB709MatrixOffset = 0x01,
            CUI_ESC_eCustomYUV601MatrixOffset = 0x02,
            CUI_ESC_eCustomYUV709MatrixOffset = 0x03,
            CUI_ESC_eMaxCustomWGMatrix = 0x04
        };
        #endregion

        #region Data Structures 

        /// <summary>
        /// There is no StructLayout attribute, so the C# default of sequential layout applies;
        /// three 4-byte floats give 12 bytes with no padding.
        /// </summary>
        public struct COORDINATE
        {
            public float x;
            public float y;
            public float z;
        };


        
        #endregion
        #region Public Enumeration (Gen-specific)
        /// <summary>
        /// List of escape functions
        /// </summary>
        public enum CUI_COM_FUNCTIONS : uint
        {
            /// <summary>
            /// The escape call is identified by each member's value, not by its position in the
            /// list, so these numbers must stay fixed. COM_ESC_ and SB_ESC_ members share a single
            /// numbering.
            /// </summary>
            COM_ESC_DETECT_DEVICE = 0,							//!< Detect Device
            COM_ESC_POWER_CONSERVATION = 1,						//!< Power Conservation
            COM_ESC_GET_VALID_CONFIGS = 2,						//!< Get Valid configurations	
            COM_ESC_CONVERT_RR_RATIONAL = 3,					//!< Convert RR Rational
            COM_ESC_QUERY_MODE_TABLE = 4,						//!< Query Mode Table
            COM_ESC_VALIDATE_OR_ADVISE_CONFIG_OR_MODE = 5,		//!< Validate or Advise Config or Mode
            COM_ESC_SET_S3D_MODE = 6,							//!< Set S3D Mode
            COM_ESC_GET_S3D_CAPS = 7,							//!< GET S3D Caps
            COM_ESC_GET_SET_DISPLAY_POWER_STATE = 8,			//!< Get-Set Display Power State
            COM_ESC_GET_SET_AUDIO_DATA = 9,						//!< Get-Set Audio Data
            COM_ESC_MODE_SET_NOTIFY = 10,						//!< Mode Set Notify
            COM_ESC_SET_BEZEL = 11,								//!< Set Bezel
            COM_ESC_GET_BEZEL = 12,								//!< Get Bezel
            COM_ESC_ENABLE_DISABLE_COLLAGE = 13,				//!< Enable/Disable collage mode
            COM_ESC_SMART_FRAME = 14,							//!< Smart Frame
            COM_ESC_GET_PANELFIT = 15,							//!< Get Panel fit	
            COM_ESC_GET_EVENTS = 16,							//!< Get events
            COM_ESC_GET_SET_COLORSPACE = 17,					//!< Get/Set color space conversion
            COM_ESC_GET_SET_CSC_COEFFICIENTS = 18,				//!< Get/Set CSC coefficients

            COM_ESC_QUERY_COMPENSATION_IN_TOPOLOGY = 19,			//!< Query compensation in current topology
            COM_ESC_QUERY_ROTATION_IN_TOPOLOGY = 20,			//!< Query rotation in current topology
            COM_ESC_QUERY_CURRENT_CONFIG = 21,					//!< Query cufrrent configuration
            COM_ESC_QUERY_PREF_MODE_IN_TOPOLOGY = 22,			//!< Query Preferred Mode in current topology
            COM_ESC_SET_GAMMA = 23,								//!< Set gamma
            COM_ESC_GET_LAST_APPLIED_GAMMA = 24,				//!< Get the last applied gamma
            COM_ESC_GET_DEFAULT_GAMMA = 25,						//!< Get the default gamma values
            COM_ESC_CUI_REGISTRY_DWORD = 26,					//!< Get Set registry parameter as dowrd
            COM_ESC_CUI_REGISTRY_BINARY = 27,					//!< Get Set registry parameter as binary
            COM_ESC_NVHG_GET_SET_DATA = 28,						//!< Get Set data corresponding to nVidia Hybrid graphics
            COM_ESC_NVHG_GET_SET_SCALING = 29,					//!< Get Set scaling corresponding to nVidia Hybrid graphics
            COM_ESC_GET_CURRENT_IGPU_STATUS_TPVTYPE = 30,		//!< Get the current IGPU Status, supported TPV type and handles multiple attached displays
            COM_ESC_ROTATION_NOTIFICATION_FOR_KVM = 31,			//!< Call rotation function even in case of pseudo clone rotation for KVM scenario 
            COM_ESC_GET_SET_HW_3DLUT = 32,						//!< Set and Get Hardware based 3D LUT feature
            COM_ESC_GET_CURSOR_SHAPE = 33,						//!< When input as zero, it displays cursor shape; else update cursor shape for grahics, frame, and/or swapchain in hybrid architecture 
            COM_ESC_GET_SET_VRR = 34,							//!< Get Set VRR        
            /// <summary>
            /// Numbering runs on unbroken from the COM_ESC_ entries into the SB_ESC_ entries at 35,
            /// so no new member may reuse a value already taken by either prefix.
            /// </summary>
            SB_ESC_SET_CUSTOM_SCALING = 35,						//!< Set Custom Scaling        
            SB_ESC_GET_SET_DISPLAY_PARAM = 36,					//!< Get Set Display Params (HDMI / AVI / ConnectorInfo)
            SB_ESC_I2C_ACCESS = 37,								//!< SDVO & DP accesses
            SB_ESC_ATOMIC_I2C_ACCESS = 38,						//!< DP Atomic I2C access
            SB_ESC_AUX_ACCESS = 39,								//!< DP AUX access
            SB_ESC_ADD_CUSTOM_MODE = 40,                        //!< Add Custom Mode
            SB_ESC_GET_CUSTOM_MODES = 41,                       //!< Get Custom Modes
            SB_ESC_REMOVE_CUSTOM_MODE = 42,                     //!< Remove the Custom Mode that was added.
            SB_ESC_GET_COMPLETE_DP_TOPOLOGY = 43,               //!< Get the complete DP topology.
            SB_ESC_SET_DP_TOPOLOGY = 44,                        //!< Set DP topology.
            SB_ESC_GET_DP_LEAF_INFO = 45,                       //!< Get info on leaf.

            /// <summary>
            /// The second block jumps from 45 to 200, which leaves 46 through 199 unnamed.
            /// </summary>
            COM_ESC_GET_EDID = 200,								//!< Get EDID of the panel
            COM_ESC_GET_SYSTEM_INFO = 201,						//!< Get system information
            SB_ESC_QUERY_DISPLAY_DETAILS = 202,                 //!< Query extended Display Details
            SB_ESC_GET_SET_LOCK_DISPLAY_CONFIG = 203,           //!< Get|Set lock display config on a display.
            COM_ESC_GET_SET_REMOVE_SCALING_IN_OS_MODELIST = 204, //!< Get|Set remove scaling in OS Mode list
            COM_ESC_HOT_PLUG_VIRTUAL_DISPLAY = 205,							//!< Hotplug/Modeset virtual display
            COM_ESC_BLOCK_VIRTUAL_DISPLAY_CAPTURE = 206,							//!< Blocks screen capture by virtual display apps
            COM_ESC_GET_VERSION = 207,							//!< Get version number of the escape call
            /// <summary>
            /// This member takes the implicit value 208, one past COM_ESC_GET_VERSION. Because of
            /// the unnamed gap from 46 to 199, it is an exclusive upper bound on codes and not a
            /// count of the 54 named functions.
            /// </summary>
            MAX_CUI_COM_FUNCTIONS								//!< Dreaded max value
        };
        #endregion

        #region Data Structures Gen9-Specific

        /// <summary>
        /// With Pack = 1 the eight rational entries follow stTopology with no padding.
        /// stRR_RationalInfo should be allocated with exactly 8 elements, because a shorter
        /// embedded array makes marshaling throw.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_CONVERT_RR_RATIONAL_ARGS
        {
            public CUI_ESC_TOPOLOGY stTopology;
            // RR_Rational Data
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public CUI_ESC_RR_RATIONAL_INFO[] stRR_RationalInfo;
        }

        /// <summary>
        /// Chipset information payload - gets filled in by the caller
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_CHIPSET_INFO
        {
            /// <summary>
            /// The sizes of these two enum types decide the offset at which bVirtualEnv falls.
            /// </summary>
            public CUI_ESC_PRODUCT_FAMILY eChipsetFamily;		//!< Chipset Family (enum as uint).
            public CUI_ESC_PLATFORM_TYPE  ePlatformType;		//!< Platform Type.
            /// <summary>
            /// This is a single byte, not a 4-byte BOOL, so it is read as zero or nonzero.
            /// </summary>
            public byte bVirtualEnv;							//!< Boolean. TRUE = Virtual, FALSE = Non-Virtual
        }

        /// <summary>
        /// CPU information payload - gets filled in by the caller
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct CUI_ESC_CPU_INFO
        {

            public CUI_ESC_CPU_ID eCPU_ID;
            /// <summary>
            /// ByValTStr with CharSet.Unicode reserves 256 UTF-16 characters (512 bytes) inline
            /// after eCPU_ID, and longer strings are truncated when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string wcAdpterType;
        }

        /// <summary>
        /// 
        ///		For VirtualVision Usages
        ///  
        /// </summary>
        /// 
        public enum CUI_ESC_DISPLAY_TYPE : uint
        {
            /// <summary>
            /// The values run from 0 to 4 without gaps, and CUI_ESC_MAX_DISPLAY_TYPES takes the
            /// implicit value 5, one past the LFP type.
            /// </summary>
            CUI_ESC_NULL_DISPLAY_TYPE = 0,	//!< Null display type
            CUI_ESC_CRT_TYPE = 1,	//!< CRT display type
            CUI_ESC_RESERVED_TYPE = 2, //!< Reserved for future use
            CUI_ESC_DFP_TYPE = 3, //!< DFP display type
            CUI_ESC_LFP_TYPE = 4, //!< LFP display type
            CUI_ESC_MAX_DISPLAY_TYPES	//! Max display types
        };

        /// <summary>
        /// This enum is private and one byte wide, so only code inside EscapeCallGen9, in any of
        /// its partial parts, can use it. MAX_TYPES (12) equals the number of members before it.
        /// </summary>
        private enum CUI_DISPLAY_TYPE : byte
        {
            UNKNOWN_TYPE = 0,
            CRT = 1,
            DVI = 2,
            HDMI = 3,
            DISPLAYPORT = 4,
            EMBEDDED_DISPLAYPORT = 5,
            LFP_MIPI = 6,
            WIRELESS_DISPLAY_TPV = 7,
            WDE = 8,
            WIRELESS_DISPLAY = 9,
            COLLAGE_DISPLAY = 10,
            TILED_DISPLAY = 11,
            MAX_TYPES = 12,
        };

        /// <summary>
        /// With Pack = 1 the list is 137 bytes: 4 for nDisplays, 128 for the 32 UIDs, 4 for
        /// ulDeviceConfig and 1 for ucConnectorIndex.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_DISPLAY_LIST
        {
            /// <summary>
            /// This is the number of leading ulDisplayUID entries that are counted. All 32 slots
            /// are marshaled regardless, so a count above 32 has no array slots behind it.
            /// </summary>
            public uint nDisplays;  //!< number of displays detected
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public uint[] ulDisplayUID;
            public uint ulDeviceConfig;  //!< Device configuration to be verified on display
            public byte ucConnectorIndex;   //!<  Display connector index relating to display type
        };

        /// <summary>
        /// The layout is 4 + 1 + 137 = 142 bytes, and the one-byte bInternalPortraitPanel sits
        /// directly before the embedded display list with no alignment padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_DETECT_DEVICE_ARGS
        {
            public uint ulescDetectDeviceFlags;
            public byte bInternalPortraitPanel;
            public CUI_ESC_DISPLAY_LIST DispList;
        };

        #endregion
        #region DISPLAY ESCAPE DEFINITION
        /// <summary>
        /// HDMI infoframe Escape Call
        /// </summary>
        public partial struct CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS
        {
            /// <summary>
            /// Only the first Marshal.SizeOf bytes of the AVI infoframe's byte image are copied
            /// into displayParamData. Any bytes past that point keep whatever a previous Set or
            /// driver call left there.
            /// </summary>
            public void Set(CUI_ESC_AVI_INFOFRAME_CUSTOM data)
            {
                uint structSize = (UInt32)Marshal.SizeOf(typeof(CUI_ESC_AVI_INFOFRAME_CUSTOM));
                byte[] bData = DriverInterface<CUI_ESC_AVI_INFOFRAME_CUSTOM>.GetByteArray(data);
                // If displayParamData or bData is null, or holds fewer than structSize bytes,
                // Array.Copy throws instead of truncating the copy.
                Array.Copy(bData, displayParamData, structSize);
            }
            /// <summary>
            /// This overload takes the same copy path using the HDMI parameter layout. All three
            /// Set overloads write from offset 0, so the one called last decides what the buffer
            /// holds.
            /// </summary>
            public void Set(CUI_ESC_HDMI_PARAMETERS data)
            {
                uint structSize = (UInt32)Marshal.SizeOf(typeof(CUI_ESC_HDMI_PARAMETERS));
                byte[] bData = DriverInterface<CUI_ESC_HDMI_PARAMETERS>.GetByteArray(data);
                Array.Copy(bData, displayParamData, structSize);
            }
            /// <summary>
            /// The connector-info variant overwrites the same leading bytes, so a single args value
            /// cannot carry connector data together with HDMI or AVI data.
            /// </summary>
            public void Set(CUI_ESC_GET_CONNECTOR_INFO data)
            {
                uint structSize = (UInt32)Marshal.SizeOf(typeof(CUI_ESC_GET_CONNECTOR_INFO));
                byte[] bData = DriverInterface<CUI_ESC_GET_CONNECTOR_INFO>.GetByteArray(data);
                Array.Copy(bData, displayParamData, structSize);
            }

            /// <summary>
            /// This reverses Set: it copies exactly Marshal.SizeOf(CUI_ESC_HDMI_PARAMETERS) leading
            /// bytes into a new array and rebuilds the struct with GetStructure. It never checks
            /// which payload was stored, so calling it after an AVI Set reads those bytes as HDMI
            /// parameters.
            /// </summary>
            public CUI_ESC_HDMI_PARAMETERS HDMIParamters()
            {
                uint structSize = (UInt32)Marshal.SizeOf(typeof(CUI_ESC_HDMI_PARAMETERS));
                byte[] bData = new byte[structSize];
                Array.Copy(displayParamData, bData, structSize);
                return DriverInterface<CUI_ESC_HDMI_PARAMETERS>.GetStructure(bData);
            }
            /// <summary>
            /// This reads the leading bytes as an AVI infoframe, so it belongs after
            /// Set(CUI_ESC_AVI_INFOFRAME_CUSTOM) or after a reply of that kind.
            /// </summary>
            public CUI_ESC_AVI_INFOFRAME_CUSTOM AVIInfoFrame()
            {
                uint structSize = (UInt32)Marshal.SizeOf(typeof(CUI_ESC_AVI_INFOFRAME_CUSTOM));
                byte[] bData = new byte[structSize];
                Array.Copy(displayParamData, bData, structSize);
                return DriverInterface<CUI_ESC_AVI_INFOFRAME_CUSTOM>.GetStructure(bData);
            }
            /// <summary>
            /// bData is sized from the connector-info struct, so Array.Copy throws if
            /// displayParamData holds fewer bytes than that size.
            /// </summary>
            public CUI_ESC_GET_CONNECTOR_INFO ConnectorInfo()
            {
                uint structSize = (UInt32)Marshal.SizeOf(typeof(CUI_ESC_GET_CONNECTOR_INFO));
                byte[] bData = new byte[structSize];
                Array.Copy(displayParamData, bData, structSize);
                return DriverInterface<CUI_ESC_GET_CONNECTOR_INFO>.GetStructure(bData);
            }
        }
        #endregion BEZEL & DISPLAY ESCAPE DEFINITION

        #region COM PowerConservation Escape Call definitions
        /// <summary>
        /// COM_ESC_POWER_CONSERVATION_ARGS:
        /// Structure used in COM_ESC_POWER_CONSERVATION  escape
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct COM_ESC_POWER_CONSERVATION_ARGS
        {
            /// <summary>
            /// Pack = 1 puts this byte at offset 0 with OpType directly after it, so every later
            /// offset depends on this field staying one byte wide.
            /// </summary>
            public byte OldVersion;             //! Old version check 
            public PWRCONS_OPERATION_TYPE OpType;  //! PWRCONS_OPERATION_TYPE
            public PWR_SRC_FLAG PwrSrcType;    //! PWR_SRC_FLAG
            public PWRCONS_OPERATION Operation; //! PWRCONS_OPERATION
            public PWRCONS_OPERATION_STATUS OpStatus;    //! PWRCONS_OPERATION_STATUS
            public PWRCONS_OPERATION_PARAMS OpParameters;  //! PWRCONS_OPERATION_PARAMS
        }

        #endregion

        #region IGA Mode COM Power State Control struct definitions
        /// <summary>
        /// There is no StructLayout attribute, so default packing applies. The 2-byte
        /// usOperatingMode is followed by 2 padding bytes and the four UIDs sit at offsets 4, 8, 12
        /// and 16, for 20 bytes in total; Pack = 1 would give 18.
        /// </summary>
        public struct CUI_ESC_DISP_CFG
        {
            public ushort usOperatingMode;  // CUI_ESC_DISPLAY_CONFIG
            public UInt32 DisplayUID1;
            public UInt32 DisplayUID2;
            public UInt32 DisplayUID3;
            public UInt32 DisplayUID4;
        };
        #endregion


        #region MISCELLANEOUS PROPRIETARY DEFINTIONS
        /// <summary>
        /// Payload used for CUI_ESC_COLLAGE_ARGS function
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS
        {
            /// <summary>
            /// eOperation is a 4-byte uint enum, so with Pack = 1 bCollage is at offset 4 and ulErr
            /// starts at offset 5.
            /// </summary>
            public CUI_ESC_ENABLE_DISABLE_COLLAGE_OP eOperation;	    //!< type of operation
            public byte bCollage;		        //!< true/false for collage enable
            public EscapeError ulErr;          //!< error mask
        }

        /// <summary>
        /// CUI_ESC_ENABLE_DISABLE_COLLAGE_OP: operation needed
        /// </summary>
        public enum CUI_ESC_ENABLE_DISABLE_COLLAGE_OP : uint
        {
            /// <summary>
            /// SET takes the implicit value 1, so a zero-initialized args struct asks for GET.
            /// </summary>
            CUI_ESC_COLLAGE_GET = 0x00,	//!< Get current collage mode
            CUI_ESC_COLLAGE_SET,			//!< Set the appropriate collage mode
        }

        /// <summary>
        /// Collage Mode type: enum of collage type
        /// </summary>
        [Flags]
        public enum CUI_ESC_COLLAGE_TYPE : uint
        {
            /// <summary>
            /// NON_COLLAGE is 0, so Enum.HasFlag(NON_COLLAGE) is true for every value and has to be
            /// tested with equality. The other three are separate bits and can be combined; for
            /// example, HORIZONTAL_COLLAGE | COLLAGE_MODE is 0x05.
            /// </summary>
            NON_COLLAGE = 0x00,
            HORIZONTAL_COLLAGE	 = 0x01,
            VERTICAL_COLLAGE	 = 0x02,
            COLLAGE_MODE	 = 0x04
        }

        #endregion

        #region BPC related Functions

        public enum CUI_ESC_COLORSPACE_SUPPORTED : uint
        {
            CUI_ESC_SUPPORTS_COLORSPACE_NONE = 0,
            CUI_ESC_SUPPORTS_COLORSPACE_YCbCr = 1,
            CUI_ESC_SUPPORTS_COLORSPACE_xvYCC = 2
        }

        /// <summary>
        /// COLOR SPACE - This enumerated type lists the color space types used by the driver
        /// </summary>
        public enum CUI_ESC_COLORSPACE_TYPES
        {
            /// <summary>
            /// No underlying type is given, so this enum is a signed int, which lets eInvalidSpace
            /// be -1. The implicit members run from eSRGB 0 to eRGB2020 6, with eMaxColorSpace at
            /// 7, and eCustomColorSpace jumps to 255, so a check against eMaxColorSpace rejects the
            /// custom value.
            /// </summary>
            CUI_ESC_eInvalidSpace = -1,
            CUI_ESC_eSRGB = 0,
            CUI_ESC_eYCrCb601,
            CUI_ESC_eYCrCb709,
            CUI_ESC_eYCrCb601_xvYCC,
            CUI_ESC_eYCrCb709_xvYCC,
            CUI_ESC_eYCrCb2020,
            CUI_ESC_eRGB2020,
            CUI_ESC_eMaxColorSpace,
            CUI_ESC_eCustomColorSpace = 255
        }
        #endregion

        #region CSC Coefficient Support
        #region CSC Enumerators

        #endregion

        #region Custom CSC Structures

        /// <summary>
        /// Structure of Custom CSC params
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_CSCUNIT_CONFIG_PARAMS
        {
            /// <summary>
            /// Nine floats plus the 4-byte mode make 40 bytes, and the array needs all 9 elements
            /// allocated before marshaling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public float[] flCSCCoefecients;
            public CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN eCSCMode;
        };

        /// <summary>
        /// Structure of WG CSC params
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_CSC_CUSTOM_WG_PARAMS
        {
            /// <summary>
            /// This field is a single byte, unlike the bool in CUI_CSC_CUSTOM_WG_PARAMS, which
            /// marshals as 4 bytes. That difference shifts every later offset, so the two structs
            /// are not interchangeable.
            /// </summary>
            public byte bEnable;            /**<b is TRUE when DPS HAL calls this function */
            public CUI_ESC_CSC_CUSTOM_FLAG_EN eFlag; /*!< Indicate if the custom rgb matrix is for Desktop, Video, or Both. */
            /// <summary>
            /// 36 floats (144 bytes) are followed by 17 LUT floats (68 bytes), and both arrays need
            /// their full lengths allocated before marshaling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
            public float[] flCSCCoefecients;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public float[] flGELUTCoefficients;
            public byte bEnableGamutExpansion;  // If this flag is set, GELUT is used in addition to WG.
            /// <summary>
            /// This record is embedded by value as 22 bytes: two flag bytes, a 4-byte color space
            /// and four 4-byte coordinates. With the surrounding fields the whole struct is 241
            /// bytes.
            /// </summary>
            public CUI_ESC_DISPLAY_CHROMATICITY_DETAILS stChromaticityDetails;
            // The below parameter is used to inform SOC whether Gamut Expansion particularly LUT is currently enabled or not
            public byte bIsGamutExpansionEnabled;
        };
        #endregion
        #endregion
        #region CUI Custom Mode Definitions

        /// <summary>
        /// Defines the different custom mode types
        /// </summary>
        public enum CUI_ESC_CUSTOM_MODE_TYPE : uint
        {
            /// <summary>
            /// ANY (3) is STANDARD (1) | DETAILED (2), so a bitwise AND with either single type is
            /// nonzero for ANY.
            /// </summary>
            CUI_ESC_STANDARD_CUSTOM_MODE_TYPE = 0x0001,       /*!< Standard custom mode */
            CUI_ESC_DETAILED_CUSTOM_MODE_TYPE = 0x0002,       /*!< Detailed custom mode */
            CUI_ESC_ANY_CUSTOM_MODE_TYPE = 0x0003,       /*!< Either Standard or Detailed custom mode */
        }

        /// <summary>
        /// Defines the timing formula type for detailed custom modes
        /// Standard custom modes always assume GTF timing formula
        /// </summary>
        public enum CUI_ESC_CUSTOM_MODE_TIMING_STD : uint
        {
            /// <summary>
            /// Numbering starts at 1, so the zero default of a new field names no timing formula.
            /// </summary>
            CUI_ESC_GTF_STD = 0x0001,       /*!< GTF timing formula */
            CUI_ESC_CVT_STD = 0x0002,       /*!< CVT timing formula */
            CUI_ESC_CVT_RB_STD = 0x0003,       /*!< CVT Reduced Blanking timing formula */
            CUI_ESC_CEA_861_B = 0x0004,       /*!< CEA-861-B timing */
            CUI_ESC_CEA_861_D = 0x0005        /*!< CEA-861-D timing */
        }


        /*!
         *  \brief  Error codes for custom modes
         *
         *  It defines all the possible error cases that were encountered
         *  and are handled via the ReturnValue bit mask in
         *  stCustomModeReport
         */
        public enum CUI_ESC_CUSTOMMODE_ERRORCODES : uint
        {
            /// <summary>
            /// The implicit numbering gives NO_ERROR 0 through UNDEFINED_ERROR_CODE 8. These are
            /// consecutive codes, not separate bits: 3 (DETAILED_CUSTOM_MODE_EXISTS) equals 1 | 2,
            /// so masking cannot tell them apart and they are compared for equality.
            /// </summary>
            CUI_ESC_CUSTOMMODE_NO_ERROR,     /*!<  Error code for no error */
            CUI_ESC_CUSTOMMODE_INVALID_PARAMETER,   /*!<  Error code for invalid parameter */
            CUI_ESC_CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS,   /*!<  Error code for Standard Custom Mode Exists */
            CUI_ESC_CUSTOMMODE_DETAILED_CUSTOM_MODE_EXISTS,   /*!<  Error code for Detialed Custom Mode Exists */
            CUI_ESC_CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS,   /*!<  Error code for Standard non-custom Mode Exists */
            CUI_ESC_CUSTOMMODE_INSUFFICIENT_MEMORY,   /*!<  Error code for Insufficient Memory when running the test */
            CUI_ESC_CUSTOMMODE_UNSUPPORTED_REFRESH_RATE,   /*!<  Error code for Unsupported Refresh Rate */
            CUI_ESC_CUSTOMMODE_UNSUPPORTED_TIMING,   /*!<  Error code for Unsupported Timing */
            CUI_ESC_CUSTOMMODE_UNDEFINED_ERROR_CODE
        }
        #endregion


        #region CUI Interface Functionds
        /// <summary>
        /// Some System Controls Escapes - Add Custom Mode
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_ADD_CUSTOM_MODE_ARGS
        {
            /// <summary>
            /// With Pack = 1 the offsets are 0 for ulDisplayID, 4 for bForcedAddition, 5 for the
            /// 4-byte eReturnValue and 9 for stCustomMode.
            /// </summary>
            public int ulDisplayID;
            public byte bForcedAddition;
            public CUI_ESC_CUSTOMMODE_ERRORCODES eReturnValue;
            public CUI_ESC_CUSTOM_MODE stCustomMode;
        }
        #endregion

        #region DP/HDMI 
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_AVI_IF
        {
            /// <summary>
            /// The buffer is a raw 17-byte array and must be allocated with 17 elements before
            /// marshaling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public byte[] ucAviBuf;
        };

        /// <summary>
        /// Defines if the content is either graphics, photo, cinema or game
        /// Values are as per the AVI InfoFrame spec defn
        /// </summary>
        [Flags]
        public enum CUI_ESC_AVI_IT_CONTENT : uint
        {
            /// <summary>
            /// NODATA and GRAPHICS share 0, and GAME (3) equals PHOTO | CINEMA. Despite [Flags],
            /// these behave as codes: HasFlag(PHOTO) is true for GAME, so values are compared with
            /// equality.
            /// </summary>
            CUI_ESC_AVI_ITC_NODATA = 0x00000000, //! Flag that indicates, No data
            CUI_ESC_AVI_ITC_GRAPHICS = 0x00000000, //! Flag that indicates, Graphics
            CUI_ESC_AVI_ITC_PHOTO = 0x00000001, //! Flag that indicates, Photos
            CUI_ESC_AVI_ITC_CINEMA = 0x00000002, //! Flag that indicates, Cinema
            CUI_ESC_AVI_ITC_GAME = 0x00000003  //! Flag that indicates, Game
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_AVI_IT_CONTENT_TYPE
        {
            /// <summary>
            /// These are four independent bytes, one per content kind, so several can be nonzero at
            /// once, unlike the single value held in dwITContentType.
            /// </summary>
            public byte bGraphicsContent;
            public byte bPhotoContent;
            public byte bCinemaContent;
            public byte bGameContent;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_AVI_INFOFRAME_CUSTOM
        {
            /// <summary>
            /// Pack = 1 places the 16-byte Guid at offset 0, and every later field follows at
            /// offsets fixed by this order with no padding.
            /// </summary>
            public Guid guid;                                //! GUID for identifying HDMI/DP
            public CUI_ESC_HDMI_COMMAND dwCommand;            //! Corresponds to CUI_ESC_CUSTOM_HDMI_COMMAND
            public CUI_ESC_INFOFRAME_FLAG dwFlags;            //! Corresponds to CUI_ESC_VSIF_FLAGS
            public CUI_ESC_HDMI_INFO_TYPE uiTypeCode;         //! CUI_ESC_AVI_INFO.
            public uint uiVersion;          //! HDMI version
            public uint uiLength;           //! Length of data specified as 13 for AVI Infoframe spec 1.3.
            public byte bR3R0Valid;          //! Indicates whether a valid aspect ratio is included or not.
            public byte bITContent;          //! Indicates whether IT is supported or not.
            /// <summary>
            /// byBarInfo must be allocated with exactly 8 elements for the marshaled layout to
            /// hold.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] byBarInfo;         //! Defines the bar infp shuch as left right and top bottom, etc.
            public uint dwActiveFormatAspectRatio;  //! CUI_ESC_HDMI_VERSIONS
            public uint dwNonUniformScaling;        // Underscan or Overscan Scaling. 
            public uint dwRGBYCCIndicator;
            public uint dwExtColorimetry;           //! HDMI 1.4 Data related to extended color spaces ( xvYCbCr601, xvYCbCr709 ) or as defined by CEA 861.3-3.3.3.2
            public uint dwPixelFactor;              //! HDMI 1.4 pixel repetition factor - Range - 0 to 9 inclusive ; 0= 1 pixel, 1=2 pixel, 2= 3 pixel etc
            /// <summary>
            /// Despite the b prefix this field is a uint, so it takes 4 bytes; changing it to a
            /// byte or bool would shift every field after it.
            /// </summary>
            public uint bBarInfoValid;               //! Bool - TRUE indicates valid and is used
            public uint dwColorimetry;              //! Colorimetry as specified in HDMI spec
            public uint dwAspectRatio;              //! CUI_ESC_HDMI_ASPECT_RATIOS
            public CUI_ESC_INFOFRAME_QRANGE dwQuantRange;          //! CUI_ESC_HDMI_QUANTIZATION_RANGE
            public uint dwVideoCode;                //! Next 7 bits is used for Video ID(HDMI Interface) / MST Source ID (for DP)
            public uint dwScanInfo;                 //!CUI_ESC_HDMI_SCAN_INFO
            public CUI_ESC_AVI_IT_CONTENT dwITContentType;//!CUI_ESC_HDMI_CONTENT_TYPE
            /// <summary>
            /// This record is embedded by value and adds 4 bytes, one per content kind, at the very
            /// end of the infoframe layout.
            /// </summary>
            public CUI_ESC_AVI_IT_CONTENT_TYPE stITContentCaps;//!CUI_ESC_HDMI_CONTENT_TYPE      
        }
        #endregion

        /// <summary>
        /// The layout is 2 + 20 + 20 = 42 bytes. usCompensation still takes its 2 bytes, so
        /// CustomCompX starts at offset 2.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_COMPENSATION_ARGS
        {
            public ushort usCompensation;       // Unused
            public CUI_ESC_CUSTOM_COMPENSATION_INFO CustomCompX; // Custom Comp X, Y
            public CUI_ESC_CUSTOM_COMPENSATION_INFO CustomCompY;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_CUSTOM_COMPENSATION_INFO
        {
            /// <summary>
            /// Five uints make this record 20 bytes with no padding.
            /// </summary>
            public uint ulMinCustomScaling;
            public uint ulMaxCustomScaling;
            public uint ulStep;
            public uint ulCurrentCustomScaling;
            public uint ulDefault;
        };

        /// <summary>
        /// No underlying type is given, so this is an int. Numbering starts at 1, so zero names no
        /// operation.
        /// </summary>
        public enum CUI_ESC_CUSTOM_SCALING_OP_TYPE
        {
            CUI_ESC_CUSTOM_SCALING_ENABLE = 1,
            CUI_ESC_CUSTOM_SCALING_DISABLE = 2,
            CUI_ESC_CUSTOM_SCALING_APPLY = 3
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_CSC_CUSTOM_WG_PARAMS
        {
            /// <summary>
            /// A bool marshals as a 4-byte Win32 BOOL even with Pack = 1, so the struct is 4 + 4 +
            /// 4 × 36 = 152 bytes, and each of the four matrices needs 9 elements.
            /// </summary>
            public bool bEnable;
            public uint dwFlag;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public float[] fLFPCSCMatrix_601;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public float[] fLFPCSCMatrix_709;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public float[] fLFPCSCMatrix_601_YUV;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public float[] fLFPCSCMatrix_709_YUV;
        };

        #region Display Capability Structures
        /// <summary>
        /// There is no StructLayout attribute, and each of the three bool fields marshals as a
        /// 4-byte BOOL, so Marshal.SizeOf gives 24 bytes.
        /// </summary>
        public struct CUI_DISPLAY_LACE
        {
            public uint dwDeviceUID;
            public bool LACESupported;
            public bool LACEEnabled;
            public bool DefaultLACE;
            public uint AgressivenessLevelCurrent;
            public uint AgressivenessLevelDefault;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_DISPLAY_CHROMATICITY_DETAILS
        {
            public byte bNarrowGamutChromacitySupported;
            public byte bOverrideEDIDChromaticityValues;
            /// <summary>
            /// The int-based color space type takes 4 bytes here, so the four coordinates start at
            /// offset 6.
            /// </summary>
            public CUI_ESC_COLORSPACE_TYPES eDisplayColorSpace;
            public CUI_ESC_CHROMATICITY_COORDINATE Red;
            public CUI_ESC_CHROMATICITY_COORDINATE Green;
            public CUI_ESC_CHROMATICITY_COORDINATE Blue;
            public CUI_ESC_CHROMATICITY_COORDINATE White;
        }


        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_DISPLAY_DEVICE_CAPS
        {
            /// <summary>
            /// The six ushorts fill offsets 0 to 11, with vertical before horizontal in both the
            /// current and native triples; bIsNativeInterlaced is at 12 and the capability flag at
            /// 13, so this order has to be kept.
            /// </summary>
            public ushort usVerticalRes;			// Set current resolution & refresh rate
            public ushort usHorizontalRes;
            public ushort usRefreshRate;
            public ushort usNativeVRes;			    // Set driver allowed Native Resolution & refresh rate
            public ushort usNativeHRes;
            public ushort usNativeRRate;
            public byte bIsNativeInterlaced;	    //!< is the native mode interlaced or Proggressive.. applicable only for TV type devices
            public CUI_ESC_DISPLAY_DEVICE_CAPS_FLAG stDisplayCapability;		// List of Supported display types
            public CUI_ESC_PSR_CAPS stPsrCapability;
            public CUI_ESC_DIAGNOSTIC_INFO stDiagInfo;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_DIAGNOSTIC_INFO
        {
            public CUI_ESC_HDCP_VERSION_INFO HdcpVersionInfo;
            public CUI_ESC_RESOLUTION_CAPABILITIES ResolutionCaps;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_DISPLAY_DEVICE_CAPS_FLAG
        {
            /// <summary>
            /// Despite the ul prefix this is a 16-bit ushort, so the mask has 16 bits and the
            /// enclosing record is 2 bytes.
            /// </summary>
            public ushort ulDisplaysCaps;		    //!< bitmask of supported displays
        }


        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_GAMMA_DATA
        {
            /// <summary>
            /// Three 1024-entry ushort tables of 2048 bytes each plus the 2-byte count give 6146
            /// bytes. Each array must be allocated with 1024 elements even when fewer are valid.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public ushort[] Red;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public ushort[] Green;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public ushort[] Blue;
            /// <summary>
            /// Table entries at or beyond this count are still marshaled, since all three tables
            /// always span 1024 entries.
            /// </summary>
            public ushort usValidEntries;
        }

        public enum CUI_ESC_GAMMA_LUT_TYPE : uint
        {
            /// <summary>
            /// RELATIVE is 0, so a zero-initialized field of this type means RELATIVE.
            /// </summary>
            CUI_ESC_LUT_TYPE_RELATIVE = 0x00,
            CUI_ESC_LUT_TYPE_ABSOLUTE = 0x01,
            CUI_ESC_LUT_TYPE_DEFAULT = 0x02
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_CHROMATICITY_COORDINATE
        {
            /// <summary>
            /// Both values are unsigned 16-bit (0 to 65535), and the four coordinate pairs in the
            /// chromaticity details take 16 bytes together.
            /// </summary>
            public ushort usXScaledBy1024;
            public ushort usYScaledBy1024;
        }

        public enum CUI_ESC_CPU_ID : uint
        {
            /// <summary>
            /// UNDEFINED is 0, so an unset field reads as undefined; the values rise by one through
            /// 0x0F, which is written as a short literal but has the same value, 15.
            /// </summary>
            CUI_ESC_CPU_UNDEFINED = 0x00000000,  //!< CPU is undefined.
            CUI_ESC_CPU_CORE_I3 = 0x00000001,  //!< CPU is Core i3.
            CUI_ESC_CPU_CORE_I5 = 0x00000002,  //!< CPU is Core i5.
            CUI_ESC_CPU_CORE_I7 = 0x00000003,  //!< CPU is Core i7.
            CUI_ESC_CPU_PENTIUM = 0x00000004,  //!< CPU is Pentium.
            CUI_ESC_CPU_CELERON = 0x00000005,  //!< CPU is Celeron.
            CUI_ESC_CPU_SUPER_SKU = 0x00000006,  //!< CPU is Super SKU.
            CUI_ESC_CPU_ATOM = 0x00000007,  //!<CPU is ATOM.
            CUI_ESC_CPU_WS = 0x00000008,  //!< CPU is WS.
            CUI_ESC_CPU_SERVER = 0x00000009,  //!< CPU is Server.
            CUI_ESC_CPU_MB_WORKSTATION = 0x0000000A,  //!< CPU is Mobile Workstation.
            CUI_ESC_CPU_DT_WORKSTATION = 0x0000000B,  //!< CPU is Desktop Workstation.
            CUI_ESC_CPU_M3 = 0x0000000C,  /*!< CPU is m3. */
            CUI_ESC_CPU_M5 = 0x0000000D,  /*!< CPU is m5. */
            CUI_ESC_CPU_M7 = 0x0000000E,  /*!< CPU is m7. */
            CUI_ESC_CPU_MEDIA_SERVER = 0x0F,  /*!< CPU is Media Server. */
        }
        #endregion
        #endregion
    }
}
