namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// The change game art payload class
    /// </summary>
    [global::System.Serializable]
    public class ChangeGameArtPayload
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeGameArtPayload"/> class
        /// </summary>
        public ChangeGameArtPayload()
        {

        }

        /// <summary>
        /// Gets or sets the source path
        /// </summary>
        public string SourcePath { get; set; }

        /// <summary>
        /// Gets or sets the directory
        /// </summary>
        public string Directory { get; set; }
    }
}
