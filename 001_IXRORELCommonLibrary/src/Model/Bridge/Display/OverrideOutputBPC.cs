/*
 * Flags for output bits per component, one bit per depth. A mask of 0x0C means 8 and 10 bpc are
 * both present, and 0 means not supported.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    [Flags]
    public enum OverrideOutputBPC : uint
    {
        BPC_NOT_SUPPORTED = 0x00,
        BPC_DEFAULT = 0x01,
        BPC_6 = 0x02,
        BPC_8 = 0x04,
        BPC_10 = 0x08,
        BPC_12 = 0x10,
    }
}
