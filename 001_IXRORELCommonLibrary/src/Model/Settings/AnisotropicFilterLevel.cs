/*
 * Anisotropic filter levels whose values equal the sample counts 2 to 16;
 * EnumUtil.GetValueOrDefault maps 8 to Eight but 3 to the given default.
 */
namespace IXROREL.CommonLibrary.Model.Settings
{
    /// <summary>
    /// The anisotropic filter level enum
    /// </summary>
    [global::System.Serializable]
    [global::System.Flags]
    public enum AnisotropicFilterLevel
    {
        Two = 2,
        Four = 4,
        Eight = 8,
        Sixteen = 16,
        Default = Two,
        X2 = Two,
        X4 = Four,
        X8 = Eight,
        X16 = Sixteen
    }
}
