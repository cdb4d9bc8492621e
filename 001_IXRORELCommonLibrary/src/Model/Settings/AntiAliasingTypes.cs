/*
 * Anti-aliasing choices numbered by position, not by sample count: CMAA is 0 and MSAA_x2 to
 * MSAA_x16 are 1 to 4; Default and Custom both equal CMAA.
 */
namespace IXROREL.CommonLibrary.Model.Settings
{
    /// <summary>
    /// The anti-aliasing types enum
    /// </summary>
    [global::System.Serializable]
    [global::System.Flags]
    public enum AntiAliasingTypes
    {
        CMAA,
        MSAA_x2,
        MSAA_x4,
        MSAA_x8,
        MSAA_x16,
        Default = CMAA,
        Custom = CMAA,
        SamplingX2 = MSAA_x2,
        SamplingX4 = MSAA_x4,
        SamplingX8 = MSAA_x8,
        SamplingX16 = MSAA_x16
    }
}
