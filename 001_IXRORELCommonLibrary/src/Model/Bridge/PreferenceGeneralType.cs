/*
 * Preference request codes. Get_CorporateUserSettings shares value 0 with Show_Gaming_Info, so the
 * two can't be told apart by value.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum PreferenceGeneralType
    {
        Show_Gaming_Info = 0, //// Gaming Info
        Get_Lock_Display = 1,
        Set_Lock_Display = 2,
        Get_CorporateUserSettings = Show_Gaming_Info,
    }
}
