namespace IXROREL.CommonLibrary.Model.Settings
{
    /// <summary>
    /// The anisotropic filter level enum
    /// </summary>
    [System.Serializable]
    [System.Flags]
    public enum AnisotropicFilterLevel
    {
        Two = 2,
        Four = 4,
        Eight = 8,
        Sixteen = 16,
        Default = Two
    }
}
