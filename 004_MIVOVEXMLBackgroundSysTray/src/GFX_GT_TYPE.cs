/*
 * Names graphics GT types as a plain int enum. Each Description repeats its member name, so
 * reading the attribute gives the same text as the member name.
 */
using System.ComponentModel;
namespace MIVOVEX.ML.BackgroundSysTray
{
#pragma warning disable SA1602 // Enumeration items should be documented
    public enum GFX_GT_TYPE
    {
        /// <summary>
        /// Only this member has an explicit value. Each later member is one more than the one
        /// before it, so GTTYPE_GT2 is 1, and inserting or reordering members shifts every value
        /// after that point.
        /// </summary>
        [Description("GTTYPE_GT1")] GTTYPE_GT1 = 0,
        [Description("GTTYPE_GT2")] GTTYPE_GT2,
        [Description("GTTYPE_GT2_FUSED_TO_GT1")] GTTYPE_GT2_FUSED_TO_GT1,
        [Description("GTTYPE_GT2_FUSED_TO_GT1_6")] GTTYPE_GT2_FUSED_TO_GT1_6,
        [Description("GTTYPE_GTL")] GTTYPE_GTL,
        [Description("GTTYPE_GTM")] GTTYPE_GTM,
        [Description("GTTYPE_GTH")] GTTYPE_GTH,
        [Description("GTTYPE_GT1_5")] GTTYPE_GT1_5,
        [Description("GTTYPE_GT1_75")] GTTYPE_GT1_75,
        [Description("GTTYPE_GT3")] GTTYPE_GT3,
        [Description("GTTYPE_GT4")] GTTYPE_GT4,
        [Description("GTTYPE_GT0")] GTTYPE_GT0,
        [Description("GTTYPE_GTA")] GTTYPE_GTA,
        [Description("GTTYPE_GTC")] GTTYPE_GTC,
        [Description("GTTYPE_GTX")] GTTYPE_GTX,
        [Description("GTTYPE_GT2_5")] GTTYPE_GT2_5,
        [Description("GTTYPE_GT3_5")] GTTYPE_GT3_5,
        [Description("GTTYPE_GT0_5")] GTTYPE_GT0_5,
        /// <summary>
        /// As the last member this is 18. Note that default(GFX_GT_TYPE) is GTTYPE_GT1, not this
        /// member.
        /// </summary>
        [Description("GTTYPE_UNDEFINED")] GTTYPE_UNDEFINED,
    }
#pragma warning restore SA1602 // Enumeration items should be documented
}
