/*
 * One title entry with name and server; Enabled is held as a string, not a bool.
 */
namespace IXROREL.CommonLibrary.Model.Game
{
    public class SimulationGames
    {
        public int TitleId { get; set; }
        public string GameName { get; set; }
        public string Server { get; set; }
        public string Enabled { get; set; }
    }
}
