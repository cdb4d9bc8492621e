/*
 * Per-title record of a version, an integer BIGS value and a list of Experiences strings.
 */
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Game
{
    public class GamePlatformSupported
    {
        public int TitleId { get; set; }
        public int Version { get; set; }
        public int BIGS { get; set; }
        public List<string> Experiences { get; set; }
    }
}
