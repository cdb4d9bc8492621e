using System.Collections.Generic;

namespace AGS.Core.Data.Database.Models
{
   /// <summary>
   /// A title from AgsGameInfo with its detection actions and, once detected, its AgsGameDetection
   /// row.
   /// </summary>
   public class Game
   {
      public int TitleId { get; set; }
      public string TitleName { get; set; }
      public bool Detected => AgsGameDetectionStatus != null;
      public ICollection<AgsGameDetection> AgsGameDetectionActions { get; set; }
      public List<AgsGameStartupArgument> AgsGameStartupArguments { get; set; }
      public AgsGameDetectionStatus AgsGameDetectionStatus { get; set; }
   }

   /// <summary>
   /// One detection action; higher Priority runs first.
   /// </summary>
   public class AgsGameDetection
   {
      public int? ActionId { get; set; }
      public string Arguments { get; set; }
      public int Priority { get; set; }
   }

   /// <summary>
   /// Row of AgsGameDetection: how the title was found and how it starts.
   /// </summary>
   public class AgsGameDetectionStatus
   {
      public int State { get; set; }
      public AgsGameDetection DetectedByAction { get; set; }
      public string ExecutableLocation { get; set; }
      public IEnumerable<AgsGameStartupArgument> StartupArguments { get; set; }
   }

   /// <summary>
   /// One way to start a title; an empty DetectionRestriction allows every detection action.
   /// </summary>
   public class AgsGameStartupArgument
   {
      public int StarterId { get; set; }
      public string Arguments { get; set; }
      public List<int> DetectionRestriction { get; set; }
   }

   public class AgsGameAvailableProfile
   {
      public int ProfileId { get; set; }
      public string LocationPath { get; set; }
   }
}
