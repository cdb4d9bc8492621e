/*
 * Numbers components from 0 to 7. This enum is separate from the LogFilters member of the same
 * name.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum AllComponents
    {
        DisplayGeneral = 0,
        DisplayInfo,
        Power,
        Video,
        SystemInformation,
        GlobalSettings,
        AllGraphicsInfo,
        BezelEnable,
    }
}
