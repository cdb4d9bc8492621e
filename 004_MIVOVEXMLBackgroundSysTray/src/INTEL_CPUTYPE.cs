/*
 * Lists CPU types as a plain int enum. Each member has a Description equal to its own name.
 */
using System.ComponentModel;
namespace MIVOVEX.ML.BackgroundSysTray
{
#pragma warning disable SA1602 // Enumeration items should be documented
    public enum INTEL_CPUTYPE
    {
        /// <summary>
        /// Zero is the default of any enum field or array slot, so an INTEL_CPUTYPE that is never
        /// set reads as CPU_UNDEFINED.
        /// </summary>
        [Description("CPU_UNDEFINED")] CPU_UNDEFINED = 0,
        /// <summary>
        /// From here on, members are numbered by position: CPU_CORE_I3 is 1 and CPU_CORE_I7 is 3.
        /// Inserting or reordering members changes the numbers behind stored values.
        /// </summary>
        [Description("CPU_CORE_I3")] CPU_CORE_I3,
        [Description("CPU_CORE_I5")] CPU_CORE_I5,
        [Description("CPU_CORE_I7")] CPU_CORE_I7,
        [Description("CPU_PENTIUM")] CPU_PENTIUM,
        [Description("CPU_CELERON")] CPU_CELERON,
        [Description("CPU_CORE")] CPU_CORE,
        [Description("CPU_VPRO")] CPU_VPRO,
        [Description("CPU_SUPER_SKU")] CPU_SUPER_SKU,
        [Description("CPU_ATOM")] CPU_ATOM,
        [Description("CPU_CORE1")] CPU_CORE1,
        [Description("CPU_CORE2")] CPU_CORE2,
        [Description("CPU_WS")] CPU_WS,
        [Description("CPU_SERVER")] CPU_SERVER,
        [Description("CPU_CORE_I5_I7")] CPU_CORE_I5_I7,
        [Description("CPU_COREX1_4")] CPU_COREX1_4,
        [Description("CPU_ULX_PENTIUM")] CPU_ULX_PENTIUM,
        [Description("CPU_MB_WORKSTATION")] CPU_MB_WORKSTATION,
        [Description("CPU_DT_WORKSTATION")] CPU_DT_WORKSTATION,
        [Description("CPU_M3")] CPU_M3,
        [Description("CPU_M5")] CPU_M5,
        [Description("CPU_M7")] CPU_M7,
        /// <summary>
        /// As the last member this is 22.
        /// </summary>
        [Description("CPU_MEDIA_SERVER")] CPU_MEDIA_SERVER,
    }
#pragma warning restore SA1602 // Enumeration items should be documented
}
