using System.ComponentModel;
namespace MIVOVEX.ML.BackgroundSysTray.Display
{
    /// <summary>
    /// Custom mode error
    /// </summary>
    #pragma warning disable CA1717 // Only FlagsAttribute enums should have plural names
    public enum CustomModeError : uint
    #pragma warning restore CA1717 // Only FlagsAttribute enums should have plural names
    {
        /// <summary>
        /// CUSTOMMODE_NO_ERROR,
        /// </summary>
        [Description("No error")]
        CUSTOMMODE_NO_ERROR = 0,

        /// <summary>
        /// CUSTOMMODE_INVALID_PARAMETER
        /// </summary>
        [Description("Invalid parameter entered")]
        CUSTOMMODE_INVALID_PARAMETER = 1,

        /// <summary>
        /// CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS
        /// </summary>
        [Description("Standard custom mode exists")]
        CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS = 2,

        /// <summary>
        /// CUSTOMMODE_DETAILED_CUSTOM_MODE_EXISTS
        /// </summary>
        [Description("Detailed custom mode exists")]
        CUSTOMMODE_DETAILED_CUSTOM_MODE_EXISTS = 3,

        /// <summary>
        /// CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS
        /// </summary>
        [Description("Matching mode exists, but is not a custom mode")]
        CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS = 4,

        /// <summary>
        /// CUSTOMMODE_INSUFFICIENT_MEMORY
        /// </summary>
        [Description("Insufficient memory to complete the requested operation")]
        CUSTOMMODE_INSUFFICIENT_MEMORY = 5,

        /// <summary>
        /// CUSTOMMODE_UNSUPPORTED_REFRESH_RATE
        /// </summary>
        [Description("RR > 1 Hz for DSC display was requested")]
        CUSTOMMODE_UNSUPPORTED_REFRESH_RATE = 6,

        /// <summary>
        /// CUSTOMMODE_UNSUPPORTED_TIMING
        /// </summary>
        [Description("Detailed timing validation failure")]
        CUSTOMMODE_UNSUPPORTED_TIMING = 7,

        /// <summary>
        /// CUSTOMMODE_UNDEFINED_ERROR_CODE
        /// </summary>
        [Description("Undefined error")]
        CUSTOMMODE_UNDEFINED_ERROR_CODE = 8,
    }
}
