/*
 * String and integer constants for display pages. They cover display type and operation mode
 * names, a suffix for disabled display numbers, image resource paths and named resolution values.
 */
namespace IXROREL.CommonLibrary.Constants
{
    public static class DisplayConstants
    {
        public const string Built_In_Display_Name = "Built-In Display";

        public const string HDMI_Display = "Hdmi";
        public const string Internal_Display = "Internal";
        public const string Gen11_Display = "Gen11";
        public const string Clone_OpMode_Display = "Clone";
        public const string Extend_OpMode_Display = "Extend";
        public const string Disable_OpMode_Display = "Disable";

        /// <summary>
        /// The suffix is appended to a display number, so "2" becomes "2_disabled".
        /// </summary>
        public const string DisplayNumber_Disabled_Suffix = "_disabled";

        /// <summary>
        /// ms-appx URIs resolve to files inside the app package, so these paths must match packaged
        /// assets.
        /// </summary>
        public const string IntelAdapterImagePath = "ms-appx:///Assets/en-us/Logo/Intel-logo-48x48-allwhite.png";

        public const string ColorSwatchPath = "ms-appx:///Assets/en-us/Content/color-swatch.png";

        public const string PrimaryAdapterImagePath = "ms-appx:///Assets/en-us/Icons/24px/Star.png";

        public const string DisabledAdapterImagePath = "ms-appx:///Assets/en-us/Icons/24px/No.png";

        public const string Display = "Display";

        //// Resolutions
        public const int i4KResolution = 3840;
        /// <summary>
        /// Integer pixel values named by resolution class; the 8K and 16K classes each have more
        /// than one entry.
        /// </summary>
        public const int i5KResolution = 5120;
        public const int i8KResolution16x9 = 7680;
        public const int i8KResoltuion16x10 = 8192;
        public const int i16KResolution1 = 15360;
        public const int i16KResolution2 = 16200;
        public const int i16KResolution3 = 16384;
    }
}
