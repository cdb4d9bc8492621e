using System;

namespace IXROREL.CommonLibrary.Flags
{
    /// <summary>
    /// These are compile-time switches. Because they are const, changing one requires rebuilding
    /// every assembly that references it.
    /// </summary>
    public static class Enable
    {
        // Capture
        public const bool bCaptureEnabled = false; /* Enable capture, If already enable,CSTruthPanel=>> CAPTURE button shows in side Icon top Panel */

        // Survey
        public const bool bCapBitrateAt60Enabled = false;

        /// <summary>
        /// bUseBetaSurvey is read only alongside bSurveyEnabled.
        /// </summary>
        public const bool bSurveyEnabled = false; //// This is the production flag for the actual survey which pops up.
        public const bool bUseBetaSurvey = false;

        // DSA notification
        public const bool bDSANotificationEnabled = false;

        /// <summary>
        /// Adaptive Sync features
        /// </summary>
        public const bool bCFPSEnable = true; /* Enable Continuous Frame Rate Control (CFPS) feature set */

        public const bool bISFEnabled = true; /* Enable Intel selectable Force */

        public const bool bIGTEnabled = false; // Enable Interruptible GPU Tasks

        public const bool bAlwaysShowAdapter = false;
        public const bool bLightModeSupported = false;
        public const bool bIsCustomThemesEnabled = false;

        // Bezel Enabling
        public const bool bBezelEnabled = true; /* Enable Bezel Correction */
        /// <summary>
        /// The Yangra variant is switched separately from the legacy bezel path.
        /// </summary>
        public const bool bBezelYangraEnabled = true; /* Enable Bezel Correction */
        public const bool bColorOverridesEnabled = true; /* Color Overrides on  */
        public const bool bEnableCaptureInSystray = false; /* Capture icon clicking from system tray*/

        public const bool bBetaApp = false;
    }
}
