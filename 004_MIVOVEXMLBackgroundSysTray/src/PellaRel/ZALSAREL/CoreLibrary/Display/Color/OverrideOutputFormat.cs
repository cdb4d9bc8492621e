/*
 * Reads and overrides a display's output colour encoding and bits per colour through the driver
 * escape interface. The two setters each fill one field and mark the other with its NOT_SUPPORTED
 * value. SetSupportedEncoderAndBPC reads the current format and copies the current value into any
 * field that is still marked, then writes the merged payload. The merge step keeps the setting
 * that the caller did not name. Failures are logged, not thrown, and the caller gets an NTStatus
 * or a default payload.
 */
using System;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge.Display;

using PellaRel.ZALSAREL.CoreLibrary.Driver;
using EscapeCall = MIVOVEX.ML.BackgroundSysTray.EscapeCall;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using DisplayManager = MIVOVEX.ML.BackgroundSysTray.Display.DisplayManager;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Color
{
    public static class OverrideOutputFormat
    {
        /// <summary>
        /// Takes displayUID as the index itself, with no check against DisplayManager. If the
        /// escape call throws, the caller gets a freshly constructed, unfilled payload.
        /// </summary>
        public static OverrideOutputFormatPayload GetSupportedEncoderAndBPC(int displayUID)
        {
            OverrideOutputFormatPayload colorValuePayload = new OverrideOutputFormatPayload();
            try
            {
                IEscapeInterface EscapeInterface = new EscapeCall().GetEscapeInterface(displayUID);
                EscapeInterface.GetOverrideOutputFormat(Convert.ToUInt32(displayUID), ref colorValuePayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ColorFomatLogger>("SetColorFormat. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }
            return colorValuePayload;
        }
        public static NativeMethods.NTStatus SetColorFormat(string displayUID, int colorFormat)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidParameters;
            try
            {
                OverrideOutputFormatPayload colorValuePayload = new OverrideOutputFormatPayload();
                // The int is cast straight to the enum, so values outside the defined members pass
                // through unchecked.
                colorValuePayload.OutputEncoding = (OverrideOutputEncoding)Convert.ToUInt32(colorFormat);
                // The NOT_SUPPORTED value tells SetSupportedEncoderAndBPC to keep the display's
                // current bits per colour.
                colorValuePayload.OutputBPC = OverrideOutputBPC.BPC_NOT_SUPPORTED;
                // If this call throws, ntStatus is never reassigned and InvalidParameters is
                // returned.
                ntStatus = SetSupportedEncoderAndBPC(displayUID, colorValuePayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ColorFomatLogger>("SetColorFormat. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }

            return ntStatus;
        }
        public static NativeMethods.NTStatus SetColorDepth(string displayUID, int colorDepth)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidParameters;
            try
            {
                OverrideOutputFormatPayload colorValuePayload = new OverrideOutputFormatPayload();
                // For example, SetColorDepth(id, d) sends the current encoding unchanged, paired
                // with the BPC d.
                colorValuePayload.OutputEncoding = OverrideOutputEncoding.ENC_NOT_SUPPORTED;
                colorValuePayload.OutputBPC = (OverrideOutputBPC)Convert.ToUInt32(colorDepth);
                ntStatus = SetSupportedEncoderAndBPC(displayUID, colorValuePayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ColorFomatLogger>("SetColorDepth. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
            }

            return ntStatus;
        }
        private static NativeMethods.NTStatus SetSupportedEncoderAndBPC(string displayUID, OverrideOutputFormatPayload colorValuePayload)
        {
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.InvalidParameters;
            // Maps the string UID to a display index, so an unknown UID returns InvalidParameters
            // without any driver call.
            int displayIndex = DisplayManager.IsDisplayIDValid(displayUID);
            if (displayIndex != DisplayManager.InvalidDisplayID)
            {
                IEscapeInterface EscapeInterface = new EscapeCall().GetEscapeInterface(displayIndex);
                OverrideOutputFormatPayload currentColorValuePayload = new OverrideOutputFormatPayload();
                // If the read fails, that status is returned and nothing is written.
                ntStatus = EscapeInterface.GetOverrideOutputFormat(Convert.ToUInt32(displayIndex), ref currentColorValuePayload);
                if (ntStatus == NativeMethods.NTStatus.Success)
                {
                    if (colorValuePayload.OutputBPC == OverrideOutputBPC.BPC_NOT_SUPPORTED)
                    {
                        colorValuePayload.OutputBPC = currentColorValuePayload.OutputBPC;
                    }
                    if (colorValuePayload.OutputEncoding == OverrideOutputEncoding.ENC_NOT_SUPPORTED)
                    {
                        colorValuePayload.OutputEncoding = currentColorValuePayload.OutputEncoding;
                    }
                    // The returned status comes from this write, but the internal-display step
                    // below runs whether or not the write succeeded.
                    ntStatus = EscapeInterface.SetOverrideOutputFormat(Convert.ToUInt32(displayIndex), colorValuePayload);
                    var internalDisplayIDs = DisplayManager.GetInternalDisplayIDs();
                    // When the changed display is internal, SetDummyDriverMode runs once for each
                    // matching entry in the list.
                    foreach (int internalDisplayID in internalDisplayIDs)
                    {
                        if (internalDisplayID == displayIndex)
                        {
                            DisplayManager.SetDummyDriverMode();
                        }
                    }
                }
            }
            return ntStatus;
        }
    }

    /// <summary>
    /// Serves only as the type argument that tags this file's log lines.
    /// </summary>
    public class ColorFomatLogger
    {
    }
}
