/*
 * Turns off panel self-refresh on AC power when a manufacturer value asks for it, and reads that
 * same PSRDisableInAC value back from a registry key. The two methods share no state: the first
 * goes through RegistryService and PowerManager, and the second queries the key through native
 * calls and releases the handle and buffer itself.
 */
using System;
using System.Runtime.InteropServices;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Power;

namespace MIVOVEX.ML.BackgroundSysTray.Customization
{
    public class PowerCustomization
    {
        public static bool DisablePSRInAC()
        {
            bool retValue = false;
            int dispPsrACOption = RegistryService.GetOEMCustomizationValue("PSRDisableInAC");
            // Only exactly 1 applies the change; 0, -1 or any other value leaves the plans alone
            // and the method returns false.
            if (1 == dispPsrACOption)
            {
                PowerManager.SetPanelSelfRefresh(false, PowerPlanTypes.Maximum_PowerSaving, PowerCharge.AC, null);
                PowerManager.SetPanelSelfRefresh(false, PowerPlanTypes.Modern_Standby, PowerCharge.AC, null);
                PowerManager.SetPanelSelfRefresh(false, PowerPlanTypes.Traditional_Balanced, PowerCharge.AC, null);
                retValue = true;
            }
            return retValue;
        }
        public static int GetDisablePSRInACInfo()
        {
            // Stays -1 when the handle is -1, the query fails or reading throws.
            int retValue = -1;
            IntPtr primaryAdapter = RegistryService.GetHKRHandle(false);
            IntPtr pData = IntPtr.Zero;
            if (primaryAdapter.ToInt64() != -1L)
            {
                try
                {
                    int length = 4; // register value DWORD type
                    int dataCount = 4; // Query 4 bytes (the length of DWORD).
                    // The buffer holds exactly one DWORD, which ReadInt32 below reads in full.
                    pData = Marshal.AllocHGlobal(dataCount);
                    NativeMethods.WinError queryResult = NativeMethods.RegQueryValueEx(primaryAdapter, "PSRDisableInAC", 0, ref length, pData, ref dataCount);
                    if (queryResult == NativeMethods.WinError.ERROR_SUCCESS && pData != IntPtr.Zero)
                    {
                        try
                        {
                            retValue = Marshal.ReadInt32(pData);
                            LoggingServices.Instance.WriteLine<PowerCustomization>("GetDisablePSRInACInfo. Gaming Value :" + retValue, LogLevel.DEBUG);
                        }
                        catch (Exception e)
                        {
                            LoggingServices.Instance.WriteLine<PowerCustomization>("GetDisablePSRInACInfo. Exception:" + e.Message + e.InnerException, LogLevel.ERROR);
                        }
                    }
                }
                catch (Exception exception)
                {
                    LoggingServices.Instance.WriteLine<PowerCustomization>("GetDisablePSRInACInfo. Exception:" + exception.Message + exception.InnerException, LogLevel.ERROR);
                }
                finally
                {
                    // Runs whether or not the query succeeded, so the key and the buffer are
                    // released once on every path past the -1 handle check.
                    if (primaryAdapter != IntPtr.Zero)
                    {
                        NativeMethods.RegCloseKey(primaryAdapter);
                    }
                    if (pData != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(pData);
                    }
                    primaryAdapter = IntPtr.Zero;
                }
            }
            return retValue;
        }
    }
}
