/*
 * Tests the tray as a whole: every test shares one TrayFixture through the "Tray" collection, that
 * is, the tray started by its Main on a thread of this process and connected to the fixture's
 * listener as the UI app. Tests send JSON-line requests through the fixture and check replies and
 * pushes, read private fields of SystrayAppContext.Instance through Field, or start a second tray
 * exe under mono. State carries over between tests: T2 drops and reopens the connection, and T8
 * leaves the icon hidden.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IXROREL.CommonLibrary.Constants;
using MIVOVEX.ML.BackgroundSysTray;
using Xunit;
using static Tests.TrayFixture;

namespace Tests
{
    /// <summary>Jobs T1-T9: the tray's start and shell.</summary>
    [Collection("Tray")]
    public class TrayShellTests
    {
        private readonly TrayFixture tray;

        /// <summary>
        /// xUnit passes in the one shared fixture.
        /// </summary>
        public TrayShellTests(TrayFixture tray) { this.tray = tray; }

        /// <summary>Starts the tray's exe as another program, with these variables added to the test's environment.</summary>
        private static Process StartTrayExe(params string[] env)
        {
            // Environment variables set on ProcessStartInfo only take effect with UseShellExecute
            // false; env holds name and value pairs in turn.
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MIVOVEX.ML.BackgroundSysTray.exe")) { UseShellExecute = false };
            for (int i = 0; i < env.Length; i += 2)
                start.EnvironmentVariables[env[i]] = env[i + 1];
            return Process.Start(start);
        }

        [Fact]
        public void T1_StartConnectsAndAsksForLocalization()
        {
            Assert.NotNull(tray.StartPush);
            Assert.NotNull(Field<NotifyIcon>("_notifyIcon").ContextMenu);
        }

        [Fact]
        public void T2_SecondStartPingsFirstWhichReconnects()
        {
            // The connection is dropped and the count checked after a second, so the later rise
            // can only come from the second start.
            var connections = tray.Connections;
            tray.Drop();
            Thread.Sleep(1000);
            Assert.Equal(connections, tray.Connections); // nothing else reopens it
            // The second exe inherits IGCC_APPSERVICE_PORT from this process and is expected to
            // exit within a minute, after which Response waits for the first tray to reconnect.
            using (var second = StartTrayExe())
                Assert.True(second.WaitForExit(60000));
            Assert.Equal(true, (bool)tray.Response("UI_RESUMED")["Success"]);
            Assert.Equal(connections + 1, tray.Connections);
        }

        [Fact]
        public void T3_OpenAppLaunchesTheUiApp()
        {
            var opened = Path.GetTempPath() + Guid.NewGuid();
            // The command creates a file with a unique name, so the file's existence shows that
            // this call ran the command.
            Environment.SetEnvironmentVariable("IGCC_UIAPP_COMMAND", "touch " + opened);
            SystrayAppContext.Instance.OpenApp(null, EventArgs.Empty); // the Open App menu item and double click
            Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), 10000));
        }

        [Fact]
        public void T4_TerminateAppPushesQuitAndEnds()
        {
            using (var ui = new UiPeer()) // a first start of its own: own port, folder and single-instance name
            using (var other = StartTrayExe("IGCC_APPSERVICE_PORT", ui.Port, "IGCC_LOCAL_FOLDER", Path.GetTempPath() + Guid.NewGuid(), "USER", "exit-test"))
            {
                // No reply is awaited; the IGEQuit push with an empty value and the exit of the
                // process are what the test checks.
                ui.Send("Terminate_App", wait: false);
                Assert.NotNull(ui.Push("IGEQuit", "", 90));
                Assert.True(other.WaitForExit(30000));
            }
        }

        [Theory]
        [InlineData("UI_SUSPENDED")]
        [InlineData("UI_RESUMED")]
        public void T5_SuspendedAndResumedAnswerSuccess(string request)
        {
            // Response also asserts Status "OK" and parses the response JSON.
            Assert.Equal(true, (bool)tray.Response(request)["Success"]);
        }

        [Fact]
        public void T6_SetLocalizationRenamesTheMenu()
        {
            // The anonymous object's property names become the JSON keys of the request payload.
            var names = new { LocalizedAppName = "Centre", MenuItemOpenApp = "Ouvrir", MenuItemExit = "Quitter", RightToLeft = false };
            Assert.Equal(true, (bool)tray.Response("Set_Localization", names)["Success"]);
            Assert.Equal("Ouvrir", Field<MenuItem>("_openMenuItem").Text);
            Assert.Equal("Quitter", Field<MenuItem>("_exitMenuItem").Text);
        }

        [Fact]
        public void T7_LogIgccVersionIsLogged()
        {
            var version = Guid.NewGuid().ToString();
            Assert.Equal("OK", (string)tray.Send("Log_IGCC_Version", new { Info = version })["Status"]);
            var logs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constants.IntelPath, Constants.GCCPath);
            // FileShare.ReadWrite lets the log be read while the tray still has it open for
            // writing; any matching log that holds the version passes.
            Assert.Contains(Directory.GetFiles(logs, "gcc_log_information_*.txt"), file =>
                new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)).ReadToEnd().Contains("IGCC Version: " + version));
        }

        [Fact]
        public void T8_TrayIconToggleHidesAndShows()
        {
            // The loop ends with false, so the icon stays hidden after this test.
            foreach (var show in new[] { true, false })
            {
                Assert.Equal(true, (bool)tray.Response("TRAY_ICON_TOGGLE", new { Value = show })["Success"]);
                Assert.Equal(show, Field<NotifyIcon>("_notifyIcon").Visible);
            }
        }

        [Fact]
        public void T9_UnknownRequestFails()
        {
            // An unknown request gets Status "Failed" and a reply with no response field.
            var reply = tray.Send("No_Such_Request");
            Assert.Equal("Failed", (string)reply["Status"]);
            Assert.Null(reply["response"]);
        }
    }
}
