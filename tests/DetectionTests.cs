/*
 * Tests the game detector two ways against a throwaway folder that holds its own SQLite database:
 * in process through Detector, and out of process by launching AGSRunner.exe under mono. Before
 * each test the constructor builds the folder, an executable script and two encrypted title rows,
 * and Dispose deletes the folder afterwards, so every test starts with the same two titles. Runner
 * points the child process at the folder through an environment variable, while Detector passes
 * the folder in its configuration. DetectionRow reads back what detection wrote for title 1.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using AGS.CommonLib;
using AGS.Core.AGS.Detection;
using AGS.Core.Common;
using AGS.Core.Protection;
using Detection;
using IXROREL.CommonLibrary.Constants;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Detection (002) and AGSRunner (003) on a database made here: title 1 is found by its
    /// DefaultInstallPath action (game.sh exists), title 2 is not.
    /// </summary>
    public class DetectionTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder and
        /// database and no files are shared between tests.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "det-" + Guid.NewGuid().ToString("N"));
        private string Exe => Path.Combine(dir, "game", "game.sh");

        public DetectionTests()
        {
            // This creates both dir and dir/game in one call, and it has to come first because the
            // script and the database file are written inside them.
            Directory.CreateDirectory(Path.GetDirectoryName(Exe));
            // This is the file that title 1's DefaultInstallPath action points at, and the
            // StartGame test expects running it to leave started.txt beside it holding its
            // arguments.
            TrayRequest.Script(Exe);
            // The native SQLite provider has to be initialised before the first SqliteConnection
            // is opened.
            SQLitePCL.Batteries_V2.Init();
            using (var db = new SqliteConnection("Filename=" + Path.Combine(dir, "MIVOVEXApp.db")))
            {
                db.Open();
                // Only AgsGameInfo is created here, so AgsGameDetection, which DetectionRow
                // queries, has to be created by the detection code being tested.
                Sql(db, "CREATE TABLE AgsGameInfo(TitleID INTEGER NOT NULL, AGSStatus INTEGER NOT NULL, Name TEXT NOT NULL, GameJSON TEXT NOT NULL)");
                AddTitle(db, 1, Exe);
                // The "absent" folder is never created, so title 2's DefaultInstallPath check
                // always fails.
                AddTitle(db, 2, Path.Combine(dir, "absent", "game.sh"));
            }
        }

        public void Dispose() => Directory.Delete(dir, true);

        private static void Sql(SqliteConnection db, string sql, params object[] values)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = sql;
                for (var i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// StartupArguments is itself a JSON string nested inside GameJSON, which is why its quotes
        /// are escaped twice. For id 1 the row gets Name "Game 1" and one action with Priority 1
        /// whose argument is exe.
        /// </summary>
        private static void AddTitle(SqliteConnection db, int id, string exe)
        {
            var json = "{\"TitleId\":" + id + ",\"Name\":\"Game " + id + "\",\"AGSStatus\":1," +
                       "\"StartupArguments\":\"[{\\\"StarterId\\\":1,\\\"Arguments\\\":\\\"-fast\\\"}]\"," +
                       "\"GameDetectionActions\":[{\"ActionId\":" + (int)ActionNames.TDefaultInstallPath +
                       ",\"Arguments\":\"" + exe + "\",\"Priority\":1}]}";
            // The Name and GameJSON columns are stored encrypted, and the AGSStatus column is
            // fixed at 1.
            Sql(db, "INSERT INTO AgsGameInfo VALUES (@p0, 1, @p1, @p2)", id, Encryption.Encrypt("Game " + id), Encryption.Encrypt(json));
        }

        /// <summary>
        /// The arguments are joined with single spaces and not quoted, so any argument containing
        /// spaces must arrive already quoted. The call blocks until the runner exits and returns
        /// its exit code.
        /// </summary>
        private int Runner(params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AGSRunner.exe") + "\" " + string.Join(" ", args))
            { UseShellExecute = false };
            // The child process finds this test's folder, and so its database, through
            // IGCC_LOCAL_FOLDER.
            psi.EnvironmentVariables["IGCC_LOCAL_FOLDER"] = dir;
            using (var p = Process.Start(psi))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// This uses the Test environment with the folder passed in directly, unlike the
        /// parameterless Detector in the handshake test.
        /// </summary>
        private Detector Detector() => new Detector(new AgsConfiguration(AGSEnvironment.Test, dir));

        /// <summary>
        /// The column name is interpolated straight into the SQL, so callers pass fixed names only.
        /// ExecuteScalar returns null when title 1 has no detection row.
        /// </summary>
        private object DetectionRow(string column)
        {
            using (var db = new SqliteConnection("Filename=" + Path.Combine(dir, "MIVOVEXApp.db")))
            using (var cmd = db.CreateCommand())
            {
                db.Open();
                cmd.CommandText = $"SELECT {column} FROM AgsGameDetection WHERE TitleID = 1";
                return cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void RunnerDetectGameExitsWithTheResultAndStoresTheDetection()
        {
            // The literal "" argument shows the runner passes over an empty argument and still
            // reads the ones after it.
            Assert.Equal(0, Runner("m:DetectGame", "\"\"", "a:1", "e:test"));   // an empty argument is skipped
            Assert.Equal(Exe, DetectionRow("ExecutableLocation"));
            // Title 2's missing executable makes the runner exit with the NotDetected code.
            Assert.Equal((int)ReturnCode.NotDetected, Runner("m:DetectGame", "a:2"));
        }

        [Fact]
        public void RunnerGivesMinusOneForAnUnknownOrMissingMethod()
        {
            // The runner's -1 shows up as 255 because a process exit status keeps only its low
            // eight bits.
            Assert.Equal(255, Runner("m:NoSuchMethod", "a:1"));
            Assert.Equal(255, Runner("a:1"));
        }

        [Fact]
        public void ConfirmGameDetectionFollowsTheExecutable()
        {
            var detector = Detector();
            // An IntPtr of zero means success. Confirmation then re-checks the stored executable,
            // so after the file is deleted both confirming and detecting again report NotDetected.
            Assert.Equal(IntPtr.Zero, detector.DetectGame(1));
            Assert.Equal(IntPtr.Zero, detector.ConfirmGameDetection(1));
            File.Delete(Exe);
            Assert.Equal((IntPtr)(int)ReturnCode.NotDetected, detector.ConfirmGameDetection(1));
            Assert.Equal((IntPtr)(int)ReturnCode.NotDetected, detector.DetectGame(1));
        }

        [Fact]
        public void StartGameRunsTheDetectedExecutableWithItsArguments()
        {
            var detector = Detector();
            detector.DetectGame(1);
            Assert.Equal(IntPtr.Zero, detector.StartGame(1));
            var started = Path.Combine(dir, "game", "started.txt");
            // The result of the wait isn't asserted; if the file never appears, ReadAllText throws
            // and the test fails there.
            System.Threading.SpinWait.SpinUntil(() => File.Exists(started), 5000);
            Assert.Equal("-fast", File.ReadAllText(started).Trim());
        }

        [Fact]
        public void CreateGameCacheLocationUnpacksProfilesAndSkipsFolderEntries()
        {
            var zipPath = Path.Combine(dir, "cache.zip");
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                // The bare "3/" entry is a folder entry with no data, and extraction has to skip
                // it rather than fail on it.
                zip.CreateEntry("3/");
                using (var w = new StreamWriter(zip.CreateEntry("3/a.cfg").Open()))
                    w.Write("cfg");
            }

            Assert.Equal(IntPtr.Zero, Detector().CreateGameCacheLocation(1, zipPath));
            // For title 1, the entry "3/a.cfg" lands at dir/1/Profile3/a.cfg, so each top-level
            // zip folder becomes a Profile folder under the title id.
            Assert.Equal("cfg", File.ReadAllText(Path.Combine(dir, "1", "Profile3", "a.cfg")));
        }

        [Fact]
        public void StaleHandshakeLeavesEveryCallRefused()
        {
            // With no configuration, this detector has to be handshaken first. The token is
            // "AGSVALUE_" plus a local timestamp 91 seconds old, encrypted.
            var detector = new Detector();
            var old = DateTime.Now.AddSeconds(-91).ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture);
            detector.Handshake(Encryption.Encrypt("AGSVALUE_" + old));
            detector.SetConfigurationParameters($"AGS_DB_Loc={dir}");
            // Even after the database location is set, the stale handshake leaves DetectGame
            // refusing with HandShakeNotConfirmed.
            Assert.Equal((IntPtr)(int)ReturnCode.HandShakeNotConfirmed, detector.DetectGame(1));
        }
    }
}
