/*
 * Opens the app's SQLite file, checks its tables, and reads and writes titles through
 * GamesRepository. AGSDatabase owns the one connection; GamesRepository holds a back reference and
 * sends all SQL through Command and Execute, which bind named parameters. The constructor never
 * throws and leaves its outcome in ConnectionStatus, which callers should check first, since after
 * a failed open each repository call fails with its error code. Repository methods catch their
 * exceptions, log them and return a ReturnCode through Exit, or IntPtr.Zero on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using AGS.CommonLib;
using AGS.CommonLib.Extensions;
using AGS.Core.Common;
using AGS.Core.Data.Database.Models;
using AGS.Core.Protection;
using Detection;
using IXROREL.CommonLibrary.Constants;
using Microsoft.Data.Sqlite;
using static Detection.Common;
using static Detection.DetectionTablesDefinition;

namespace AGS.Core.Data.Database
{
   /// <summary>
   /// The app's SQLite database (DBConstants.SQLLiteDBName in CredentialManager.DbLocation). On
   /// opening, the tables of DetectionTablesDefinition are checked; a missing fixable table is
   /// created.
   /// </summary>
   public class AGSDatabase : IDisposable
   {
      private readonly SqliteConnection connection;

      public IntPtr ConnectionStatus { get; }
      public GamesRepository Games { get; }

      static AGSDatabase()
      {
         // Initialises the SQLitePCL native provider once, before any connection of this class
         // opens.
         SQLitePCL.Batteries_V2.Init();
      }

      public AGSDatabase(CredentialManager credentialManager)
      {
         // Created before the try so Games is set even when the open fails; its calls then fail
         // inside their own catch blocks.
         Games = new GamesRepository(this);
         try
         {
            var file = Path.Combine(credentialManager.DbLocation, DBConstants.SQLLiteDBName);
            // ReadWrite mode opens an existing file without creating it, so a missing database
            // fails here and lands in the catch.
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Mode = SqliteOpenMode.ReadWrite }.ToString());
            connection.Open();
            ConnectionStatus = VerifySchema();
         }
         catch (Exception e)
         {
            Logger.Error($"Cannot open database: {e.Message}");
            // Any open or schema-query exception is reported as the game-info schema error,
            // whatever its cause.
            ConnectionStatus = Exit(ReturnCode.ERR_LOCAL_DATABASE_SCHEME_AGS_GAME_INFO);
         }
      }

      /// <summary>
      /// Returns IntPtr.Zero when every required table has all its mandatory columns; stops at the
      /// first table that does not.
      /// </summary>
      private IntPtr VerifySchema()
      {
         foreach (var table in DetectionTablesDefinition.DetectionRequiredTables.Values)
         {
            var columns = new List<string>();
            using (var cmd = Command("SELECT name FROM pragma_table_info(@table)", ("@table", table.name)))
            using (var reader = cmd.ExecuteReader())
               while (reader.Read())
                  columns.Add(reader.GetString(0));

            // Only a table with no columns at all and marked fixable is created; a table that
            // exists with missing columns is never altered.
            if (columns.Count == 0 && table.fixable)
            {
               // Example: a mandatory column Name of type TEXT that is not nullable becomes "Name
               // TEXT NOT NULL"; a nullable one drops the suffix.
               var definitions = table.mandatoryColumns.Select(c => $"{c.name} {c.type}{(c.nullable ? "" : " NOT NULL")}");
               Execute($"CREATE TABLE {table.name} ({string.Join(", ", definitions)})");
            }
            else if (table.mandatoryColumns.Any(c => !columns.Contains(c.name, StringComparer.OrdinalIgnoreCase)))
            {
               // Names compare case-insensitively and extra columns are allowed; a missing
               // non-fixable table also ends here unless it has no mandatory columns.
               Logger.Error($"Table {table.name} has a wrong structure");
               return Exit(table.returnCode);
            }
         }

         return IntPtr.Zero;
      }

      internal SqliteCommand Command(string sql, params (string name, object value)[] values)
      {
         var cmd = connection.CreateCommand();
         cmd.CommandText = sql;
         // Null values are bound as DBNull.Value so they reach SQLite as NULL; the caller owns and
         // disposes the returned command.
         foreach (var (name, value) in values)
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
         return cmd;
      }

      internal void Execute(string sql, params (string name, object value)[] values)
      {
         using (var cmd = Command(sql, values))
            cmd.ExecuteNonQuery();
      }

      public void Dispose()
      {
         connection?.Dispose();
      }
   }

   /// <summary>
   /// Titles (AgsGameInfo, Name and GameJSON encrypted), their detection (AgsGameDetection) and
   /// their profiles (AgsGameAvailableProfile).
   /// </summary>
   public class GamesRepository
   {
      private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
      private readonly AGSDatabase db;

      internal GamesRepository(AGSDatabase db)
      {
         this.db = db;
      }

      public IntPtr Get(out Game game, int titleId)
      {
         // game stays null on every path that does not return IntPtr.Zero.
         game = null;
         try
         {
            string name, json;
            using (var cmd = db.Command($"SELECT Name, GameJSON FROM {GAME_INFO_TABLE_NAME} WHERE TitleID = @id", ("@id", titleId)))
            using (var reader = cmd.ExecuteReader())
            {
               // A missing TitleID is reported as InvalidInput, the same code as an unexpected
               // exception below.
               if (!reader.Read())
               {
                  Logger.Error($"Title {titleId} is not in the database");
                  return Exit(ReturnCode.InvalidInput);
               }
               name = reader.GetString(0);
               json = reader.GetString(1);
            }

            // GameJSON is stored encrypted; it is decrypted and parsed by Detector, whose error
            // code is passed on.
            if (!Detector.DeserializeTitle(Encryption.Decrypt(json), out var gameJson, out var returnCode))
               return Exit(returnCode);

            var rc = GetAgsGameDetectionStatus(out var status, titleId);
            // A title with no detection row is still returned, with a null status so Detected is
            // false; other errors stop here.
            if (rc.IsError() && rc.IsNot(ReturnCode.CannotConfirmWithoutDetection))
               return rc;

            game = new Game
            {
               TitleId = titleId,
               TitleName = Encryption.Decrypt(name),
               AgsGameDetectionActions = gameJson.GameDetectionActions.ToList(),
               AgsGameStartupArguments = StartupArguments(gameJson.StartupArguments),
               AgsGameDetectionStatus = status
            };
            return IntPtr.Zero;
         }
         catch (Exception e)
         {
            Logger.Error($"Cannot read title {titleId}: {e.Message}");
            return Exit(ReturnCode.InvalidInput);
         }
      }

      /// <summary>
      /// Writes the title's detection row; a null status deletes it.
      /// </summary>
      public IntPtr Update(Game game)
      {
         try
         {
            // Deleting first leaves at most one detection row per title from this method; with a
            // null status the method ends after this delete.
            db.Execute($"DELETE FROM {GAME_DETECTION_TABLE_NAME} WHERE TitleID = @id", ("@id", game.TitleId));
            var status = game.AgsGameDetectionStatus;
            // Null ActionArguments are stored as an empty string and a null startup list as "[]",
            // which StartupArguments reads back as an empty list.
            if (status != null)
               db.Execute($"INSERT INTO {GAME_DETECTION_TABLE_NAME} (TitleID, DetectionStatus, ActionID, ActionArguments, ExecutableLocation, StartupParameters) " +
                          "VALUES (@id, @state, @action, @args, @exe, @startup)",
                  ("@id", game.TitleId), ("@state", status.State), ("@action", status.DetectedByAction?.ActionId),
                  ("@args", status.DetectedByAction?.Arguments ?? ""), ("@exe", status.ExecutableLocation),
                  ("@startup", Json.Serialize(status.StartupArguments ?? new List<AgsGameStartupArgument>())));
            return IntPtr.Zero;
         }
         catch (Exception e)
         {
            Logger.Error($"Cannot write detection of title {game.TitleId}: {e.Message}");
            return Exit(ReturnCode.ERR_LOCAL_DATABASE_SCHEME_AGS_GAME_DETECTION);
         }
      }

      public IntPtr UpdateAgsGameAvailableProfile(AgsGameAvailableProfile profile, int titleId)
      {
         try
         {
            // Replaces the row for this title and profile pair, so writing the same ProfileId
            // twice leaves one row with the latest LocationPath.
            db.Execute($"DELETE FROM {GAME_AVAILABLE_PROFILE_TABLE_NAME} WHERE TitleID = @id AND ProfileID = @profile",
               ("@id", titleId), ("@profile", profile.ProfileId));
            db.Execute($"INSERT INTO {GAME_AVAILABLE_PROFILE_TABLE_NAME} (TitleID, ProfileID, LocationPath) VALUES (@id, @profile, @path)",
               ("@id", titleId), ("@profile", profile.ProfileId), ("@path", profile.LocationPath));
            return IntPtr.Zero;
         }
         catch (Exception e)
         {
            Logger.Error($"Cannot write profile {profile.ProfileId} of title {titleId}: {e.Message}");
            return Exit(ReturnCode.ERR_LOCAL_DATABASE_SCHEME_GAME_AVAILABLE_PROFILE);
         }
      }

      /// <summary>
      /// CannotConfirmWithoutDetection when the title has no detection row.
      /// </summary>
      public IntPtr GetAgsGameDetectionStatus(out AgsGameDetectionStatus status, int titleId)
      {
         status = null;
         try
         {
            using (var cmd = db.Command("SELECT DetectionStatus, ActionID, ActionArguments, ExecutableLocation, StartupParameters " +
                                        $"FROM {GAME_DETECTION_TABLE_NAME} WHERE TitleID = @id", ("@id", titleId)))
            using (var reader = cmd.ExecuteReader())
            {
               // Get accepts this code and keeps the title with a null status.
               if (!reader.Read())
                  return Exit(ReturnCode.CannotConfirmWithoutDetection);

               // ExecutableLocation and StartupParameters may be NULL; a NULL StartupParameters
               // becomes an empty list.
               status = new AgsGameDetectionStatus
               {
                  State = reader.GetInt32(0),
                  DetectedByAction = new AgsGameDetection { ActionId = reader.GetInt32(1), Arguments = reader.GetString(2) },
                  ExecutableLocation = reader.IsDBNull(3) ? null : reader.GetString(3),
                  StartupArguments = StartupArguments(reader.IsDBNull(4) ? null : reader.GetString(4))
               };
               return IntPtr.Zero;
            }
         }
         catch (Exception e)
         {
            Logger.Error($"Cannot read detection of title {titleId}: {e.Message}");
            return Exit(ReturnCode.ERR_LOCAL_DATABASE_SCHEME_AGS_GAME_DETECTION);
         }
      }

      /// <summary>
      /// Startup arguments are kept as a JSON list of AgsGameStartupArgument.
      /// </summary>
      private static List<AgsGameStartupArgument> StartupArguments(string json)
      {
         // Null, empty or blank text gives a new empty list; other text must be a JSON array of
         // startup arguments or Deserialize throws, which the callers' catch blocks turn into
         // error codes.
         return string.IsNullOrWhiteSpace(json)
            ? new List<AgsGameStartupArgument>()
            : Json.Deserialize<List<AgsGameStartupArgument>>(json);
      }
   }
}
