/*
 * Serializable data holder for one display's custom scaling, keyed by displayID, with flags and
 * unsigned X/Y values.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Display
{
    [Serializable]
    public class CustomScaling
    {
        public bool bEnabled;
        public bool bSupported;
        public int displayID;

        public uint customScalingX;
        public uint customScalingY;
    }
}
