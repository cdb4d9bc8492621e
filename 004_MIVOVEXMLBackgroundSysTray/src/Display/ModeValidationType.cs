using System;
namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// Mode Validation Type
    /// </summary>
    [Flags]
    public enum ModeValidationType
    {
        /// <summary>
        /// No Mode Validation
        /// </summary>
        NoModeValidation = 0x0001,

        /// <summary>
        /// Check Min Max Resolution
        /// </summary>
        CheckMinMaxSize = 0x0002,
        CheckMinSize = CheckMinMaxSize,

        /// <summary>
        /// Check Driver Support
        /// </summary>
        CheckDriverSupport = 0x0004,

        /// <summary>
        /// Check Custom Mode
        /// </summary>
        CheckCustomMode = 0x0008,

        /// <summary>
        /// Check Refresh Rate Support
        /// </summary>
        CheckRefreshRateSupport = 0x0010,
    }
}
