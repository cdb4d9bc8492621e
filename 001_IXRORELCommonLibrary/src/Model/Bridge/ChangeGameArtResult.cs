namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// The bridge result class
    /// </summary>
    [global::System.Serializable]
    public class ChangeGameArtResult : BaseBridgeModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether is success
        /// </summary>
        public bool IsSuccess { get; set; }
    }
}
