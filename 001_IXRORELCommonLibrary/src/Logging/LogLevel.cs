namespace IXROREL.CommonLibrary.Logging
{
    /// <summary>
    /// Specifies the available log output levels.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// High frequency and detail.
        /// </summary>
        Verbose = 0,

        /// <summary>
        /// Internal system flow.
        /// </summary>
        Debug = 1,

        /// <summary>
        /// System state changes.
        /// </summary>
        Info = 2,

        /// <summary>
        /// Recoverable error, unexpected situation.
        /// </summary>
        Warning = 3,

        /// <summary>
        /// Caught exception, recoverable.
        /// </summary>
        Error = 4,

        /// <summary>
        /// Uncaught exception, unrecoverable.
        /// </summary>
        Fatal = 5,

        // Other spellings of the levels above.
        Trace = Verbose,
        verbose = Verbose,
        DEBUG = Debug,
        debug = Debug,
        LEVEL_DEBUG = Debug,
        DebugInfo = Debug,
        INFO = Info,
        Information = Info,
        LEVEL_INFO = Info,
        ERROR = Error,
        error = Error,
        LEVEL_ERROR = Error,
        Exception = Error,
        Critical = Fatal,
    }
}
