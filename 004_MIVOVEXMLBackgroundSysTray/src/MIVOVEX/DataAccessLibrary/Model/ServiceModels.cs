using IXROREL.CommonLibrary.Model.Settings;
using static IXROREL.CommonLibrary.Model.Game.D3DModel;

namespace MIVOVEX.DataAccessLibrary.Model
{
    /// <summary>
    /// A per-game 3D profile as the UI saves it and the driver interface applies it.
    /// AdaptiveTessellation is 1 for enabled.
    /// </summary>
    public class ProfileTable
    {
        public int AdaptiveTessellation { get; set; }
        public AnisotropicFiltering AnisotropicFiltering { get; set; }
        public AnisotropicFilterLevel AnisotropicFilteringLevel { get; set; }
        public AntiAliasing AntiAliasing { get; set; }
        public AntiAliasingTypes AntiAliasingType { get; set; }
        public TextureFilterMode TextureFilteringMode { get; set; }
        public VerticalSync VerticalSync { get; set; }
        public string ExecutableLocation { get; set; }
        public string GameName { get; set; }
    }

    /// <summary>
    /// The ProgramProfile table's name for the same profile (D3D_SetGameProfile payload).
    /// </summary>
    public class ProgramProfileTable : ProfileTable
    {
    }

    /// <summary>
    /// Profile-level 3D defaults.
    /// </summary>
    public class DefaultSettingModel
    {
        public AnisotropicFiltering AnisotropicFiltering { get; set; }
        public AnisotropicFilterLevel AnisotropicFilteringLevel { get; set; }
        public VerticalSync VerticalSync { get; set; }
        public AntiAliasing AntiAliasing { get; set; }
        public AntiAliasingTypes AntiAliasingType { get; set; }
        public int AntiAliasingSamplingLevel { get; set; }
        public int TextureFiltering { get; set; }
        public TextureFilterMode TextureFilteringMode { get; set; }
        public int FramePacing { get; set; }
        public int AdaptiveTessellation { get; set; }
    }

    /// <summary>
    /// One display whose colour data the display service is asked for.
    /// </summary>
    public class DisplayColorInputData
    {
        public string DisplayId { get; set; }
    }
}
