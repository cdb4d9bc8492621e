/*
 * Declares the value sets and data shapes for 3D settings, graphics product families, media
 * feature bits, and platform and system information; it holds no logic. Several enums are marked
 * Flags so their values can be combined, and MIVOVEXSystemInformation nests MIVOVEXPlatformInfo by value.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MIVOVEX.ML.BackgroundSysTray
{
    /// <summary>
    /// As a Flags enum, its zero member is the empty mask: ToString gives that name only for 0, and
    /// a value such as 0x006 prints as the names of both set bits.
    /// </summary>
    [Flags]
    public enum D3D_ANISOTROPIC_FILTERING : uint
    {
        CUSTOM_ANISOTROPIC_APPLICATION_CHOICE = 0x000,
        CUSTOM_ANISOTROPIC_2X = 0x002,
        CUSTOM_ANISOTROPIC_4X = 0x004,
        CUSTOM_ANISOTROPIC_8X = 0x008,
        CUSTOM_ANISOTROPIC_16X = 0x010
    }

    /// <summary>
    /// Here 0 means enable and 1 disable, the same as D3D_AIL, so a zero-filled value reads as
    /// enabled.
    /// </summary>
    public enum D3D_AT : uint
    {
        CUSTOM_AT_ENABLE = 0x000,
        CUSTOM_AT_DISABLE = 0x001
    }

    [Flags]
    public enum D3D_MSAA : uint
    {
        CUSTOM_MSAA_APPLICATION_CHOICE = 0x000,
        CUSTOM_MSAA_DISABLED = 0x001,
        CUSTOM_MSAA_2X = 0x002,
        CUSTOM_MSAA_4X = 0x004,
        CUSTOM_MSAA_8X = 0x008,
        CUSTOM_MSAA_16X = 0x010
    }

    public enum D3D_VERTICAL_SYNC : uint
    {
        CUSTOM_VSYNC_APPLICATION_CHOICE = 0x000,
        CUSTOM_VSYNC_ALWAYS_ON = 0x001,
        CUSTOM_VSYNC_ALWAYS_OFF = 0x002
    }

    public enum D3D_AIL : uint
    {
        AIL_ENABLE = 0x000,
        AIL_DISABLE = 0x001
    }

    public enum D3D_CMAA : uint
    {
        D3D_CMAA_SETTING_TURN_OFF = 0x000,
        D3D_CMAA_OVERRIDE_APPLICATION = 0x001,
        D3D_CMAA_ENHANCE_APPLICATION = 0x002
    }

    public enum TEXTUREFILTER : uint
    {
        TRILINEAR_FILTER_PERFORMANCE = 0x0000,
        TRILINEAR_FILTER_QUALITY = 0x0001
    }

    /// <summary>
    /// Unnumbered members count up from the one before: IGFX_UNKNOWN is 0 and IGFX_LAKEFIELD is 30,
    /// so the implicit sequence reaches 0x1F at IGFX_JASPERLAKE anyway.
    /// </summary>
    public enum GFX_PRODUCT_FAMILY
    {
        IGFX_UNKNOWN,
        IGFX_GRANTSDALE_G,
        IGFX_ALVISO_G,
        IGFX_LAKEPORT_G,
        IGFX_CALISTOGA_G,
        IGFX_BROADWATER_G,
        IGFX_CRESTLINE_G,
        IGFX_BEARLAKE_G,
        IGFX_CANTIGA_G,
        IGFX_CEDARVIEW_G,
        IGFX_EAGLELAKE_G,
        IGFX_IRONLAKE_G,
        IGFX_GT,
        IGFX_IVYBRIDGE,
        IGFX_HASWELL,
        IGFX_VALLEYVIEW,
        IGFX_BROADWELL,
        IGFX_CHERRYVIEW,
        IGFX_SKYLAKE,
        IGFX_KABYLAKE,
        IGFX_COFFEELAKE,
        IGFX_WILLOWVIEW,
        IGFX_BROXTON,
        IGFX_GEMINILAKE,
        IGFX_GLENVIEW,
        IGFX_GOLDWATERLAKE,
        IGFX_CANNONLAKE,
        IGFX_CNX_G,
        IGFX_ICELAKE,
        IGFX_ICELAKE_LP,
        IGFX_LAKEFIELD,
        IGFX_JASPERLAKE = 0x1F,
        /// <summary>
        /// IGFX_ELKHARTLAKE shares 0x1F with IGFX_JASPERLAKE, and counting resumes from it:
        /// IGFX_LAKEFIELD_R is 32 and IGFX_ALDERLAKE_UH is 37.
        /// </summary>
        IGFX_ELKHARTLAKE = 0x1F,
        IGFX_LAKEFIELD_R,
        IGFX_TIGERLAKE_LP,
        IGFX_RYEFIELD,
        IGFX_ROCKETLAKE,
        IGFX_ALDERLAKE_S,
        IGFX_ALDERLAKE_UH,
        IGFX_DG1 = 1210,
        IGFX_XE_HP = 1260,
        IGFX_TIGERLAKE_HP = 1250,
        IGFX_DG2 = 1270,
        /// <summary>
        /// Follows 1270, so IGFX_PVC is 1271, one below IGFX_MAX_PRODUCT.
        /// </summary>
        IGFX_PVC,
        IGFX_MAX_PRODUCT = 1272,
        IGFX_GENNEXT = 0x7FFFFFFE,
        PRODUCT_FAMILY_FORCE_ULONG = 0x7FFFFFFF,
    }

    [Flags]
    public enum MEDIA_FEATURE_SUPPORTED : uint
    {
        /// <summary>
        /// No member uses bit 1 (value 2), so the named bits are 0 and 2 through 12.
        /// </summary>
        VIDEO_CVT = (1 << 0),
        VIDEO_FMD = (1 << 2),
        VIDEO_NOISE = (1 << 3),
        VIDEO_PROCAMP = (1 << 4),
        VIDEO_NLAS = (1 << 5),
        VIDEO_SHARPNESS = (1 << 6),
        VIDEO_TCC = (1 << 7),
        VIDEO_STE = (1 << 8),
        VIDEO_ACE = (1 << 9),
        VIDEO_IS = (1 << 10),
        VIDEO_GC = (1 << 11),
        VIDEO_GE = (1 << 12)
    }

    /// <summary>
    /// Two 32-bit halves of a 64-bit identifier, with LowPart first in field order.
    /// </summary>
    public struct LUID
    {
        public uint
        LowPart;
        public uint
        HighPart;
    }

    public struct MIVOVEXPlatformInfo
    {
        public GFX_PRODUCT_FAMILY ProductFamily;
        public PLATFORM_TYPE PlatformType;
        public INTEL_CPUTYPE CPUType;
        public UInt32 DeviceID;
        public GFX_GT_TYPE GTType;
        public UInt16 RevID;
        public string AdapterString;
        public string ChipTypeString;
    }

    public struct MIVOVEXSystemInformation
    {
        public GCPDVMTMemSize DVMTMemSize;
        public MIVOVEXPlatformInfo MivovexPlatformInfo;
        public GCPOSInfo OSInfo;
        public string GOPVersion;
        public UInt32 FeatureList;
    }
}
