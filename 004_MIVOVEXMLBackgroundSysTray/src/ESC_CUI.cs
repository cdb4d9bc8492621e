/*
 * Constants, flag codes, enums and plain structs used for escape calls and registry access
 * requests; no behavior is defined here.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceProcess;

namespace MIVOVEX.ML.BackgroundSysTray
{
    #region CUI Enum Types
    public enum EscapeConst
    {
        /// <summary>
        /// 260 matches the Windows MAX_PATH character limit.
        /// </summary>
        MAX_PATH = 260,
        MAX_STRING_LENGTH = 50,
        MAX_ACTIVE_DISPLAYS = 3,
        MAX_REG_BUFFER_SIZE = 2048,
        STRING_MAX_SIZE = 256,
    }

    /// <summary>
    /// Each error is a single bit, so several can be combined and tested with HasFlag or bitwise
    /// AND. Success is bit 0x1 rather than zero, so a value of 0 carries no flag at all, not
    /// NO_ERROR.
    /// </summary>
    [Flags]
    public enum EscapeError : uint
    {
        NO_ERROR = 0x00000001,                      //<New value
        ERROR_INVALID_SOURCE_ID = 0x00000002,
        ERROR_INVALID_TARGET_ID = 0x00000004,
        ERROR_INVALID_IMP_ORDINAL = 0x00000008,
        ERROR_INVALID_MODE_INFO_TYPE = 0x00000010,
        ERROR_INVALID_PINNED_MODE = 0x00000020,
        ERROR_NULL_TOPOLOGY = 0x00000040,
        ERROR_NO_PATHS = 0x00000080,
        ERROR_INVALID_DISPLAY_COMBINATION = 0x00000100,
        ERROR_MODES_NOT_COFUNCTIONAL = 0x00000200,
        ERROR_PATH_VALIDATION_FAILED = 0x00000400,
        ERROR_TOPOLOGY_VALIDATION_FAILED = 0x00000800,
        ERROR_VALIDATE_CFG_FAILED = 0x00001000,
        ERROR_VALIDATE_MODE_FAILED = 0x00002000,    //<New value
        ERROR_ADVISE_CFG_FAILED = 0x00004000,       //<New value
        ERROR_ADVISE_MODE_FAILED = 0x00008000,      //<New value
        ERROR_GET_CURRENT_CONFIG_FAILED = 0x00010000,
        ERROR_QUERY_PATH_INDEX_NOT_FOUND = 0x00020000,
        ERROR_OS_MODE_SET_ISSUE_WA = 0x00040000,    //<New value - OS Mode Missmatch Error - IGCC should check against OS & re-request for same mode of needed based on error
        ERROR_NO_MEMORY = 0x00080000,
        ERROR_INVALID_PARAMETER = 0x00100000,
        ERROR_INVALID_IDDC_ROTATION_ANGLE = 0x00200000,
        ERROR_INVALID_ROTATION_ANGLE = 0x00400000,
        ERROR_OS_INVALID_TRIED_WA = 0x00800000,
        ERROR_INVALID_COLLAGE_COMBINATION = 0x00400000,
        ERROR_COLLAGE_NOT_SUPPPORTED = 0x02000000,       //IGCC should return distinct error code when Collage/ Duplicate/ BestFit is requested
    }

    public enum MIVOVEXRegAccessType
    {
        GET_REG_VALUE,
        SET_REG_VALUE,
        SET_MEDIA_DWORD_VALUE
    }

    public enum MIVOVEXRegLocation
    {
        /// <summary>
        /// Values run 0 through 6 in declaration order; CUI_ESC_MAX_LOC is one past the last real
        /// location, which gives a count of 7.
        /// </summary>
        CUI_ESC_GENERIC = 0,
        CUI_ESC_MEDIA,
        CUI_ESC_D3D,
        CUI_ESC_DPP,
        CUI_ESC_MISC,
        CUI_ESC_WIN10XVP,
        CUI_ESC_WIN10WOW64XVP,
        CUI_ESC_MAX_LOC
    }

    /// <summary>
    /// Sequential layout with Pack = 1 gives a 4-byte block, with EscapeVersion at offset 0 and
    /// FileVersion at offset 2.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CUI_ESC_GET_VERSION_ARGS
    {
        public ushort EscapeVersion;
        public ushort FileVersion;
    }

    public struct GCPOSInfo
    {
        public uint WDDMVer;
        /// <summary>
        /// A bool field marshals by default as a 4-byte Win32 BOOL, not a single byte.
        /// </summary>
        public bool VMSSupport;
    }

    public struct GCPDVMTMemSize
    {
        public uint ulMinVidMemSize;
        public uint ulMaxVidMemSize;
        public uint ulInUseVidMemSize;
        public uint ulSystemMemTotal;
    }

    //CUI Reg Access
    public struct MIVOVEXRegAccess
    {
        /// <summary>
        /// The value name is a managed string, so this struct is not blittable and must be
        /// marshaled to be passed to native code.
        /// </summary>
        public string ValueName;
        public MIVOVEXRegLocation Location;
        public uint Size;
    }
    #endregion
}
