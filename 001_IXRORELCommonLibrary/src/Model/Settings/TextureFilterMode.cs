namespace IXROREL.CommonLibrary.Model.Settings
{
    /// <summary>
    /// The texture filter mode enum
    /// </summary>
    [System.Serializable]
    [System.Flags]
    public enum TextureFilterMode
    {
        Performance,
        Quality,
        Default = Performance
    }
}
