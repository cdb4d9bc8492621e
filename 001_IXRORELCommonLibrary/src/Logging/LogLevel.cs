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
    }
}
