/*
 * Exposes the operations a host calls after loading this library: a handshake, database
 * configuration, game detection, confirmation of an earlier detection, unpacking of a title's
 * cached data, and game start. A successful handshake sets HandshakeSuccessful, and the public
 * DetectGame, ConfirmGameDetection, CreateGameCacheLocation and StartGame return
 * HandShakeNotConfirmed until it is true. Detection tries a game's stored detection actions from
 * highest priority down and writes the first success into the database, and confirmation and start
 * read that stored status back. Each database access opens its own AGSDatabase with credentials
 * from the current AgsConfiguration, so a configuration must be set before any such call.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using AGS.Core.AGS.Detection;
using AGS.Core.AGS.Startup;
using AGS.Core.Common;
using AGS.Core.Data.Database;
using AGS.Core.Data.Database.Models;
using AGS.Core.IO;
using AGS.Core.Protection;
using AGS.CommonLib;
using AGS.CommonLib.Extensions;
using static Detection.Common;

namespace Detection
{
   public class Detector
   {
      /// <summary>
      /// The decrypted token must be this value, then '_', then a timestamp, for Handshake to
      /// succeed.
      /// </summary>
      protected internal const string ExpectedTokenValue = "AGSVALUE";
      /// <summary>
      /// Prefix of the reply Handshake encrypts on success, followed by '_' and the current time in
      /// the same format.
      /// </summary>
      protected internal const string ReturnTokenValue = "GCPVALUE";

      /// <summary>
      /// Has been handshake already done?
      /// </summary>
      public bool HandshakeSuccessful { get; set; }

      /// <summary>
      /// Null after the parameterless constructor until SetConfigurationParameters sets it, so a
      /// database call before then fails on CredentialManager.
      /// </summary>
      private AgsConfiguration AgsConfiguration { get; set; }
      /// <summary>
      /// Read through AgsConfiguration on every use, so a replaced configuration takes effect for
      /// all later database calls.
      /// </summary>
      private CredentialManager CredentialManager => AgsConfiguration.CredentialManager;
      readonly string logFileName = "AGS.log";

      /// <summary>
      /// Constructor for Detector.
      /// Does necessary checks for valid environment, e.g. valid access to the DB, and
      /// performs handshake with client app.
      /// </summary>
      /// <param name="agsConfiguration">AGS configuration</param>
      public Detector(AgsConfiguration agsConfiguration)
      {
         // Stored first because both the handshake token and the database credentials below are
         // read from it.
         AgsConfiguration = agsConfiguration;
         // The encrypted reply is discarded; the call only sets HandshakeSuccessful when the
         // configured token is valid and recent.
         _ = Handshake(AgsConfiguration.CredentialManager.HandshakeToken);
         
         // Opening the database here makes bad credentials fail at construction with an exception
         // instead of as a code from a later call.
         using (var db = new AGSDatabase(CredentialManager))
            if (db.ConnectionStatus.IsError())
               throw new Exception("Can't connect to DB using provided credentials");
      }

      /// <summary>
      /// Constructor for a host that loads this library: it calls Handshake, then
      /// SetConfigurationParameters, then the operation.
      /// </summary>
      public Detector()
      {
      }

      /// <summary>
      /// Takes "AGS_DB_Loc=folder;AGS_DB_Key=key[;SIMULATION=True]" (only the folder is used) and
      /// returns the database's connection status.
      /// </summary>
      public IntPtr SetConfigurationParameters(string parameters)
      {
         // Splits on ';' and then on the first '=' only, taking the trimmed value of the first
         // pair whose trimmed key is exactly "AGS_DB_Loc": "AGS_DB_Key=k; AGS_DB_Loc = data "
         // yields "data", a value containing '=' is kept whole, and null input yields null.
         var dbLocation = parameters?.Split(';').Select(p => p.Split(new[] { '=' }, 2))
            .FirstOrDefault(p => p.Length == 2 && p[0].Trim() == "AGS_DB_Loc")?[1].Trim();
         if (string.IsNullOrEmpty(dbLocation))
            return Exit(ReturnCode.MissingDirSetting);

         // Replaces any earlier configuration, always with the production environment.
         AgsConfiguration = new AgsConfiguration(AGSEnvironment.Production, dbLocation);
         // The connection status itself is the result, so the host learns from this call whether
         // later database operations can work.
         using (var db = new AGSDatabase(CredentialManager))
            return db.ConnectionStatus;
      }

      /// <summary>
      /// Function to confirm authenticity of AGS.WinAgent.exe
      /// </summary>
      /// <param name="encryptedToken">Message sent from client app</param>
      /// <returns>Encrypted message for client app</returns>
      public string Handshake(string encryptedToken)
      {
         try
         {
            Logger.Info("Handshake started");
            Logger.Verbose("Received token");

            // A valid plain token looks like "AGSVALUE_yyyy-MM-dd HH-mm-ss", so splitting on '_'
            // must give exactly two parts.
            var commandLines = Encryption.Decrypt(encryptedToken).Split('_');
            if (commandLines.Length != 2)
            {
               // Every rejection returns an encrypted random non-negative integer, whose plain
               // text has no '_' and so never has the two-part form of a real reply.
               var rand = new Random().Next();
               return Encryption.Encrypt(rand.ToString());
            }

            {
               var tokenIn = commandLines[0];
               // With a null provider ParseExact uses the current culture and throws
               // FormatException for any other layout, which the catch below turns into a
               // rejection.
               var time = DateTime.ParseExact(commandLines[1], "yyyy-MM-dd HH-mm-ss", null);

               // The timestamp must be earlier than now and, below, at most 90 seconds old: a
               // token stamped 60 seconds ago passes, while one stamped 120 seconds ago or one
               // second ahead fails.
               if (tokenIn == ExpectedTokenValue && time < DateTime.Now)
               {
                  if (time > DateTime.Now.AddSeconds(-90))
                  {
                     // No path in this method clears the flag, so a later failed handshake leaves
                     // an earlier success in place.
                     HandshakeSuccessful = true;

                     Logger.Info($"Handshake Successful");
                     var raw = $"{ReturnTokenValue}_{DateTime.Now:yyyy-MM-dd HH-mm-ss}";

                     return Encryption.Encrypt(raw);
                  }
               }
            }

            var random = new Random().Next();
            return Encryption.Encrypt(random.ToString());
         }
         catch (Exception e)
         {
            // Any exception, such as a FormatException from the date parse, gets the same
            // random-number reply as other rejections.
            Logger.Error("Unknown error in Handshake");
            Logger.Error(e.GetBaseException().Message);

            var rand = new Random().Next();
            return Encryption.Encrypt(rand.ToString());
         }
      }

      /// <summary>
      /// First function to use.
      /// </summary>
      /// <param name="titleId">ID of game to detect</param>
      /// <returns>Return code</returns>
      public IntPtr DetectGame(int titleId)
      {
         if (!HandshakeSuccessful)
            return Exit(ReturnCode.HandShakeNotConfirmed);

         Logger.Info($"Getting information from DB for id: {titleId}");
         Game game;
         using (var db = new AGSDatabase(CredentialManager))
         {
            // A database error code from the lookup is returned unchanged and no detection runs.
            var rc = db.Games.Get(out game, titleId);
            if (rc.IsError())
               return rc;

            Logger.Info("Information received from DB");
         }

         // The connection is closed before detection, and the overload below opens its own one
         // when it writes.
         return DetectGame(game);
      }

      /// <summary>
      /// Used internally, or for debugging purposes from testing app
      /// </summary>
      /// <param name="game">Game object from DB</param>
      /// <returns></returns>
      internal IntPtr DetectGame(Game game)
      {
         // Zero means an earlier detection still holds; it is returned at once and no new
         // detection runs.
         var rc = VerifyDetection(game);

         // A database error from clearing a stale status stops detection here.
         if (rc.IsError())
            return rc;

         // Only NotDetected, for a game never detected or one whose stale entry was just cleared,
         // lets the actions below run.
         if (rc.IsNot(ReturnCode.NotDetected))
            return rc;


         // A null or empty action list gives MissingDetectionData rather than NotDetected, so a
         // caller can tell missing data from a failed search.
         if (game.AgsGameDetectionActions == null || game.AgsGameDetectionActions.Count < 1)
         {
            Logger.Error("Missing detection actions");
            return Exit(ReturnCode.MissingDetectionData);
         }

         Logger.Verbose($"Found {game.AgsGameDetectionActions.Count} detection actions");
         // Higher Priority values run first; OrderByDescending is stable, so equal priorities keep
         // their stored order.
         var actionOrder = game.AgsGameDetectionActions.OrderByDescending(s => s.Priority);
         foreach (var actionInfo in actionOrder)
         {
            try
            {
               // An action whose detector cannot be created yields a non-zero code and is skipped
               // without being reported.
               var rc1 = DetermineDetectorType(actionInfo, out var detector);

               if (rc1 != IntPtr.Zero)
                  continue;

               // The first detector that succeeds wins: its result is written and returned, and
               // lower-priority actions are never tried.
               if (detector.Detect()) // Detect
               {
                  Logger.Info($"{game.TitleName} detected using {(ActionNames) actionInfo.ActionId.Value} detector!");
                  Logger.Info("Setting successful detection entry in DB");

                  using (var db = new AGSDatabase(CredentialManager))
                  {
                     // A new status replaces any previous one; State 1 marks a fresh detection,
                     // which a later confirmation sets to 0.
                     game.AgsGameDetectionStatus = new AgsGameDetectionStatus();
                     game.AgsGameDetectionStatus.State = 1;
                     game.AgsGameDetectionStatus.DetectedByAction = new AgsGameDetection
                     {
                        ActionId = actionInfo.ActionId,
                        Arguments = actionInfo.Arguments
                     };
                     // The detector's executable paths are stored as one string, which
                     // DefaultGameStarter later launches from the status.
                     game.AgsGameDetectionStatus.ExecutableLocation = PathListToString(detector.ExecutableLocations);
                     game.AgsGameDetectionStatus.StartupArguments = game.AgsGameStartupArguments;

                     // The update's code becomes the result, so a failed write is reported even
                     // though detection succeeded.
                     return db.Games.Update(game);
                  }
               }
               else
               {
                  Logger.Warning(
                     $"{(ActionNames) actionInfo.ActionId} detector was unable to detect {game.TitleName}");
                  continue; // this was not correct detection action
               }
            }
            catch (Exception e)
            {
               Logger.Error($"Exception: {e.Message}");
            }
         }

         Logger.Warning($"Unable to detect {game.TitleName}\n");
         return Exit(ReturnCode.NotDetected);
      }

      /// <summary>
      /// Returns zero when the game is already detected and confirmation succeeds. Returns
      /// NotDetected when it was never detected or its stale entry is cleared, or a database error
      /// code.
      /// </summary>
      private IntPtr VerifyDetection(Game game)
      {
         Logger.Info("Starting detection");
         if (game.Detected)
         {
            Logger.Verbose("Game is already detected, verifying.");

            // Goes through the public overload, which checks the handshake again and reloads the
            // game from the database instead of using this instance.
            var rc2 = ConfirmGameDetection(game.TitleId);
            if (rc2.IsOk())
            {
               Logger.Verbose("Detection verified successfully");
               return IntPtr.Zero;
            }

            // Any result that is not OK, including HandShakeNotConfirmed when this runs without a
            // handshake, clears the stored status.
            Logger.Warning($"Detection returned with RC: {rc2}. Removing DB entry");
            using (var db = new AGSDatabase(CredentialManager))
            {
               // Remove detection
               game.AgsGameDetectionStatus = null;
               // Writing the game with a null status is what removes the detection entry.
               rc2 = db.Games.Update(game);
               if (rc2.IsError())
               {
                  Logger.Error("Couldn't update game entry");
                  return rc2;
               }

               Logger.Verbose("DB entry deleted");
               // The caller then runs a fresh detection.
               return (IntPtr) (int) ReturnCode.NotDetected;
            }
         }

         Logger.Verbose("Game wasn't detected before");
         return (IntPtr) (int) ReturnCode.NotDetected;
      }

      /// <summary>
      /// Used for confirming detection before starting
      /// </summary>
      /// <param name="titleId"></param>
      /// <returns></returns>
      public IntPtr ConfirmGameDetection(int titleId)
      {
         if (!HandshakeSuccessful)
            return Exit(ReturnCode.HandShakeNotConfirmed);

         Logger.Info($"Confirming detection for ID: {titleId}");
         Game game;
         using (var db = new AGSDatabase(CredentialManager))
         {
            var rc = db.Games.Get(out game, titleId);
            if (rc.IsError())
               return rc;
         }

         // Unlike VerifyDetection, a failed confirmation here leaves the stored status in place.
         return ConfirmGameDetection(game);
      }

      /// <summary>
      /// Used internally and for debugging purposes
      /// </summary>
      /// <param name="game"></param>
      /// <returns></returns>
      internal IntPtr ConfirmGameDetection(Game game)
      {
         // The null-conditional chain covers a null game, a missing status, a status without an
         // action and an action without an id, all giving CannotConfirmWithoutDetection.
         if (game?.AgsGameDetectionStatus?.DetectedByAction?.ActionId == null)
            return Exit(ReturnCode.CannotConfirmWithoutDetection);


         // The detector is rebuilt from the action and arguments saved at detection time, not from
         // the game's current action list.
         var rc = DetermineDetectorType((ActionNames) game.AgsGameDetectionStatus.DetectedByAction.ActionId,
            game.AgsGameDetectionStatus.DetectedByAction.Arguments, out var detector);

         // A null detector means the saved action could not be turned into a detector, and its
         // code is returned.
         if (detector == null)
            return rc;

         if (!detector.ConfirmDetection())
            return Exit(ReturnCode.NotDetected);


         using (var db = new AGSDatabase(CredentialManager))
         {
            // State 0 is written on the stored status once the detection is confirmed.
            game.AgsGameDetectionStatus.State = 0;
            // The update's code is returned, so a confirmed detection whose write fails reports
            // that database error.
            return db.Games.Update(game);
         }
      }

      /// <summary>
      /// Sets up new location for game data from BLOB
      /// </summary>
      /// <param name="titleId"></param>
      /// <param name="zipLocation"></param>
      /// <returns></returns>
      public IntPtr CreateGameCacheLocation(int titleId, string zipLocation)
      {
         if (!HandshakeSuccessful)
            return Exit(ReturnCode.HandShakeNotConfirmed);

         // Checked before the title folder is created, so a missing archive leaves the disk
         // unchanged.
         if (!File.Exists(zipLocation))
            return Exit(ReturnCode.ZipCacheLocationDoesNotExist);

         var location = CredentialManager.DbLocation;

         if (string.IsNullOrEmpty(location))
            return Exit(ReturnCode.MissingDirSetting);


         // Each title gets a folder named by its id under the database folder, e.g. id 7 gives
         // "<DbLocation>\7".
         location = Path.Combine(location, titleId.ToString());
         Storage.CreateDirIfNotExists(location);

         if (!Directory.Exists(location))
            return Exit(ReturnCode.CannotCreateTitleCacheDir);


         // Entries are handled in archive order; an error partway returns at once and leaves files
         // already extracted in place.
         using (var zip = ZipFile.OpenRead(zipLocation))
         foreach (var entry in zip.Entries)
         {
            var path = location;
            // Directory entries ("3/") hold no file; the files under them make the profile.
            if (string.IsNullOrEmpty(entry.Name))
               continue;

            // An entry inside a folder takes its profile from that folder: "3/config.ini" has Name
            // "config.ini", and removing the name and separators leaves "3", so it goes to
            // "Profile3" and profile 3 is registered; "a/3/x.txt" leaves "a3" and returns
            // InvalidProfileNumber.
            if (entry.FullName.Contains("\\") || entry.FullName.Contains("/"))
            {
               if (!int.TryParse(entry.FullName.Replace(entry.Name, "").Replace("\\", "").Replace("/", "").Trim(),
                  out var profileId))
                  return Exit(ReturnCode.InvalidProfileNumber);

               path = Path.Combine(path, $"Profile{profileId}");
               // The profile is written once per file, so a folder with several files repeats the
               // same update.
               using (var db = new AGSDatabase(CredentialManager))
               {
                  var rc = db.Games.UpdateAgsGameAvailableProfile(new AgsGameAvailableProfile
                  {
                     ProfileId = profileId,
                     LocationPath = path
                  }, titleId);

                  if (rc.IsError())
                     return rc;
               }
            }
            else if (entry.FullName.ToLower().EndsWith(".dll"))
            {
               // Only top-level entries reach this test, so a .dll inside a profile folder stays
               // in that profile.
               path = Path.Combine(path, "Wrapper");
            }
            else if (entry.FullName.ToLower().Equals("settings.zip"))
            {
               // A top-level "settings.zip", matched regardless of case, is copied as a file into
               // "Profile1" and registers profile 1.
               path = Path.Combine(path, "Profile1");
               using (var db = new AGSDatabase(CredentialManager))
               {
                  var rc = db.Games.UpdateAgsGameAvailableProfile(new AgsGameAvailableProfile
                  {
                     ProfileId = 1,
                     LocationPath = path
                  }, titleId);

                  if (rc.IsError())
                     return rc;
               }
            }


            // Any other top-level file lands directly in the title folder, since path was left
            // unchanged.
            Storage.CreateDirIfNotExists(path);

            if (!Directory.Exists(path))
               return Exit(ReturnCode.CannotCreateTitleCacheDir);

            // The true flag overwrites existing files, so a new archive replaces earlier cached
            // files of the same name.
            entry.ExtractToFile(Path.Combine(path, entry.Name), true);
         }

         return Exit(ReturnCode.Ok);
      }

      /// <summary>
      /// Returns true with gameJson filled and returnCode Ok, or false with returnCode
      /// InvalidInput.
      /// </summary>
      internal static bool DeserializeTitle(string json, out GameJson gameJson, out ReturnCode returnCode)
      {
         Logger.Info("Deserializing informations from DB");
         Logger.Verbose($"Received json:\n{json}");

         gameJson = null;
         returnCode = ReturnCode.Ok;

         var deserializer = new JavaScriptSerializer();
         try
         {
            // Malformed JSON makes the serializer throw, and the two exception types caught below
            // are mapped to InvalidInput.
            gameJson = deserializer.Deserialize<GameJson>(json);

            // A title needs a name, startup arguments and at least one detection action; TitleId
            // and AGSStatus are not checked.
            if (gameJson.Name == null
                || gameJson.StartupArguments == null
                || gameJson.GameDetectionActions == null
                || gameJson.GameDetectionActions.Length == 0)
            {
               Logger.Error("Incorrect input");
               returnCode = ReturnCode.InvalidInput;
               return false;
            }
         }
         catch (InvalidOperationException e)
         {
            Logger.Error($"Incorrect input, exception: {e.Message}");
            returnCode = ReturnCode.InvalidInput;
            return false;
         }
         catch (ArgumentException e)
         {
            Logger.Error($"Incorrect input, exception: {e.Message}");
            returnCode = ReturnCode.InvalidInput;
            return false;
         }

         Logger.Info("Deserialization successful!");
         return true;
      }

      /// <summary>
      /// Used for starting game, which is detected and succesfully confirmed.
      /// </summary>
      /// <param name="titleId"></param>
      /// <returns></returns>
      public IntPtr StartGame(int titleId)
      {
         if (!HandshakeSuccessful)
            return Exit(ReturnCode.HandShakeNotConfirmed);

         AgsGameDetectionStatus gameInfo;
         IntPtr rc;
         using (var db = new AGSDatabase(CredentialManager))
         {
            // The stored status supplies the detecting action, the executable location and the
            // startup entries tried below.
            rc = db.Games.GetAgsGameDetectionStatus(out gameInfo, titleId);
            if (rc.IsError())
               return rc;
         }

         // -1 is returned when no entry gets to launch, e.g. an empty startup list, no stored
         // action id, or restrictions that exclude every entry.
         rc = (IntPtr) (-1);

         // Entries are tried in stored order; one restricted to actions 2 and 5 is used only if
         // the game was detected by action 2 or 5.
         foreach (var startupParams in gameInfo.StartupArguments)
         {
            if (gameInfo.DetectedByAction.ActionId == null)
               continue;

            // Check if startup parameter has restriction set and if detection procedure is correct for it.
            if (startupParams.DetectionRestriction != null)
               if (startupParams.DetectionRestriction.ToList().Count > 0)
                  if (!startupParams.DetectionRestriction.ToList().Contains(gameInfo.DetectedByAction.ActionId.Value))

                     continue;

            // A starter lookup error ends the call at once without trying later entries.
            rc = DetermineStarterType((StarterNames) startupParams.StarterId, out var app);
            if (rc.IsError())
               return rc;

            // A non-zero result lets the next entry try; if all fail, the code of the last entry
            // tried is returned.
            rc = app.StartApp(titleId, startupParams, gameInfo);
            if (rc == IntPtr.Zero) // Game started
               return rc;
         }

         return  rc;
      }
   }
}
