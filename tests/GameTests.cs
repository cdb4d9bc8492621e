/*
 * Sends game-related bridge commands through TrayRequest.Send and checks their side effects on
 * disk, in the tray's SQLite database, in the registry and in started processes. Each test gets
 * its own temporary folder with a g1/bin subfolder, which Dispose deletes. The tray's local folder
 * and database are shared by all tests, and these tests use title ids in the 900s. The constructor
 * touches SystrayAppContext.Instance first so the database is open before any job or query runs.
 * Title and Ags build the payloads for AGS jobs, and several tests then wait with SpinWait for a
 * file left behind by a started script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using AGS.Core.AGS.Detection;
using Detection;
using IXROREL.CommonLibrary.Constants;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Bridge.Game;
using IXROREL.CommonLibrary.Model.Game;
using MIVOVEX.ML.BackgroundSysTray;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Game, capture, D3D profile and driver-update jobs of the tray (004), sent through RequestHandler.
    /// </summary>
    public class GameTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This folder is passed to the AGS jobs as DBPath, and the test reads MIVOVEXApp.db from
        /// it directly.
        /// </summary>
        private readonly string localFolder = Windows.Storage.ApplicationData.Current.LocalFolder.Path;

        public GameTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "g1", "bin"));
            // The discard assignment exists only to force the singleton to be created.
            _ = SystrayAppContext.Instance; // opens the tray's database
        }

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// This has the same title shape that DetectionTests writes into its database, but here the
        /// titles travel in the payload instead.
        /// </summary>
        private static DetectionGameItem Title(int id, string exe) => new DetectionGameItem
        {
            TitleId = id, Name = "Game " + id, AGSStatus = 1, StartupArguments = "[{\"StarterId\":1,\"Arguments\":\"-fast\"}]",
            GameDetectionActions = new List<GameDetectionActions> { new GameDetectionActions { ActionId = (int)ActionNames.TDefaultInstallPath, TitleId = id, Arguments = exe, Priority = 1 } }
        };

        /// <summary>
        /// DllPath points at the assembly that holds Detector, so AGS_Process loads that detector
        /// and calls MethodToCall with string arguments. The token is a fixed "t".
        /// </summary>
        private AGSBridgePayload Ags(string method, params string[] args) => new AGSBridgePayload
        {
            DllPath = typeof(Detector).Assembly.Location, DBPath = localFolder, MethodToCall = method, MethodStrArguments = new List<string>(args), Token = "t"
        };

        [Fact]
        public void DetectGameReturnsTheInstalledTitleAndStartGameRunsIt()
        {
            var exe = TrayRequest.Script(Path.Combine(dir, "g1", "game.sh"));
            var detect = Ags("DetectGame");
            detect.DetectionGameLists = new List<DetectionGameItem> { Title(901, exe), Title(902, Path.Combine(dir, "absent", "game.sh")) };

            // Title 901's script exists and title 902's folder does not, so only 901 should come
            // back.
            var found = (AGSBridgeReturnPayload)TrayRequest.Send(BridgeCommand.AGS_Process, detect).Result;

            Assert.Equal(new[] { 901 }, found.DetectedGameLists.ConvertAll(g => g.TitleId));
            using (var db = new SqliteConnection("Filename=" + Path.Combine(localFolder, "MIVOVEXApp.db")))
            using (var cmd = db.CreateCommand())
            {
                db.Open();
                // One query joins the count of stored titles and 901's executable location. "2,"
                // plus the path proves both titles were saved to AgsGameInfo even though only one
                // was detected.
                cmd.CommandText = "SELECT (SELECT COUNT(*) FROM AgsGameInfo WHERE TitleID IN (901, 902)) || ',' || (SELECT ExecutableLocation FROM AgsGameDetection WHERE TitleID = 901)";
                Assert.Equal("2," + exe, cmd.ExecuteScalar());
            }
            Assert.True(((AGSBridgeReturnPayload)TrayRequest.Send(BridgeCommand.AGS_Process, Ags("StartGame", "901")).Result).Success);
            // "x" is not a title id, so this start fails. The wait below therefore sees the file
            // left by the StartGame 901 call.
            Assert.False(((AGSBridgeReturnPayload)TrayRequest.Send(BridgeCommand.AGS_Process, Ags("StartGame", "x")).Result).Success);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(dir, "g1", "started.txt")), 5000));
        }

        [Fact]
        public void Ags20OptimizationReportsTheLoadersFailure()
        {
            var payload = Ags("ConfirmGameDetection", "903");
            // With AGS20Enabled set, the job goes through the optimisation loader, and title 903
            // was never stored.
            payload.AGS20Enabled = true;

            var result = (AGSBridgeReturnPayload)TrayRequest.Send(BridgeCommand.AGS_Process, payload).Result;

            Assert.False(result.Success);
            Assert.Equal(1, result.ErrorCode); // InvalidInput: no such title
        }

        [Fact]
        public void GetUrlDataFetchesTextFromLoopback()
        {
            var listener = new HttpListener();
            // This needs local port 47469 to be free; the URL below must use the same prefix.
            listener.Prefixes.Add("http://127.0.0.1:47469/");
            listener.Start();
            // BeginGetContext is registered once, so the listener answers exactly one request.
            listener.BeginGetContext(ar =>
            {
                var response = listener.EndGetContext(ar).Response;
                var body = System.Text.Encoding.UTF8.GetBytes("{\"assets\":1}");
                response.OutputStream.Write(body, 0, body.Length);
                // Closing the response sends the body and ends the request.
                response.Close();
            }, null);
            try
            {
                // With Type Text, the job hands the downloaded body back in Data, which is what
                // the assertion compares.
                var payload = new AGSBridgeURLPayload { ExecuteURL = true, URL = "http://127.0.0.1:47469/a.json", PathToStore = Path.Combine(dir, "a.json"), Type = AGSDownloadType.Text };
                Assert.Equal("{\"assets\":1}", ((AGSBridgeReturnPayload)TrayRequest.Send(BridgeCommand.AGS_GetURLData, payload).Result).Data);
            }
            finally
            {
                // Closing in finally releases the port even when the assertion fails.
                listener.Close();
            }
        }

        [Fact]
        public void IglooRunExecutableStartsIt()
        {
            // RunExecutable takes the path to start as the request's Data.
            var payload = new IGLOORequestPayload { BridgeType = AGS_IGLOO_BridgeType.RunExecutable, Data = TrayRequest.Script(Path.Combine(dir, "g1", "run.sh")) };
            Assert.True(((IGLOOBridgeReturnPayload)TrayRequest.Send(BridgeCommand.AGS_IGLOO, payload).Result).Success);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(dir, "g1", "started.txt")), 5000));
        }

        [Fact]
        public void GameInfoFindsTheExeInASubfolder()
        {
            File.WriteAllText(Path.Combine(dir, "g1", "bin", "game.exe"), "");
            // The payload is a folder plus a comma-separated list of file names. Only game.exe
            // exists, one level down in bin, and the job returns its full path. An empty file is
            // enough.
            Assert.Equal(Path.Combine(dir, "g1", "bin", "game.exe"), TrayRequest.Send(BridgeCommand.Game_Info, new[] { dir, "other.exe, game.exe" }).Result);
        }

        [Fact]
        public void SaveCustomArtCopiesTheImageIntoTheLocalFolder()
        {
            // The source holds 4 bytes, so a copied file of length 4 shows all of it arrived.
            File.WriteAllBytes(Path.Combine(dir, "art-test.png"), new byte[] { 137, 80, 78, 71 });
            // The copy goes into the shared local folder, outside dir, so Dispose doesn't remove
            // it.
            var result = (ChangeGameArtResult)TrayRequest.Send(BridgeCommand.Game_SaveCustomArt, new ChangeGameArtPayload { SourcePath = Path.Combine(dir, "art-test.png"), Directory = localFolder }).Result;
            Assert.True(result.IsSuccess);
            Assert.Equal(4, new FileInfo(Path.Combine(localFolder, "art-test.png")).Length);
        }

        [Fact]
        public void LaunchProcessStartsAScriptAndFailsForAMissingFile()
        {
            // Launch_Process takes the path itself as its payload, and Status reports whether the
            // start worked.
            Assert.True(((LaunchPayload)TrayRequest.Send(BridgeCommand.Launch_Process, TrayRequest.Script(Path.Combine(dir, "launch.sh"))).Result).Status);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(dir, "started.txt")), 5000));
            // missing.sh is never created, so Status must be false.
            Assert.False(((LaunchPayload)TrayRequest.Send(BridgeCommand.Launch_Process, Path.Combine(dir, "missing.sh")).Result).Status);
        }

        [Fact]
        public void CaptureSdkStartsAndStopsTheCaptureAndAnswersLoadFailureForTheAbsentDll()
        {
            var start = new TitanSDKRequestPayload { Command = CaptureSDKCommand.StartDVR, DllPath = Path.Combine(dir, "RTGrab.dll"), LocalFilePath = Path.Combine(dir, "capture.mp4"), OutWidth = 1920, OutHeight = 1080, FPS = 60 };
            // An empty file at DllPath is enough for this start to succeed, as the assertion below
            // expects.
            File.WriteAllText(start.DllPath, "");
            Assert.True(((TitanSDKPayload)TrayRequest.Send(BridgeCommand.CaptureSDK, start).Result).Status);
            Assert.True(((TitanSDKPayload)TrayRequest.Send(BridgeCommand.CaptureStatus).Result).Status);
            // Stopping answers with ErrorDescription "Success", and CaptureStatus then turns
            // false.
            Assert.Equal("Success", ((TitanSDKPayload)TrayRequest.Send(BridgeCommand.CaptureSDK, new TitanSDKRequestPayload { Command = CaptureSDKCommand.STOP_STREAMING }).Result).ErrorDescription);
            Assert.False(((TitanSDKPayload)TrayRequest.Send(BridgeCommand.CaptureStatus).Result).Status);

            // This folder is never created, so the library cannot be loaded.
            start.DllPath = Path.Combine(dir, "absent", "RTGrab.dll");
            Assert.Equal(1, ((TitanSDKPayload)TrayRequest.Send(BridgeCommand.CaptureSDK, start).Result).ErrorCode); // ErrorLoadLibrary
        }

        [Fact]
        public void Ags1ApplyAndRestoreCallTheTitlesSettingsModule()
        {
            // The settings module is found at AppFolder/Games/<GameID>/<GameID>.dll, and its state
            // file is written beside it.
            var title = Path.Combine(dir, "Games", "904");
            Directory.CreateDirectory(title);
            File.WriteAllText(Path.Combine(title, "904.dll"), "");
            // No MethodToCall is set. Optimize true applies the title's settings, and false
            // restores them.
            var payload = new AGSBridgePayload { AppFolder = dir, GameID = "904", GameEXEPath = Path.Combine(dir, "g1", "game.exe"), Optimize = true };

            Assert.True(((AGSBridgeReturnPayload)TrayRequest.Send(BridgeCommand.AGS_Process, payload).Result).Success);
            Assert.Contains("\"applied\"", File.ReadAllText(Path.Combine(title, "904.state.json")));
            payload.Optimize = false;
            Assert.True(((AGSBridgeReturnPayload)TrayRequest.Send(BridgeCommand.AGS_Process, payload).Result).Success);
            var state = JObject.Parse(File.ReadAllText(Path.Combine(title, "904.state.json")));
            Assert.Equal("restored", (string)state["settings"]);
            // For GameEXEPath dir/g1/game.exe, the arguments start
            // "exe_name=game.exe;exe_path=dir/g1;cache_path=dir/Games/904;", which shows the path
            // is split into a file name and its folder.
            Assert.StartsWith("exe_name=game.exe;exe_path=" + Path.Combine(dir, "g1") + ";cache_path=" + title + ";", (string)state["arguments"]);
        }

        [Fact]
        public void D3DProfileSetWritesItsRegistryValueAndRemoveDeletesIt()
        {
            // The registry value is named after the executable's file name only, which is also all
            // the remove command takes.
            var profile = "{\"AntiAliasing\":1,\"AntiAliasingType\":2,\"ExecutableLocation\":\"" + Path.Combine(dir, "g1", "d3dgame.exe") + "\"}";
            Assert.True(((D3DDriverPayload)TrayRequest.Send(BridgeCommand.D3D_SetGameProfile, profile).Result).Status);
            using (var key = Registry.LocalMachine.OpenSubKey(Constants.CUI_ROOT_REGKEY + Constants.REG_SUBKEY_D3D))
                Assert.IsType<byte[]>(key.GetValue("d3dgame.exe"));

            Assert.True(((D3DDeleteDriverPayload)TrayRequest.Send(BridgeCommand.D3D_RemoveGameProfile, "d3dgame.exe").Result).Status);
            using (var key = Registry.LocalMachine.OpenSubKey(Constants.CUI_ROOT_REGKEY + Constants.REG_SUBKEY_D3D))
                Assert.Null(key.GetValue("d3dgame.exe"));
        }

        [Theory]
        [InlineData(true, "31.0.101.4255")]
        [InlineData(false, "NoDSAInstalled")]
        public void DsaGetUpdatesStoresTheUpdateOrTheNoDsaRow(bool installed, string stored)
        {
            var state = Path.Combine(dir, "dsa.json");
            // The state has one device with one update to 31.0.101.4255; only the installed flag
            // differs between the two rows.
            File.WriteAllText(state, "{\"installed\":" + installed.ToString().ToLowerInvariant() + ",\"devices\":[{\"Id\":1,\"CurrentDriverVersion\":\"30.0.1.1\",\"updates\":[{\"Version\":\"31.0.101.4255\"}]}]}");
            // Environment variables are process-wide, so it is cleared in finally before other
            // tests run.
            Environment.SetEnvironmentVariable("SIM_DSA_JSON", state);
            try
            {
                var info = (DriverUpdateInfo)TrayRequest.Send(BridgeCommand.DSA_GetUpdates, new UpdateRequestPayload()).Result;
                // When DSA isn't installed, Devices may be null, and that is counted as zero.
                Assert.Equal(installed ? 1 : 0, info.Devices?.Count ?? 0);
                // The test treats -1 as "no row", so the update version or the NoDSAInstalled
                // marker must have been stored.
                Assert.NotEqual(-1, SystrayAppContext.Database.GetUpdateShowNotificationAsync(stored).Result);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SIM_DSA_JSON", null);
            }
        }
    }
}
