namespace IXROREL.CommonLibrary.Model.Telemetry
{
    /// <summary>
    /// Event strings come from nameof and match the constant names exactly, so a rename changes the
    /// recorded event name.
    /// </summary>
    public static class GamesDataType
    {
        // General
        public const string Games_CreateProfile = nameof(Games_CreateProfile);

        // Profile (Changes selected profile - Intel vs Intel Recommend vs Default)
        public const string Games_Profile_IntelOptimized_Selected = nameof(Games_Profile_IntelOptimized_Selected);
        public const string Games_Profile_Default_Selected = nameof(Games_Profile_Default_Selected);
        public const string Games_Profile_Custom_Selected = nameof(Games_Profile_Custom_Selected);

        // Called when clicked the settings button on the gameplay page
        public const string Games_ViewGamePlay_Settings = nameof(Games_ViewGamePlay_Settings);

        // ALL Profile MENU
        public const string Games_Launch_Program = nameof(Games_Launch_Program);
        public const string Games_RemoveFromLibrary = nameof(Games_RemoveFromLibrary);
        public const string Games_Restore_ToOriginal_Settings = nameof(Games_Restore_ToOriginal_Settings);

        // Games Intel Rec Menu
        public const string Games_Remove_Profile = nameof(Games_Remove_Profile);

        // Games Custom Menu
        public const string Games_Save_Profile = nameof(Games_Save_Profile);
        public const string Games_Save_As_Profile = nameof(Games_Save_As_Profile);
        public const string Games_Revert_Changes_Profile = nameof(Games_Revert_Changes_Profile);
        public const string Games_Duplicate_Profile = nameof(Games_Duplicate_Profile);

        public const string Games_OpenOverwolf = nameof(Games_OpenOverwolf);
    }
}
