using System;
using System.Globalization;
using AGS.Core.Common;

namespace AGS.Core.AGS
{
   /// <summary>
   /// The Detector's operations with text arguments, as AGSRunner calls them; each call builds a
   /// Detector, which checks the database and does the handshake.
   /// </summary>
   public class AGSManager
   {
      private readonly AgsConfiguration agsConfiguration;

      public AGSManager(AgsConfiguration agsConfiguration)
      {
         this.agsConfiguration = agsConfiguration;
      }

      private global::Detection.Detector Detector => new global::Detection.Detector(agsConfiguration);

      private static int Id(string titleId) => int.Parse(titleId, CultureInfo.InvariantCulture);

      public IntPtr DetectGame(string titleId) => Detector.DetectGame(Id(titleId));

      public IntPtr ConfirmGameDetection(string titleId) => Detector.ConfirmGameDetection(Id(titleId));

      public IntPtr StartGame(string titleId) => Detector.StartGame(Id(titleId));

      public IntPtr CreateGameCacheLocation(string zipLocation, string titleId) => Detector.CreateGameCacheLocation(Id(titleId), zipLocation);
   }
}
