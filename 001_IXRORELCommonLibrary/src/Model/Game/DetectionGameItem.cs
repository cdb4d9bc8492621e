/*
 * Describes one title by numeric TitleId and name, with an AGSStatus integer, startup arguments
 * and a list of GameDetectionActions.
 */
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Game
{
    public class DetectionGameItem
    {
        public int TitleId { get; set; }
        public string Name { get; set; }
        public int AGSStatus { get; set; }
        public string StartupArguments { get; set; }
        public List<GameDetectionActions> GameDetectionActions { get; set; }
    }
}
