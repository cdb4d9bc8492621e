/*
 * One action row tied to a title by TitleId, with an ActionId, argument string, Priority and game
 * name.
 */
namespace IXROREL.CommonLibrary.Model.Game
{
    public class GameDetectionActions
    {
        public int Id { get; set; }
        public int ActionId { get; set; }
        public int TitleId { get; set; }
        public string Arguments { get; set; }
        public int Priority { get; set; }

        public string Game { get; set; }
    }
}
