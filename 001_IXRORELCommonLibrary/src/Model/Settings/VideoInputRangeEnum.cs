namespace IXROREL.CommonLibrary.Model.Settings
{
    /// <summary>
    /// Video input range enum
    /// </summary>
    public enum VideoInputRangeEnum
    {
        Disable,
        Limited,
        Full,
        Enum_VID_AUTO = Disable,
        Enum_VID_LIMITEDRANGERGB = Limited,
        Enum_VID_FULLRANGERGB = Full
    }
}
