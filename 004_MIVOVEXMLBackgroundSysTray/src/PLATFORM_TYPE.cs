/*
 * Platform kinds with explicit values and Descriptions equal to their names.
 */
using System.ComponentModel;
namespace MIVOVEX.ML.BackgroundSysTray
{
#pragma warning disable SA1602 // Enumeration items should be documented
    public enum PLATFORM_TYPE
    {
        [Description("PLATFORM_NONE")] PLATFORM_NONE = 0x00,
        [Description("PLATFORM_DESKTOP")] PLATFORM_DESKTOP = 0x01,
        [Description("PLATFORM_MOBILE")] PLATFORM_MOBILE = 0x02,
        [Description("PLATFORM_TABLET")] PLATFORM_TABLET = 0x03,
        /// <summary>
        /// This is not a Flags enum. 0xFF is 255, and DESKTOP | MOBILE gives 3, which is TABLET.
        /// </summary>
        [Description("PLATFORM_ALL")] PLATFORM_ALL = 0xFF,
    }
#pragma warning restore SA1602 // Enumeration items should be documented
}
