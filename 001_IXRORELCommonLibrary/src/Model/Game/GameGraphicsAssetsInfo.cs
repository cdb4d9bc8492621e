/*
 * Locates one versioned asset for a title: ids, version number and a path string.
 */
namespace IXROREL.CommonLibrary.Model.Game
{
    public class GameGraphicsAssetsInfo
    {
        public int AssetId { get; set; }
        public int TitleId { get; set; }
        public int Version { get; set; }
        public string AssetPath { get; set; }
    }
}
