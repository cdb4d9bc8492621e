/*
 * Shape DeserializeTitle fills from title JSON; it requires Name, StartupArguments and detection
 * actions.
 */
using AGS.Core.Data.Database.Models;

namespace Detection
{
   class GameJson
   {
      public int TitleId { get; set; }
      public string Name { get; set; }
      public int AGSStatus { get; set; }
      public string StartupArguments { get; set; }
      public AgsGameDetection[] GameDetectionActions { get; set; }
   }
}
