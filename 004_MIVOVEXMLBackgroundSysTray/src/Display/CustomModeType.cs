/*
 * Describes a custom display mode request: EscapeCustomMode names a display and a mode type, and
 * carries a basic Gen9, an advanced Gen9 and a standard Gen11 description side by side as separate
 * fields.
 */
namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// Gen9 Hw Apis
    /// </summary>
    public enum CustomModeType
    {
        /// <summary>
        /// Numbering starts at 1, so the zero that a default EscapeCustomMode holds matches no
        /// member.
        /// </summary>
        Gen9_BasicCustomMode = 1,
        Gen9_AdvanceCustomMode,
        Gen11_StandardCustomMode
    }

    public enum Gen9_ModeTimingStd
    {
        /// <summary>
        /// This enum also starts at 1, so a zero-filled Gen9BasicCustomMode has no valid timing
        /// standard.
        /// </summary>
        CUI_ESC_GTF_STD = 1,
        CUI_ESC_CVT_STD,
        CUI_ESC_CVT_RB_STD,
        CUI_ESC_CEA_861_B,
        CUI_ESC_CEA_861_D
    };
    public struct Gen9BasicCustomMode
    {
        public ushort usXRes;
        public ushort usYRes;
        public byte ucRRValue; // Refresh Rate
        public byte ucBppMask;
        public byte ucUnderScanPerct;
        public Gen9_ModeTimingStd eTimingStd;
        public byte ucScanTypeMask;
        public byte bInterlaced;
    }

    public struct Gen9AdvancedCustomMode
    {
        public byte ucBppMask;
        public byte ucPolarityMask;    // 0 - Negative Polarity, 1 - Positive Polarity for both HSync VSync
        public byte bHSyncPolarity;
        public byte bVSyncPolarity;
        public byte ucScanTypeMask;   // 1 - Progressive, 0 - Interlaced

        public byte bInterlaced;
        // H timings
        public ushort usHActive;
        public ushort usHFrontPorch;
        public ushort usHBackPorch;
        public ushort usHSyncWidth;
        public ushort usHScanRate;

        // V timings
        public ushort usVActive;
        public ushort usVFrontPorch;
        public ushort usVBackPorch;
        public ushort usVSyncWidth;
        public ushort usVScanRate;
    }

    public struct Gen11StandardCustomMode
    {
        public ushort usXRes;
        public ushort usYRes;
    }

    public struct EscapeCustomMode
    {
        public int displayID;
        public CustomModeType modeType;
        public Gen9BasicCustomMode gen9BasicMode;
        public Gen9AdvancedCustomMode gen9AdvancedMode;
        /// <summary>
        /// Each mode struct is its own field, not an overlay, so filling one leaves the other two
        /// at their zero defaults.
        /// </summary>
        public Gen11StandardCustomMode gen11StandardMode;
    }
}
