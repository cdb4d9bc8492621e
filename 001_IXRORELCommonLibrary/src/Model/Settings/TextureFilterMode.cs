namespace IXROREL.CommonLibrary.Model.Settings
{
    /// <summary>
    /// The texture filter mode enum
    /// </summary>
    [global::System.Serializable]
    [global::System.Flags]
    public enum TextureFilterMode
    {
        Performance,
        Quality,
        Default = Performance
    }
}
