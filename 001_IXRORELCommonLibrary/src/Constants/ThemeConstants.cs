/*
 * Holds two constant ms-appx URIs that point to the white and black vignette background images
 * packaged with the app.
 */
namespace IXROREL.CommonLibrary.Constants
{
    /// <summary>
    /// Static class Theme constants. 
    /// </summary>
    public static class ThemeConstants
    {
        public const string WhiteVingetteOverlayPath = "ms-appx:///Assets/Backgrounds/vingette_white.png";

        public const string BlackVingetteOverlayPath = "ms-appx:///Assets/Backgrounds/vingette_black.png";
    }
}
