/*
 * A mutable value struct holding a display's refresh rate range and its variable refresh flags.
 * Copies are independent, so changing a copy does not affect the original.
 */
using IXROREL.CommonLibrary.Model.Bridge.Display;

namespace IXROREL.CommonLibrary.Model.Display
{
    public struct AdaptiveSync
    {
        public uint MaxRefreshRate;
        public uint MinRefreshRate;
        public bool VRREnable;   //// can be either CFPS or VRR enable
        public bool VRRDefault;
        public bool Supported;
        public bool VRRHighFPSEnabled;
        public bool VRRHLowFPSEnabled;
    }
}
