using IXROREL.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// Custom modes the driver holds, as DisplayManager uses them while it builds mode tables.
    /// </summary>
    public static partial class DisplayCustomMode
    {
        /// <summary>
        /// Reads the driver's custom modes for one display.
        /// </summary>
        public static void QueryCustomMode(int displayID, ref MIVOVEXCustomMode customMode)
        {
            try
            {
                EscapeCustomMode[] modes = null;
                EscapeCall.GetEscapeInterface().GetCustomModes(displayID, ref modes);
                customMode.customModes = modes ?? new EscapeCustomMode[0];
            }
            catch (Exception ex)
            {
                customMode.customModes = new EscapeCustomMode[0];
                LoggingServices.Instance.WriteLine<SystrayAppContext>("QueryCustomMode: Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// True when the driver holds a custom mode of this size and rate (a standard custom mode
        /// carries no rate and matches any).
        /// </summary>
        public static bool IsCustomMode(DriverModeTable driverModes, int width, int height, int refreshRate)
        {
            return CustomModes(driverModes).Any(m => m.Item1 == width && m.Item2 == height && (m.Item3 == 0 || m.Item3 == refreshRate));
        }

        /// <summary>
        /// Adds the custom modes the OS list lacks; ValidResolution has marked the listed ones.
        /// </summary>
        public static void AddCustomModeToModeTable(string deviceName, int displayUID, DriverModeTable driverModes, ref List<DisplayMode> modes)
        {
            foreach (var custom in CustomModes(driverModes))
            {
                // Portrait modes are listed with swapped sizes; they are compared as ValidResolution does.
                bool listed = modes.Any(m => (m.PortraitMode ? m.Height : m.Width) == custom.Item1 && (m.PortraitMode ? m.Width : m.Height) == custom.Item2
                    && (custom.Item3 == 0 || m.RefreshRate == custom.Item3));
                if (!listed && custom.Item3 != 0)
                {
                    modes.Add(new DisplayMode
                    {
                        DeviceName = deviceName, DisplayUID = displayUID, Width = custom.Item1, Height = custom.Item2, RefreshRate = custom.Item3,
                        BitsPerPixel = 32, IsCustom = true, Scaling = DCScaling.Identity, Orientation = DCRotation.Identity,
                        SupportedScaling = ScalingType.Centered | ScalingType.Stretched | ScalingType.AspectRatio
                    });
                }
            }
        }

        private static IEnumerable<Tuple<int, int, int>> CustomModes(DriverModeTable driverModes)
        {
            return (driverModes.customModes.customModes ?? new EscapeCustomMode[0]).Select(Size).Where(size => size != null);
        }

        /// <summary>
        /// Width, height and refresh rate of a custom mode (a standard custom mode carries no rate:
        /// 0); null for another mode type.
        /// </summary>
        internal static Tuple<int, int, int> Size(EscapeCustomMode mode)
        {
            switch (mode.modeType)
            {
                case CustomModeType.Gen9_BasicCustomMode:
                    return Tuple.Create((int)mode.gen9BasicMode.usXRes, (int)mode.gen9BasicMode.usYRes, (int)mode.gen9BasicMode.ucRRValue);
                case CustomModeType.Gen9_AdvanceCustomMode:
                    return Tuple.Create((int)mode.gen9AdvancedMode.usHActive, (int)mode.gen9AdvancedMode.usVActive, mode.gen9AdvancedMode.usVScanRate / 100);
                case CustomModeType.Gen11_StandardCustomMode:
                    return Tuple.Create((int)mode.gen11StandardMode.usXRes, (int)mode.gen11StandardMode.usYRes, 0);
                default:
                    return null;
            }
        }
    }
}
