namespace IXROREL.CommonLibrary.Model.Enums
{
    /// <summary>
    /// Kind of a settings profile (see SettingsProfileMetadata).
    /// </summary>
    public enum SettingsProfileType
    {
    }
}
