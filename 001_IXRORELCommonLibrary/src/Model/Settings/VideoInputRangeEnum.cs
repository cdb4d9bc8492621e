namespace IXROREL.CommonLibrary.Model.Settings
{
    /// <summary>
    /// Video input range enum
    /// </summary>
    public enum VideoInputRangeEnum
    {
        Disable,
        Limited,
        Full
    }
}
