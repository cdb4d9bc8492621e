namespace IXROREL.CommonLibrary.Model.Game
{
    /// <summary>
    /// Values are fixed integers and several ranges are skipped, such as 11 to 13, 16 and 24 to 29;
    /// a new code needs a value not already used here.
    /// </summary>
    public enum WrapperReturnCode
    {
        UNKNOWN_ERROR = -1,

        OK = 0,
        REQUIRED_INPUT_PARAM_NOT_FOUND = 1,
        SETTINGS_ALREADY_APPLIED = 2,
        NO_SETTINGS_TO_RESTORE = 3,
        LOCKFILE_READ_ERROR = 4,
        RESTORE_FILE_MOVE_ERROR = 5,
        SAVING_SETTING_FILE_FAILED = 6,
        SETTINGS_NOT_APPLICABLE = 7,
        SETTINGS_NOT_OPTIMIZED = 8,
        NO_SETTINGS_TO_CLEAN = 9,
        CLEANUP_ERROR = 10,

        RESTORE_CREATION_ERROR = 14,
        MISSING_USER_CONFIG_FILES = 15,
        TEMPORARY_BACKUP_CONFIGURATION_ERROR = 17,

        TEMP_DIRECTORY_SETUP_ERROR = 18,
        RESTORE_DIRECTORY_SETUP_ERROR = 19,
        MISSING_ZIP_FILE = 20,
        ZIP_CONFIG_FILES_ERROR = 21,
        ZIP_EXTRACTION_ERROR = 22,
        PROFILE_DIRECTORY_NOT_EXISTS = 23,

        REGEX_REPLACEMENT_ERROR = 30,
        REGEX_MISMATCHED = 31,

        MISSING_RESTORE_FILE = 40,
        // This will be returned when the initialization routine for WrapperGeneric/WrapperOffline has failed - most likely due to lack of input parameter
        INCORRECT_CONFIGURATION_PARAMETERS = 99,

        // Database
        DB_CONNECTION_NOT_CONFIGURED = 101,
        DB_CONNECTION_PARAMETERS_NOT_SPECIFIED = 102,
        DB_UNABLE_TO_UPDATE_GAME_VERSION = 103,
        DB_MISSING_AGSGAMEDETECTION_RECORD = 104,

        MISSING_APP_EXE_FILE = 201,

        DB_MISSING_AGSGAMEAVAILABLEPROFILE_RECORD = 202,

        // Reported when cache folder is not available in AGSGameInfo table
        DB_MISSING_CACHELOCATION_RECORD = 203,

        DB_NO_ACTIVE_PROFILE = 204,
        DB_EMPTY_EXECUTABLE_LOCATION = 205,
        DB_MISSING_GAME_AGS_STATUS_RECORD = 206,

        REQUIRED_PROFILE_IS_ALREADY_APPLIED = 207,

        DB_UNABLE_TO_UPDATE_AGS_STATUS = 208,

        /// <summary>
        /// Same value as DetectionErrorCodes.HANDSHAKE_FAILED.
        /// </summary>
        HANDSHAKE_FAILED = 19229
        // REST ARE RESERVED FOR FUTURE
    }
}
