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
                customMode.numberOfModes = EscapeCall.GetEscapeInterface().GetCustomModes(displayID, ref modes);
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
        /// Marks the listed modes that are custom, and adds the custom modes the OS list lacks.
        /// </summary>
        public static void AddCustomModeToModeTable(string deviceName, int displayUID, DriverModeTable driverModes, ref List<DisplayMode> modes)
        {
            foreach (var custom in CustomModes(driverModes))
            {
                int index = modes.FindIndex(m => m.Width == custom.Item1 && m.Height == custom.Item2 && (custom.Item3 == 0 || m.RefreshRate == custom.Item3));
                if (index >= 0)
                {
                    DisplayMode mode = modes[index];
                    mode.IsCustom = true;
                    modes[index] = mode;
                }
                else if (custom.Item3 != 0)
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
            foreach (EscapeCustomMode mode in driverModes.customModes.customModes ?? new EscapeCustomMode[0])
            {
                switch (mode.modeType)
                {
                    case CustomModeType.Gen9_BasicCustomMode:
                        yield return Tuple.Create((int)mode.gen9BasicMode.usXRes, (int)mode.gen9BasicMode.usYRes, (int)mode.gen9BasicMode.ucRRValue);
                        break;
                    case CustomModeType.Gen9_AdvanceCustomMode:
                        yield return Tuple.Create((int)mode.gen9AdvancedMode.usHActive, (int)mode.gen9AdvancedMode.usVActive, mode.gen9AdvancedMode.usVScanRate / 100);
                        break;
                    case CustomModeType.Gen11_StandardCustomMode:
                        yield return Tuple.Create((int)mode.gen11StandardMode.usXRes, (int)mode.gen11StandardMode.usYRes, 0);
                        break;
                }
            }
        }
    }
}
