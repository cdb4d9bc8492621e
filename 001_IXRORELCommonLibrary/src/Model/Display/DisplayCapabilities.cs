/*
 * Three plain property bags: HDCPData and HDMIData each pair a constants value with a Success
 * flag, while DisplayCapabilities combines HDCP state with HDMI capability.
 */
namespace IXROREL.CommonLibrary.Model.Display
{
    public class DisplayCapabilities
    {
        public HDCPConstants HDCPEnabled { get; set; }
        public bool HDMICapable { get; set; }
    }

    public class HDCPData
    {
        public HDCPConstants HDCPConstants { get; set; }
        public bool Success { get; set; }
    }

    public class HDMIData
    {
        public HDMIConstants HDMIConstants { get; set; }
        public bool Success { get; set; }
    }
}
