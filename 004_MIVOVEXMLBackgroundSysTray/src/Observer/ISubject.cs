namespace MIVOVEX.ML.BackgroundSysTray.Observer
{
    #pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Type of subscriber
    /// </summary>
    #pragma warning restore CS1591
    public enum SubscriberType
    {
        /// <summary>
        /// Implicit values run from 0 in declaration order, so reordering changes the numbers.
        /// </summary>
        [System.ComponentModel.Description("D3D")]
        D3D,

        [System.ComponentModel.Description("Video")]
        Video,

        [System.ComponentModel.Description("Display")]
        Display,

        [System.ComponentModel.Description("Power")]
        Power,
    }

    /// <summary>
    ///  Sub type of a <see cref="SubscriberType"/> event.
    /// </summary>
    /// <remarks>
    /// Extend this list when added more sub-event types.
    /// </remarks>
    #pragma warning disable CS1591
    public enum SubscriberSubType
    {
        /// <summary>
        /// Sub types are numbered independently from 0, so the same number means different things
        /// in each enum.
        /// </summary>
        [System.ComponentModel.Description("GetD3DDefaultSettings")]
        GetD3DDefaultSettings,

        [System.ComponentModel.Description("GetD3DApplicationSettings")]
        GetD3DApplicationSettings,

        [System.ComponentModel.Description("SetD3DDriverProfile")]
        SetD3DDriverProfile,

        [System.ComponentModel.Description("GetDisplayResolution")]
        GetDisplayResolution,
    }

    #pragma warning restore CS1591

    /// <summary>
    /// Operation type for observer
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// Add is 0, so a default OperationType reads as Add.
        /// </summary>
        [System.ComponentModel.Description("ADD")]
        Add,

        [System.ComponentModel.Description("REMOVE")]
        Remove,
    }
}
