/*
 * Same ids and version as GameGraphicsAssetsInfo, but carries a game name instead of a path.
 */
namespace IXROREL.CommonLibrary.Model.Game
{
    public class GameGraphicsAssetsVersions
    {
        public int AssetId { get; set; }
        public int TitleId { get; set; }
        public int Version { get; set; }

        public string Game { get; set; }
    }
}
