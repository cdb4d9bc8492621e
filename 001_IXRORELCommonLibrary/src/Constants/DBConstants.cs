namespace IXROREL.CommonLibrary.Constants
{
    /// <summary>
    /// DBConstants class
    /// </summary>
    public static class DBConstants
    {
        // DataBase file name.
        public const string SQLLiteDBName       = "MIVOVEXApp.db";

        // DataBase file name. Note the trailing "=" sign.
        public const string SQLLiteDBFileName   = "Filename=";

        // "Database tables".
        public const string DBTableVersions             = "TableVersions";
        public const string DBProgram                   = "Program";
        public const string DBProgramProfile            = "ProgramProfile";
        public const string DBVideoSettings             = "VideoSettings";
        public const string DBDisplayColorSettings      = "DisplayColorSetting";
        public const string DBHotKeySettings            = "HotKeySettings";
        public const string DBPreferencesSettings       = "PreferencesSettings";
        public const string DBAgsConfiguration          = "AgsConfiguration";
        public const string DBAgsGameAvailableProfile   = "AgsGameAvailableProfile";
        public const string DBAgsGameDetection          = "AgsGameDetection";
        public const string DBAgsGameInfo               = "AgsGameInfo";
        public const string DBAgsGameRestoreFile        = "AgsGameRestoreFile";
        public const string DBAgsGameStatus             = "AgsGameStatus";
        public const string DBAgsVersion                = "AgsVersion";
        public const string DBProgramGameAssetInfo      = "ProgramGameAssetInfo";
        public const string DBUpdateSetting             = "UpdateSetting";

        // Database table version numbers.
        public const int DBProgramVer                   = 1;
        public const int DBProgramProfileVer            = 1;
        public const int DBVideoSettingsVer             = 1;
        public const int DBDisplayColorSettingsVer      = 1;
        public const int DBHotKeySettingsVer            = 1;
        public const int DBPreferencesSettingsVer       = 1;
        public const int DBAgsConfigurationVer          = 1;
        public const int DBAgsGameAvailableProfileVer   = 1;
        public const int DBAgsGameDetectionVer          = 1;
        public const int DBAgsGameInfoVer               = 1;
        public const int DBAgsGameRestoreFileVer        = 1;
        public const int DBAgsGameStatusVer             = 1;
        public const int DBAgsVersionVer                = 1;
        public const int DBProgramGameAssetInfoVer      = 1;
        public const int DBUpdateSettingVer             = 1;

        // "Preferences" fields.
        /// <summary>
        /// Possible values: Light, Dark
        /// </summary>
        public const string PreferencesTheme = "AppTheme";

        public const string PreferencesPromotions = "EnablePromotions";

        /// <summary>
        /// Possible values: On, Off
        /// </summary>
        public const string PreferencesNotifications = "EnableNotifications";

        /// <summary>
        /// Possible values: On, Off
        /// </summary>
        public const string PreferencesHotKeyEnable = "EnableHotkeys";

        /// <summary>
        /// Possible values: On, Off
        /// </summary>
        public const string PreferencesVideoPopup = "EnableVideoPopup";

        /// <summary>
        /// Possible values: Cards, List
        /// </summary>
        public const string PreferencesGamesView = "GamesViewToggle";

        /// <summary>
        /// Possible values: On, Off
        /// </summary>
        public const string PreferencesEnableTrayIcon = "EnableTrayIcon";

        /// <summary>
        /// Possible values: On, Off
        /// </summary>
        public const string PreferencesUninstallCUIPopup = "UninstallCUIPopup";

        /// <summary>
        /// Possible values: On, Off
        /// </summary>
        public const string PreferencesShowGaming = "ShowGaming";

        /// <summary>
        /// Possible values: Default Location, Custom Location
        /// </summary>
        public const string AGSCacheLocation = "AgsCacheLocation";

        /// <summary>
        /// Platform OEM/ISV type.
        /// </summary>
        public const string PlatformInfo = "Platform";

        /// <summary>
        /// Current AGS Detection Games List version on the current platform.
        /// </summary>
        public const string AGSDetectionGamesListVersion = "DetectionGamesListVersion";

        /// <summary>
        /// AGS Game detector version.
        /// </summary>
        public const string AGSGameDetectorVersion = "GameDetectorVersion";

        /// <summary>
        /// Windows Active Power Plan Long ID (DC).
        /// </summary>
        public const string ActivePowerPlanDC = "ActivePowerPlanDC";

        /// <summary>
        /// Windows Active Power Plan Long ID (AC).
        /// </summary>
        public const string ActivePowerPlanAC = "ActivePowerPlanAC";
        

        //Ths TX1 CPU is breaking up being able to yield Lace from the GPU, breaking gaming functionality.
        //This is a fix to keep Lace from being yieldable if this platform does not meet the requirements.
        public const string Lace = "Lace";

        /// <summary>
        /// Runtime updates only. Do not save to MIVOVEXSystemSetting.ini as this would override a
        /// user's manually configured system setting indicator.
        /// </summary>
        //Two sets of annoying Windows dialog boxes in MIVOVEX v3.2.1/3.3, which are caused by switching between the Power Plans.
        //To prevent those dialog boxes, MIVOVEX would need to turn off the PSR function in the AC power plan(while keeping it in the DC power plan).
        public const string DisablePSRInAC = "DisablePSRInAC";

        /// <summary>
        /// Native Hotkeys notification name for match the IGE action device dropdown
        /// filter action.
        /// </summary>
        //BST
        public const string BSTActionNotification = "IGENotification";

        /// <summary>
        /// Native Hotkeys notification data name for parsing broadcasted data
        /// and attempt to match IGE action device filter.
        /// </summary>
        public const string BSTActionData = "IGEData";

        /// <summary>
        /// Native Hotkeys notification data result name for parsing broadcasted
        /// data value and attempt to match IGE action device filter.
        /// </summary>
        //Result
        public const string BSTActionValue = "Result";

        /// <summary>
        /// Native Hotkeys notification data result data name for parsing broadcasted
        /// data message and attempt to match IGE action device filter.
        /// </summary>
        public const string BSTActionMessage_OK = "OK";

        /// <summary>
        ///  Native Hotkeys notification data result data name for parsing broadcasted
        /// data message and attempt to match IGE action device filter.
        /// </summary>
        public const string BSTActionMessage_Override = "Override";

        /// <summary>
        /// STE and enhanced mode flag string comparison if local set config
        /// was enable or disabled.
        /// 
        /// Use use the seting as string flag vaue to toggle the active settings menu
        /// widget for ACE and STE default configuration if the server walker is change
        /// this value on particular graphics driver installation flow.
        /// </summary>
        public const string EnableACE = "EnableACE";

        /// <summary>
        /// STE and enhanced mode flag string comparison if local set config
        /// was enable or disabled.
        /// 
        /// Use use the seting as string flag vaue to toggle the active settings menu
        /// widget for ACE and STE default configuration if the server walker is change
        /// this value on particular graphics driver installation flow.
        /// </summary>
        public const string EnableSTE = "EnableSTE";
    }
}
