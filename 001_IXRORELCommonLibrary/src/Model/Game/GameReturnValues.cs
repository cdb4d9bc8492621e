namespace IXROREL.CommonLibrary.Model.Game
{
    /// <summary>
    /// GameReturnValues
    /// </summary>
    public class GameReturnValues
    {
        /// <summary>
        /// Driver Optimization status success status of game
        /// </summary>
        public bool DriverSuccess { get; set; }

        /// <summary>
        /// Graphics Optimization success status of game
        /// </summary>
        public bool OptimizationSuccess { get; set; }

        /// <summary>
        /// Error details shown beside the two success flags; one call can succeed at one stage and
        /// fail at the other.
        /// </summary>
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
    }
}
