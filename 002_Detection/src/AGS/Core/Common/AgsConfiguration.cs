using System;
using AGS.CommonLib;
using AGS.Core.Protection;
using Windows.Storage;

namespace AGS.Core.Common
{
   /// <summary>
   /// Settings of one detection session: where the database and the game caches are.
   /// </summary>
   public class AgsConfiguration
   {
      public CredentialManager CredentialManager { get; }

      /// <param name="dbLocation">Folder of the database and the game caches; without it, the
      /// app's local folder.</param>
      public AgsConfiguration(AGSEnvironment environment, string dbLocation = null)
      {
         if (string.IsNullOrEmpty(dbLocation))
            dbLocation = ApplicationData.Current.LocalFolder.Path;
         CredentialManager = new CredentialManager(dbLocation);
      }
   }

   public class CredentialManager
   {
      /// <summary>
      /// Folder holding the database file (DBConstants.SQLLiteDBName) and the per-title caches.
      /// </summary>
      public string DbLocation { get; }

      /// <summary>
      /// A fresh encrypted handshake message, as the client app sends it.
      /// </summary>
      public string HandshakeToken =>
         Encryption.Encrypt($"{Detection.Detector.ExpectedTokenValue}_{DateTime.Now:yyyy-MM-dd HH-mm-ss}");

      public CredentialManager(string dbLocation)
      {
         DbLocation = dbLocation;
      }
   }
}
