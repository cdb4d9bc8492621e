using IXROREL.CommonLibrary.Model.Bridge.Display;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// Output colour encoding and bits per component of one display, as read from and written to
    /// the driver.
    /// </summary>
    public struct OverrideOutputFormatPayload
    {
        public OverrideOutputEncoding OutputEncoding;
        public OverrideOutputBPC OutputBPC;
    }
}
