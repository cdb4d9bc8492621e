/*
 * Driver features reached through an escape interface object (EscapeCall.GetEscapeInterface and its
 * per-display / per-adapter overloads). The tray's EscapeCall implements it.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver
{
    public interface IEscapeInterface
    {
        NativeMethods.NTStatus GetOverrideOutputFormat(uint displayUID, ref OverrideOutputFormatPayload payload);

        NativeMethods.NTStatus SetOverrideOutputFormat(uint displayUID, OverrideOutputFormatPayload payload);

        void NotifyRotationChangeToDriver();

        /// <summary>JSON of the display's lock-display state (Supported, Enabled, Success).</summary>
        string GetLockDisplayConfigData();

        string SetLockDisplayConfigData(string data);
    }
}
