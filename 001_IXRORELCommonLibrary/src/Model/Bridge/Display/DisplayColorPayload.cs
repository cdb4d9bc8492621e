using System;
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    /// <summary>
    /// Represents the color registry values for a display.
    /// </summary>
    [Serializable]
    public class DisplayColorRegistryValues
    {
        /// <summary>
        /// Display ID passed from _GESMCL_ChangeSelectedPhysicalDisplay’s input
        /// Display 1 is primary. Display ID can be from 1 to 10. 
        /// </summary>
        public int Display_ID { get; set; }
        /// <summary>
        /// Brightness mode used for the display.
        /// 0 or 1
        /// </summary>
        public int BrightnessMode { get; set; }
        /// <summary>
        /// Simple brightness value for the display.
        /// 0 to 100
        /// </summary>
        public double BrightnessSimple { get; set; }
        /// <summary>
        /// Red brightness value for the display.
        /// 0 to 100
        /// </summary>
        public double BrightnessRed { get; set; }
        /// <summary>
        /// Green brightness value for the display.
        /// 0 to 100
        /// </summary>
        public double BrightnessGreen { get; set; }
        /// <summary>
        /// Blue brightness value for the display.
        /// 0 to 100
        /// </summary>
        public double BrightnessBlue { get; set; }
        /// <summary>
        /// Contrast mode used for the display.
        /// 0 or 1
        /// </summary>
        public int ContrastMode { get; set; }
        /// <summary>
        /// Simple contrast value for the display.
        /// 0 to 200
        /// </summary>
        public double ContrastSimple { get; set; }
        /// <summary>
        /// Red contrast value for the display.
        /// 0 to 200
        /// </summary>
        public double ContrastRed { get; set; }
        /// <summary>
        /// Green contrast value for the display.
        /// 0 to 200
        /// </summary>
        public double ContrastGreen { get; set; }
        /// <summary>
        /// Blue contrast value for the display.
        /// 0 to 200
        /// </summary>
        public double ContrastBlue { get; set; }
        /// <summary>
        /// Hue value for the display.
        /// -180 to 180
        /// </summary>
        public double Hue { get; set; }
        /// <summary>
        /// Saturation value for the display.
        /// -100 to 100
        /// </summary>
        public double Saturation { get; set; }
        /// <summary>
        /// Flag to indicate if brightness values should be retrieved.
        /// true or false
        /// </summary>
        public bool NoBrightnessRecord { get; set; }
        /// <summary>
        /// Flag to indicate if contrast values should be retrieved.
        /// true or false
        /// </summary>
        public bool NoContrastRecord { get; set; }
        /// <summary>
        /// Flag to indicate if hue values should be retrieved.
        /// true or false
        /// </summary>
        public bool NoHueRecord { get; set; }
        /// <summary>
        /// Flag to indicate if saturation values should be retrieved.
        /// true or false
        /// </summary>
        public bool NoSaturationRecord { get; set; }
    }
    /// <summary>
    /// Color data of all displays
    /// </summary>
    [Serializable]
    public sealed class DisplayAllColorDataPayload
    {
        /// <summary>
        /// List of display color values
        /// </summary>
        public List<DisplayColorRegistryValues> lstDisplayColorData { get; set; }
    }
}
