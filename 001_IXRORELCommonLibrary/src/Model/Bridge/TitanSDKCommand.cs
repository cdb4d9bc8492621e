namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// The Titan SDK command enum
    /// </summary>
    public enum TitanSDKCommand
    {
        /// <summary>
        /// Start command
        /// </summary>
        Start,

        /// <summary>
        /// Stop command
        /// </summary>
        Stop,

        /// <summary>
        /// Pause command
        /// </summary>
        Pause,

        /// <summary>
        /// Resume command
        /// </summary>
        Resume
    }
}
