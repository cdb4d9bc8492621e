using IXROREL.CommonLibrary.Model.Bridge;

namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// HDCP version in force on a display.
    /// </summary>
    public enum HDCPConstants
    {
        Disabled,
        HDCP1_X,
        HDCP2_X
    }

    /// <summary>
    /// Connector kind the driver reports for a display.
    /// </summary>
    public enum HDMIConstants
    {
        InternalOrDvi,
        HDMI
    }

    /// <summary>
    /// Scan order of a display mode.
    /// </summary>
    public enum SCAN_LINE_ORDER
    {
        LINE_SCAN_ORDER_NOT_DEFINED,
        LINE_SCAN_ORDER_INTERLACED,
        LINE_SCAN_ORDER_NOT_INTERLACED
    }

    /// <summary>
    /// Names one display: the adapter it hangs on and its id there.
    /// </summary>
    public class DisplayIdentificationData
    {
        public LUIDPayload LuidPayload { get; set; }

        public string DisplayId { get; set; }
    }
}
