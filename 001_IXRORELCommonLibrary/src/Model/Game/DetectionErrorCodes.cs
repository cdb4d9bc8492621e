namespace IXROREL.CommonLibrary.Model.Game
{
    /// <summary>
    /// Values are fixed integers that travel between processes, so renumbering an existing member
    /// changes what both sides mean by a result. Gaps, such as 22 to 49, are unused.
    /// </summary>
    public enum DetectionErrorCodes
    {
        /// <summary>
        /// The only negative code; every other failure is a positive number and success is zero.
        /// </summary>
        UNKNOWN_ERROR = -1,

        OK = 0,
        INCORRECT_INPUT = 1,
        UNKNOWN_DETECTION_ACTION = 2,
        INVALID_DETECTOR_ARGS = 3,
        VENDOR_APP_NOT_PRESENT = 4, // AGSHelper doesn't exist, or is older version than it's supposed to be

        ZIP_FILE_ERROR = 5,
        ZIP_FILE_NOT_FOUND = 6,


        DB_INCORRECT_CONFIGURATION_PARAMETERS = 7,
        DB_CONFIGURATION_PARAMETERS_MISSING = 8,
        DB_CONFIGURATION_PARAMETERS_PARSE_ERROR = 9,

        CACHE_LOCATION_CONFIRGURATION_MISSING_IN_DB = 10,
        CACHE_LOCATION_PERMISSION_DENIED = 11,

        // This will be returned when the profile ID that has been sent to the function is not correct
        INVALID_PROFILE_ID = 12,

        GAME_INFO_MISSING = 13,

        // On some occasion, the database setup will not be compatible with AGS
        DB_TABLES_COMPATIBILITY_ISSUE = 14,

        GAME_INFO_TABLE_WRONG_STRUCTURE = 15,
        GAME_AVAILABLE_PROFILES_WRONG_STRUCTURE = 16,
        GAME_DETECTION_TABLE_WRONG_STRUCTURE = 17,

        GAME_DETECTION_RECORD_IS_MISSING = 18,
        GAME_DETECTION_ACTIONS_ARE_MISSING = 19,
        GAME_DETECTION_WRONG_EXE_LOCATION = 20,
        GAME_DETECTION_WRONG_STARTUP_ARGUMENTS = 21,


        GAME_PROVIDER_WRONG_PATH = 50,

        GAME_NOT_DETECTED = 100,
        GAME_START_FAIL = 200,
        GAME_START_OPTION_UNDEFINED = 201,
        /// <summary>
        /// Shares the value 19229 with WrapperReturnCode.HANDSHAKE_FAILED, so a handshake failure
        /// reads the same in either enum.
        /// </summary>
        HANDSHAKE_FAILED = 19229
        // REST ARE RESERVED FOR FUTURE

    }
}
