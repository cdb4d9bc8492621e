/*
 * Device-setup records passed to the SetupDi entry points (SP_DEVINFO_DATA, DEVPROPKEY).
 */
using System;
using System.Runtime.InteropServices;

namespace MIVOVEX.ML.BackgroundSysTray
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVINFO_DATA
    {
        public int cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DEVPROPKEY
    {
        public Guid fmtid;
        public uint pid;
    }
}
