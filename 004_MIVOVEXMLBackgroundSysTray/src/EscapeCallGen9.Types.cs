/*
 * The escape transport records (header, raw buffer, D3DKMT escape block) and the Gen9 escape
 * argument records the EscapeCallGen9 parts send. Layouts are sequential with Pack = 1; the driver
 * side reads and writes the same records, so a record's byte image is fixed by its field order.
 */
using System;
using System.Runtime.InteropServices;
using MIVOVEX.ML.BackgroundSysTray.Display;

namespace MIVOVEX.ML.BackgroundSysTray
{
    /// <summary>Header in front of every escape payload (16 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GFX_ESCAPE_HEADER
    {
        /// <summary>
        /// The four fields take 16 bytes with no padding: ulMajorEscapeCode at offset 0, the two
        /// version words at 4 and 6, uiMinorEscapeCode at 8 and ulReserved at 12. Reordering any
        /// field moves offsets the driver reads.
        /// </summary>
        public uint ulMajorEscapeCode;
        public ushort usEscapeVersion;
        public ushort usFileVersion;
        public uint uiMinorEscapeCode;
        public uint ulReserved;
    }

    /// <summary>Variable-length payload: only rawData[0..dwSize) travels after the header.</summary>
    public struct RAWDATA
    {
        /// <summary>
        /// Only the first dwSize bytes of rawData are taken, so dwSize should not exceed
        /// rawData.Length.
        /// </summary>
        public uint dwSize;
        public byte[] rawData;
    }

    public enum D3DKMT_ESCAPETYPE : uint
    {
        /// <summary>
        /// Zero is the driver-private escape type of D3DKMTEscape and the only type declared here.
        /// With it, the driver reads pPrivateDriverData in its own format.
        /// </summary>
        D3DKMT_ESCAPE_DRIVERPRIVATE = 0
    }

    /// <summary>
    /// Unlike the escape records, this one keeps default packing so it matches the platform struct.
    /// On 64-bit, pPrivateDriverData falls at offset 16 and the record is 32 bytes; on 32-bit it is
    /// 28 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct D3DKMT_ESCAPE
    {
        public uint hAdapter;
        public uint hDevice;
        public D3DKMT_ESCAPETYPE Type;
        public uint Flags;
        /// <summary>
        /// Points to unmanaged memory that holds the escape header followed by its payload.
        /// PrivateDriverDataSize must give that block's length in bytes.
        /// </summary>
        public IntPtr pPrivateDriverData;
        public uint PrivateDriverDataSize;
        public uint hContext;
    }

    /// <summary>3D settings applied to every application (driver "Global" record).</summary>
    public struct D3DGlobalSettings
    {
        /// <summary>
        /// With no StructLayout this record gets default sequential packing, and its bool marshals
        /// as a 4-byte Win32 BOOL by default. D3DGlobalSettingsGen9 below packs the first two
        /// fields to 1-byte alignment and has no AdaptiveTessellation.
        /// </summary>
        public D3D_AIL ApplicationOptimalModeEnable;
        public bool ApplicationProfileExist;
        public D3D_AT AdaptiveTessellation;
    }

    /// <summary>Per-application 3D settings, stored as this record's bytes under the application name.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct D3DApplicationSettings
    {
        /// <summary>
        /// The enums sit back to back with no padding, each sized by its own underlying type.
        /// Changing one enum's base type therefore shifts strApplicationName.
        /// </summary>
        public D3D_ANISOTROPIC_FILTERING AnisotropicFilteringValue;
        public D3D_VERTICAL_SYNC VerticalSyncValue;
        public D3D_MSAA MSAAValue;
        public D3D_CMAA CMAAValue;
        public TEXTUREFILTER TextureFilterMode;
        /// <summary>
        /// ByValTStr with the Unicode CharSet reserves MAX_PATH UTF-16 characters, which is 2 *
        /// MAX_PATH bytes. A longer name is truncated and the last slot holds the terminating null,
        /// so at most MAX_PATH - 1 characters are kept.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)EscapeConst.MAX_PATH)]
        public string strApplicationName;
    }

