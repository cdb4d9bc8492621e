namespace IXROREL.CommonLibrary.Model.Settings
{
    /// <summary>
    /// The anti-aliasing types enum
    /// </summary>
    [System.Serializable]
    [System.Flags]
    public enum AntiAliasingTypes
    {
        CMAA,
        MSAA_x2,
        MSAA_x4,
        MSAA_x8,
        MSAA_x16,
        Default = CMAA
    }
}
