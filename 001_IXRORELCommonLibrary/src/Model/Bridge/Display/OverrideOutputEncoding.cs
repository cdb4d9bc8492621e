/*
 * Flags for output encodings, one bit each. RGB together with YCBCR_444 makes 0x12, and 0 means
 * not supported.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    [Flags]
    public enum OverrideOutputEncoding : uint
    {
        ENC_NOT_SUPPORTED = 0x00,
        ENC_DEFAULT = 0x01,
        RGB = 0x02,
        YCBCR_420 = 0x04,
        YCBCR_422 = 0x08,
        YCBCR_444 = 0x10,
    }
}
