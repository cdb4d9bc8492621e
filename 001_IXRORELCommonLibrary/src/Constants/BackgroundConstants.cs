/*
 * Shared constants for background downloads: a trigger name, a task entry point, local folder
 * names, settings key names, intervals and default JSON paths.
 */
namespace IXROREL.CommonLibrary.Constants
{
    public static class BackgroundConstants
    {
        /// <summary>
        /// The trigger name is the same text as the last segment of the entry point type name.
        /// </summary>
        public const string BackgroundDownloadTriggerName = "DownloadTasks";
        public const string BackgroundDownloadTaskEntryPoint = "MIVOVEX.BackgroundTasks.DownloadTasks";
        public const int PromotionDownloadInterval = 360;

        public const string StagingFolderPath = @"Staging";

        public const string PromotionLocalFolderPath = "Promotions";
        public const string GamesLocalFolderPath = "Games";
        public const string Games2LocalFolderPath = "Games2";
        public const string Games2AssetsLocalFolderPath = @"Assets";
        /// <summary>
        /// This backslash-separated relative path nests the cache folder inside the Games2 folder.
        /// </summary>
        public const string Games2LocalCacheFolderPath = @"Games2\cache";
        public const string ThemesFolder = "Themes";

        //// Games
        public const string GamesSettingDateKey = "GamesSettingDate";
        public const string GamesSettingFirstTimeDownloadedKey = "GamesSettingFirstTime";
        public const int GamesDownloadInterval = 72;
        public const int GamesRescanInterval = 120;
        /// <summary>
        /// Verbatim relative paths to the default master games JSON files, kept in an AssetsText
        /// folder.
        /// </summary>
        public const string DefaultMasterGamesJsonPath = @"AssetsText\MasterGames.json";
        public const string DefaultMasterGames2JsonPath = @"AssetsText\MasterGames2.json";
    }
}