    public partial class EscapeCallGen9
    {
        public struct PowerFeatures
        {
            /// <summary>
            /// Sixteen managed flags matching the bits described for
            /// PWRCONS_FEATURES.PowerFeatures. With no layout attribute each bool would marshal as
            /// 4 bytes, so this struct is not the byte image of that mask.
            /// </summary>
            public bool DPST, LACE, CXSR, FBC, GSV, DPS, RS, PSR, IPS, SS, DFPS, ADT, PVQC, DCC, SLPM, Reserved;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct D3DGlobalSettingsGen9
        {
            /// <summary>
            /// Pack = 1 removes padding, but the bool still marshals as a 4-byte BOOL, so the
            /// record is the enum's size plus 4 bytes.
            /// </summary>
            public D3D_AIL ApplicationOptimalModeEnable;
            public bool ApplicationProfileExist;
        }

        #region System information, display details, EDID, registry
        /// <summary>
        /// Values must equal the driver's family numbers. Any other number the driver reports still
        /// casts into this enum but matches no named member.
        /// </summary>
        public enum CUI_ESC_PRODUCT_FAMILY : uint   // numbered as GFX_PRODUCT_FAMILY
        {
            IGFX_UNKNOWN = 0,
            IGFX_SKYLAKE = 18,
            IGFX_JASPERLAKE = 0x1F
        }

        public enum CUI_ESC_PLATFORM_TYPE : uint    // numbered as PLATFORM_TYPE
        {
            PLATFORM_NONE = 0,
            PLATFORM_DESKTOP = 1,
            PLATFORM_MOBILE = 2
        }

