/*
 * Custom mode kinds start at 1, so a zero-initialized value matches none of them.
 */
namespace IXROREL.CommonLibrary.Model.Display
{
    public enum CustomModeType
    {
        Gen9_BasicCustomMode = 1,
        Gen9_AdvanceCustomMode,
        Gen11_StandardCustomMode,
    }
}