        public enum BIOS_GOP_INFO_VERSION_TYPES : uint
        {
            BIOS_GOP_INFO_VERSION_TYPE_VBT = 0,
            BIOS_GOP_INFO_VERSION_TYPE_GOP = 1
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_DVMT_MEM_SIZE
        {
            /// <summary>
            /// Four consecutive uints make 16 bytes, so the record that embeds this one starts its
            /// next field at offset 16.
            /// </summary>
            public uint ulMinVidMemSize, ulMaxVidMemSize, ulInUseVidMemSize, ulSystemMemTotal;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_OS_INFO
        {
            /// <summary>
            /// With Pack = 1 this record is 5 bytes, ulWDDMVer followed by the one-byte
            /// bVMSSupport, with no trailing padding.
            /// </summary>
            public uint ulWDDMVer;
            public byte bVMSSupport;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_BIOS_GOP_INFO
        {
            public BIOS_GOP_INFO_VERSION_TYPES versionType;
            /// <summary>
            /// The array must hold at least 32 elements, or the record fails to marshal; allocate
            /// new byte[32] before sending.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] ucBuildNum;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_GET_SYSTEM_INFO_ARGS
        {
            /// <summary>
            /// Pack = 1 gives these offsets: dvmtMemSize at 0-15, ulskuFeatureList at 16, stOSInfo
            /// at 20-24, stBiosGopInfo at 25-60 (a 4-byte type plus 32 build bytes), and
            /// stChipSetInfo from 61.
            /// </summary>
            public CUI_ESC_DVMT_MEM_SIZE dvmtMemSize;
            public uint ulskuFeatureList;
            public CUI_ESC_OS_INFO stOSInfo;
            public CUI_ESC_BIOS_GOP_INFO stBiosGopInfo;
            public CUI_ESC_CHIPSET_INFO stChipSetInfo;
            public CUI_ESC_CPU_INFO stCPUInfo;
        }

        public enum CUI_ESC_PORT_TYPES : uint
        {
            CUI_ESC_NULL_PORT = 0,
            CUI_ESC_INTDPA_PORT = 9,        // internal DisplayPort (eDP panel)
            CUI_ESC_INTHDMIB_PORT = 11
        }

        public enum CUI_ESC_HDCP_VERSION : uint
        {
            CUI_ESC_INVALIDHDCPVERSION = 0,
            CUI_ESC_HDCP1_4 = 1,
            CUI_ESC_HDCP2_2 = 2
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_HDCP_VERSION_INFO
        {
            /// <summary>
            /// A zero-filled record reads as CUI_ESC_INVALIDHDCPVERSION, because that member is 0.
            /// </summary>
            public CUI_ESC_HDCP_VERSION MonitorHdcpVersion;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_PSR_CAPS
        {
            public byte bPsrSupported;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_RESOLUTION_CAPABILITIES
        {
            public ushort usMaxXRes, usMaxYRes;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS
        {
            /// <summary>
            /// Pack = 1 puts ePortType at offset 4 and stDisplayDeviceCaps at offset 8.
            /// </summary>
            public uint ulDisplayUID;
            public CUI_ESC_PORT_TYPES ePortType;
            public CUI_ESC_DISPLAY_DEVICE_CAPS stDisplayDeviceCaps;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_GET_EDID_ARGS
        {
            /// <summary>
            /// This UID is signed here while other records use uint; the four bytes on the wire are
            /// the same.
            /// </summary>
            public int ulDisplayUID;
            public uint ulEdidBlockNum;
            /// <summary>
            /// The record is 4 + 4 + 128 = 136 bytes. EdidData carries one 128-byte block, the
            /// block size set by the EDID standard, and must be allocated at that length to
            /// marshal.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] EdidData;
        }

        public enum CUI_ESC_REG_LOC : uint  // numbered as MIVOVEXRegLocation
        {
            /// <summary>
            /// Members after CUI_ESC_GENERIC take implicit values 1 to 6 in declaration order
            /// (CUI_ESC_D3D = 2, CUI_ESC_WIN10WOW64XVP = 6). Inserting or reordering a member
            /// shifts the numbers the driver receives.
            /// </summary>
            CUI_ESC_GENERIC = 0,
            CUI_ESC_MEDIA,
            CUI_ESC_D3D,
            CUI_ESC_DPP,
            CUI_ESC_MISC,
            CUI_ESC_WIN10XVP,
            CUI_ESC_WIN10WOW64XVP
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_REGISTRY_DWORD_ARGS
        {
            public uint Action;
            /// <summary>
            /// The name takes 2 * MAX_PATH bytes, so eLocation sits at offset 4 + 2 * MAX_PATH and
            /// dwValue four bytes after it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)EscapeConst.MAX_PATH)]
            public string pwszValueName;
            public CUI_ESC_REG_LOC eLocation;
            public uint dwValue;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_REGISTRY_BINARY_ARGS
        {
            public uint Action;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)EscapeConst.MAX_PATH)]
            public string pwszValueName;
            public CUI_ESC_REG_LOC eLocation;
            /// <summary>
            /// Gives how many leading bytes of buffer count. The array itself must still hold at
            /// least MAX_REG_BUFFER_SIZE elements for marshaling.
            /// </summary>
            public uint dwSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)EscapeConst.MAX_REG_BUFFER_SIZE)]
            public byte[] buffer;
        }
        #endregion

        #region Topology, modes, scaling
        public enum CUI_ESC_MODE_INFO_TYPE : uint
        {
            MODE_INFO_CURRENT = 0,
            MODE_LIST_NUM_ONLY_QUERIED = 1,
            MODE_LIST_DETAILS_QUERIED = 2,
            MODE_INFO_SCALING_QUERIED = 3
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_PATH_MODE_INFO
        {
            /// <summary>
            /// Pack = 1 leaves the three ushorts at offsets 0, 2 and 4 and starts
            /// stCurrentCompensation at 6, unaligned.
            /// </summary>
            public ushort usSourceX, usSourceY, usRefreshRate;
            public CUI_ESC_COMPENSATION_ARGS stCurrentCompensation;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_PATH_INFO
        {
            public uint ulTargetId;
            public CUI_ESC_MODE_INFO_TYPE eModeInfoType;
            public CUI_ESC_PATH_MODE_INFO stModeInfo;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_TOPOLOGY
        {
            /// <summary>
            /// Counts the used entries of stPathInfo. The array always marshals with
            /// CUI_ESC_MAX_PATHS entries, so it must be allocated at full length, and entries from
            /// index ulNumOfPaths up are filler.
            /// </summary>
            public uint ulNumOfPaths;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_MAX_PATHS)]
            public CUI_ESC_PATH_INFO[] stPathInfo;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_QUERY_CURRENT_CONFIG_ARGS
        {
            public CUI_ESC_TOPOLOGY stTopology;
        }

        /// <summary>Fixed part of the mode table reply; CUI_ESC_MODE_INFO records follow it.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_QUERY_MODE_TABLE_ARGS
        {
            public CUI_ESC_TOPOLOGY stCuiTopology;
            /// <summary>
            /// The CUI_ESC_MODE_INFO records begin right after this fixed part, at an offset equal
            /// to its marshaled size, and follow back to back. For example, with ulNumOfModes = 3
            /// there are three records, each the size of one CUI_ESC_MODE_INFO.
            /// </summary>
            public uint ulNumOfModes;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_MODE_INFO
        {
            /// <summary>
            /// Same leading layout as CUI_ESC_PATH_MODE_INFO: three ushorts at 0, 2 and 4, then the
            /// compensation block at 6.
            /// </summary>
            public ushort usSourceX, usSourceY, usRefreshRate;
            public CUI_ESC_COMPENSATION_ARGS stCompensationCaps;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_RR_RATIONAL_INFO
        {
            /// <summary>
            /// Rates are stored as numerator and denominator pairs, so a fractional rate is kept
            /// exactly. For example, 60000 / 1001 gives about 59.94 Hz, which a whole-number field
            /// would round.
            /// </summary>
            public uint ulVSyncNumerator, ulVSyncDenominator, ulHSyncNumerator, ulHSyncDenominator;
            public uint ulPixelRate, ulHActive, ulVActive, ulHTotal, ulVTotal;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_SET_CUSTOM_SCALING_ARGS
        {
            public int ulDisplayUID;
            public CUI_ESC_CUSTOM_SCALING_OP_TYPE eCustomScalingOpType;
            public uint ulCustomScalingX, ulCustomScalingY;
        }
        #endregion

        #region Colour: gamma, CSC, colour space
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_SET_GAMMA_ARGS
        {
            public int ulDeviceUID;
            public CUI_ESC_GAMMA_LUT_TYPE eLUTType;
            public CUI_ESC_GAMMA_DATA GammaData;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_GET_DEFAULT_GAMMA_ARGS
        {
            public int ulDeviceUID;
            public CUI_ESC_GAMMA_DATA GammaData;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS
        {
            /// <summary>
            /// This ID is eight bytes, unlike the 4-byte UIDs in other records, so
            /// eCSCOperationType starts at offset 8.
            /// </summary>
            public long ulDisplayID;
            public CUI_ESC_CSC_OPERATION_TYPE eCSCOperationType;
            public CUI_ESC_CSC_MATRIX_TYPE_EN eMatrixType;
            public byte bCSCFeatureSupport;
            public byte bIsWGFeatureSuported;
            public CUI_ESC_CSCUNIT_CONFIG_PARAMS stConfigParams;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG
        {
            /// <summary>
            /// Shares its first three fields with CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS, but the
            /// second flag byte and the trailing parameter block differ. The two records are
            /// therefore not interchangeable.
            /// </summary>
            public long ulDisplayID;
            public CUI_ESC_CSC_OPERATION_TYPE eCSCOperationType;
            public CUI_ESC_CSC_MATRIX_TYPE_EN eMatrixType;
            public byte bIsWGFeatureSuported;
            public byte bIsNarrowGamutFeatureSuported;
            public CUI_ESC_CSC_CUSTOM_WG_PARAMS stCustomWGParams;
        }

        public enum CUI_ESC_OPERATION_TYPE : uint
        {
            CUI_ESC_COLORSPACE_OPTYPE_GET = 1,
            CUI_ESC_COLORSPACE_OPTYPE_SET = 2
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_GET_SET_COLORSPACE
        {
            public int ulDisplayUID;
            public CUI_ESC_OPERATION_TYPE OpType;
            /// <summary>
            /// Pack = 1 puts this byte at offset 8 and eColorspace directly after it at 9,
            /// unaligned.
            /// </summary>
            public byte bEnablePreference;
            public CUI_ESC_COLORSPACE_SUPPORTED eColorspace;
        }
        #endregion

        #region Custom modes
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_GET_CUSTOM_MODES_ARGS
        {
            public int ulDisplayID;
            public uint ulNumberOfCustomModes;
            public CUI_ESC_CUSTOMMODE_ERRORCODES eReturnValue;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_STANDARD_CUSTOM_MODE
        {
            public ushort usXRes, usYRes;
            public byte ucRRValue, ucBppMask, ucScanTypeMask, ucUnderScanPerct;
            public CUI_ESC_CUSTOM_MODE_TIMING_STD eTimingStd;
            public byte bInterlaced;

            /// <summary>
            /// Copies field by field from the public mode type. eTimingStd is converted by numeric
            /// value, so CUI_ESC_CUSTOM_MODE_TIMING_STD and Gen9_ModeTimingStd must number their
            /// members alike.
            /// </summary>
            public void Set(Gen9BasicCustomMode mode)
            {
                usXRes = mode.usXRes;
                usYRes = mode.usYRes;
                ucRRValue = mode.ucRRValue;
                ucBppMask = mode.ucBppMask;
                ucScanTypeMask = mode.ucScanTypeMask;
                ucUnderScanPerct = mode.ucUnderScanPerct;
                eTimingStd = (CUI_ESC_CUSTOM_MODE_TIMING_STD)mode.eTimingStd;
                bInterlaced = mode.bInterlaced;
            }

            /// <summary>
            /// Reverses Set, with the same numeric cast of eTimingStd back to Gen9_ModeTimingStd.
            /// </summary>
            public Gen9BasicCustomMode Get()
            {
                return new Gen9BasicCustomMode
                {
                    usXRes = usXRes, usYRes = usYRes, ucRRValue = ucRRValue, ucBppMask = ucBppMask, ucScanTypeMask = ucScanTypeMask,
                    ucUnderScanPerct = ucUnderScanPerct, eTimingStd = (Gen9_ModeTimingStd)eTimingStd, bInterlaced = bInterlaced
                };
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_DETAILED_CUSTOM_MODE
        {
            /// <summary>
            /// Six bytes followed by ten ushorts make 6 + 20 = 26 bytes, which fits the 32-byte
            /// modeData of CUI_ESC_CUSTOM_MODE with six bytes to spare.
            /// </summary>
            public byte ucBppMask, ucPolarityMask, bHSyncPolarity, bVSyncPolarity, ucScanTypeMask, bInterlaced;
            public ushort usHActive, usHFrontPorch, usHBackPorch, usHSyncWidth, usHScanRate;
            public ushort usVActive, usVFrontPorch, usVBackPorch, usVSyncWidth, usVScanRate;

            /// <summary>
            /// Copies all sixteen fields one to one. A field added to this record must also be
            /// added here, in Get, and in Gen9AdvancedCustomMode.
            /// </summary>
            public void Set(Gen9AdvancedCustomMode m)
            {
                ucBppMask = m.ucBppMask;
                ucPolarityMask = m.ucPolarityMask;
                bHSyncPolarity = m.bHSyncPolarity;
                bVSyncPolarity = m.bVSyncPolarity;
                ucScanTypeMask = m.ucScanTypeMask;
                bInterlaced = m.bInterlaced;
                usHActive = m.usHActive;
                usHFrontPorch = m.usHFrontPorch;
                usHBackPorch = m.usHBackPorch;
                usHSyncWidth = m.usHSyncWidth;
                usHScanRate = m.usHScanRate;
                usVActive = m.usVActive;
                usVFrontPorch = m.usVFrontPorch;
                usVBackPorch = m.usVBackPorch;
                usVSyncWidth = m.usVSyncWidth;
                usVScanRate = m.usVScanRate;
            }

            public Gen9AdvancedCustomMode Get()
            {
                return new Gen9AdvancedCustomMode
                {
                    ucBppMask = ucBppMask, ucPolarityMask = ucPolarityMask, bHSyncPolarity = bHSyncPolarity, bVSyncPolarity = bVSyncPolarity,
                    ucScanTypeMask = ucScanTypeMask, bInterlaced = bInterlaced,
                    usHActive = usHActive, usHFrontPorch = usHFrontPorch, usHBackPorch = usHBackPorch, usHSyncWidth = usHSyncWidth, usHScanRate = usHScanRate,
                    usVActive = usVActive, usVFrontPorch = usVFrontPorch, usVBackPorch = usVBackPorch, usVSyncWidth = usVSyncWidth, usVScanRate = usVScanRate
                };
            }
        }

        /// <summary>A standard or a detailed custom mode, tagged by eCustomModeType, in one byte area.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_CUSTOM_MODE
        {
            /// <summary>
            /// Also the marshaled length of modeData. It must cover the larger of the standard and
            /// detailed layouts; the detailed one is 26 bytes.
            /// </summary>
            private const int ModeDataSize = 32;
            public CUI_ESC_CUSTOM_MODE_TYPE eCustomModeType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ModeDataSize)]
            public byte[] modeData;

            /// <summary>
            /// Reads modeData as the standard layout without checking eCustomModeType, so callers
            /// must test the tag first. A null modeData reads as 32 zero bytes.
            /// </summary>
            public CUI_ESC_STANDARD_CUSTOM_MODE GetStandardMode() => DriverInterface<CUI_ESC_STANDARD_CUSTOM_MODE>.GetStructure(modeData ?? new byte[ModeDataSize]);
            public CUI_ESC_DETAILED_CUSTOM_MODE GetDetailedMode() => DriverInterface<CUI_ESC_DETAILED_CUSTOM_MODE>.GetStructure(modeData ?? new byte[ModeDataSize]);
            /// <summary>
            /// Turns the mode into bytes and stores them together with the matching tag through
            /// SetData.
            /// </summary>
            public void SetStandardMode(CUI_ESC_STANDARD_CUSTOM_MODE mode) => SetData(CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE, DriverInterface<CUI_ESC_STANDARD_CUSTOM_MODE>.GetByteArray(mode));
            public void SetDetailedMode(CUI_ESC_DETAILED_CUSTOM_MODE mode) => SetData(CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE, DriverInterface<CUI_ESC_DETAILED_CUSTOM_MODE>.GetByteArray(mode));
            /// <summary>
            /// Zeroes the bytes but leaves eCustomModeType unchanged.
            /// </summary>
            public void Clear() => modeData = new byte[ModeDataSize];

            private void SetData(CUI_ESC_CUSTOM_MODE_TYPE type, byte[] data)
            {
                // Setting the tag in the same step as the bytes keeps the two in agreement after
                // every Set call.
                eCustomModeType = type;
                // A fresh zeroed array drops earlier contents: a 26-byte detailed mode leaves
                // bytes 26-31 at zero, and data longer than 32 bytes is cut to 32.
                modeData = new byte[ModeDataSize];
                Array.Copy(data, modeData, Math.Min(data.Length, ModeDataSize));
            }
        }
        #endregion

        #region Display parameters (AVI infoframe, HDMI, connector)
        public enum CUI_ESC_HDMI_COMMAND : uint
        {
            CUI_ESC_HDMI_COMMAND_GET = 1,
            CUI_ESC_HDMI_COMMAND_SET = 2
        }

        public enum CUI_ESC_HDMI_INFO_TYPE : uint
        {
            CUI_ESC_AVI_TYPE = 2
        }

        [Flags]
        public enum CUI_ESC_INFOFRAME_FLAG : uint
        {
            CUI_ESC_AVI_FLAG_ITCONTENT = 0x1,
            CUI_ESC_AVI_FLAG_RGB_QUANT_RANGE = 0x2,
            CUI_ESC_AVI_FLAG_PAR_INFO = 0x4
        }

        public enum CUI_ESC_INFOFRAME_QRANGE : uint
        {
            CUI_ESC_QRANGE_DEFAULT = 0,
            CUI_ESC_QRANGE_LIMITED = 1,
            CUI_ESC_QRANGE_FULL = 2
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_HDMI_PARAMETERS
        {
            /// <summary>
            /// A Guid is 16 bytes, so dwCommand sits at offset 16 and dwHDMIVersion at 20, 24 bytes
            /// in all. CUI_ESC_GET_CONNECTOR_INFO has the same shape with dwConnectorType last.
            /// </summary>
            public Guid guid;
            public CUI_ESC_HDMI_COMMAND dwCommand;
            public uint dwHDMIVersion;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CUI_ESC_GET_CONNECTOR_INFO
        {
            public Guid guid;
            public CUI_ESC_HDMI_COMMAND dwCommand;
            public uint dwConnectorType;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public partial struct CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS
        {
            private const int DisplayParamDataSize = 128;   // holds the largest payload (AVI infoframe)
            public uint ulDisplayUID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = DisplayParamDataSize)]
            public byte[] displayParamData;

            /// <summary>
            /// Use this constructor: it allocates the 128-byte buffer the marshaler needs, making a
            /// 132-byte record. The parameterless default leaves displayParamData null.
            /// </summary>
            public CUI_ESC_GET_SET_DISPLAY_PARAM_ARGS(uint displayID)
            {
                ulDisplayUID = displayID;
                displayParamData = new byte[DisplayParamDataSize];
            }
        }
        #endregion

        #region Power conservation
        public enum PWRCONS_OPERATION_TYPE : uint
        {
            PWRCONS_OPTYPE_GET = 1,
            PWRCONS_OPTYPE_SET = 2
        }

        public enum PWR_SRC_FLAG : uint
        {
            /// <summary>
            /// PWR_SRC_FLAG numbers AC as 1, while PWRCONS_PWR_SRC, the type of PwrSrcType, numbers
            /// AC as 0. Passing one where the other is expected selects the wrong source.
            /// </summary>
            PWR_AC = 1,
            PWR_DC = 2
        }

        public enum PWRCONS_OPERATION : uint
        {
            PWRCONS_OP_FEATURE_SETTINGS = 1
        }

        public enum PWRCONS_OPERATION_STATUS : uint
        {
            PWRCONS_OPSTATUS_SUCCESS = 0,
            PWRCONS_OPSTATUS_INVALID_PARAMETER = 1
        }

        public enum PWRCONS_PWR_SRC : uint
        {
            PWRCONS_PWR_AC = 0,
            PWRCONS_PWR_DC = 1
        }

        public enum PWRCONS_USER_POWER_PLAN : uint
        {
            PWRCONS_PLAN_BEST_POWER_SAVINGS = 0,
            PWRCONS_PLAN_BETTER_POWER_SAVINGS = 1,
            PWRCONS_PLAN_DISABLE_POWER_SAVINGS = 2
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_FEATURES
        {
            public uint PowerFeatures;  // bit per PowerFeatures member (DPST = 2 ... SLPM = 0x8000)
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_POLICY
        {
            /// <summary>
            /// Two 32-bit masks, 8 bytes in all: Supported first, then Enabled.
            /// </summary>
            public PWRCONS_FEATURES Supported;
            public PWRCONS_FEATURES Enabled;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_DPST_PARAM
        {
            public uint IsEPSMSupported, IsEPSMEnabled, UserMaximumAggrLevel, NumOfAvailableAggrLevel;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_DPS_PARAM
        {
            /// <summary>
            /// Sixteen uints make 64 bytes. The ten rate slots are separate fields at offsets 8
            /// through 47.
            /// </summary>
            public uint BaseLowRefreshRate, DpsParamsReturnCode;
            public uint DpsRefreshRate0, DpsRefreshRate1, DpsRefreshRate2, DpsRefreshRate3, DpsRefreshRate4;
            public uint DpsRefreshRate5, DpsRefreshRate6, DpsRefreshRate7, DpsRefreshRate8, DpsRefreshRate9;
            public uint IsMFD, IsSupportForStaticDRRS, LastUserSelectedModeSetRR, NumOfRefreshRates;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_OP_FEATURE_SETTINGS_PARAM
        {
            /// <summary>
            /// Both enums are uint-based, so with Pack = 1 the offsets are PwrSrcType 0, PowerPlan
            /// 4, Policy 8, DpstParams 16 and DpsParams 32, for 96 bytes in total.
            /// </summary>
            public PWRCONS_PWR_SRC PwrSrcType;
            public PWRCONS_USER_POWER_PLAN PowerPlan;
            public PWRCONS_POLICY Policy;
            public PWRCONS_DPST_PARAM DpstParams;
            public PWRCONS_DPS_PARAM DpsParams;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_OPERATION_PARAMS
        {
            /// <summary>
            /// The only member, matching PWRCONS_OPERATION, whose only value is
            /// PWRCONS_OP_FEATURE_SETTINGS.
            /// </summary>
            public PWRCONS_OP_FEATURE_SETTINGS_PARAM FeatureSettingsParam;
        }
        #endregion
    }
}
