using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MIVOVEX.ML.BackgroundSysTray;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.Storage;
using Xunit;
using static Tests.TrayFixture;

namespace Tests
{
    /// <summary>The UI app on the tray's app service port (JSON lines, as stubs/UIApp).</summary>
    public class UiPeer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly BlockingCollection<JObject> pushes = new BlockingCollection<JObject>(), replies = new BlockingCollection<JObject>();
        private TcpClient client;
        private StreamWriter writer;
        public int Connections;

        public UiPeer()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = listener.AcceptTcpClient();
                        var w = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                        lock (this) { client = c; writer = w; Connections++; Monitor.PulseAll(this); }
                        new Thread(() => Read(new StreamReader(c.GetStream()), w)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { } // stopped
            }) { IsBackground = true }.Start();
        }

        public string Port => ((IPEndPoint)listener.LocalEndpoint).Port.ToString();

        private void Read(StreamReader reader, StreamWriter w)
        {
            try
            {
                for (string text; (text = reader.ReadLine()) != null;)
                {
                    var line = JObject.Parse(text);
                    (line["message"] == null ? replies : pushes).Add((JObject)(line["message"] ?? line["response"]));
                    if (line["message"] != null)
                        Write(w, new JObject { ["id"] = line["id"], ["status"] = "Success" });
                }
            }
            catch (Exception) { } // closed
        }

        private static void Write(StreamWriter w, JObject line) { lock (w) w.WriteLine(line.ToString(Formatting.None)); }

        public JObject Send(string request, object payload = null, bool wait = true)
        {
            var message = new JObject { ["request"] = request };
            if (payload != null)
                message["request_payload"] = JsonConvert.SerializeObject(payload);
            lock (this)
                while (writer == null) Assert.True(Monitor.Wait(this, 90000), "tray not connected");
            Write(writer, new JObject { ["id"] = 1, ["message"] = message });
            Assert.True(!wait || replies.TryTake(out message, 30000), request + ": no reply");
            return message;
        }

        public JToken Response(string request, object payload = null)
        {
            var reply = Send(request, payload);
            Assert.Equal("OK", (string)reply["Status"]);
            return JToken.Parse((string)reply["response"]);
        }

        /// <summary>The next push with this key and value; null when none comes in time.</summary>
        public JObject Push(string key, string value, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (pushes.TryTake(out var push, (int)Math.Max(0, (end - DateTime.Now).TotalMilliseconds)))
                if ((string)push[key] == value)
                    return push;
            return null;
        }

        public void Clear() { while (pushes.TryTake(out _)) { } }

        public void Drop() { lock (this) { writer = null; client?.Close(); } }

        public virtual void Dispose()
        {
            listener.Stop();
            Drop();
        }
    }

    /// <summary>The tray run by its own Main on a thread of the test process.</summary>
    public sealed class TrayFixture : UiPeer
    {
        public readonly JObject StartPush;

        public TrayFixture()
        {
            Environment.SetEnvironmentVariable("IGCC_APPSERVICE_PORT", Port);
            ApplicationData.Current.LocalSettings.Values["AppSuspendedKey"] = false;
            new Thread(() => typeof(SystrayAppContext).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true }.Start();
            StartPush = Push("IGEData", "UpdateLocalization", 90);
        }

        public static T Field<T>(string name) => (T)typeof(SystrayAppContext).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SystrayAppContext.Instance);

        /// <summary>Leaves the tray running without a connection, for tests that play the UI app themselves.</summary>
        public override void Dispose()
        {
            base.Dispose();
            SpinWait.SpinUntil(() => Field<object>("_connection") == null, 10000);
        }
    }

    [CollectionDefinition("Tray")]
    public class TrayCollection : ICollectionFixture<TrayFixture> { }

    /// <summary>Jobs T1-T9: the tray's start and shell.</summary>
    [Collection("Tray")]
    public class TrayShellTests
    {
        private readonly TrayFixture tray;

        public TrayShellTests(TrayFixture tray) { this.tray = tray; }

        /// <summary>Starts the tray's exe as another program, with these variables added to the test's environment.</summary>
        private static Process StartTrayExe(params string[] env)
        {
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
            var connections = tray.Connections;
            tray.Drop();
            Thread.Sleep(1000);
            Assert.Equal(connections, tray.Connections); // nothing else reopens it
            using (var second = StartTrayExe())
                Assert.True(second.WaitForExit(60000));
            Assert.Equal(true, (bool)tray.Response("UI_RESUMED")["Success"]);
            Assert.Equal(connections + 1, tray.Connections);
        }

        [Fact]
        public void T3_OpenAppLaunchesTheUiApp()
        {
            var opened = Path.GetTempPath() + Guid.NewGuid();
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
            Assert.Equal(true, (bool)tray.Response(request)["Success"]);
        }

        [Fact]
        public void T6_SetLocalizationRenamesTheMenu()
        {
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
            var logs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Intel", "GCC");
            Assert.Contains(Directory.GetFiles(logs, "gcc_log_information_*.txt"), file =>
                new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)).ReadToEnd().Contains("IGCC Version: " + version));
        }

        [Fact]
        public void T8_TrayIconToggleHidesAndShows()
        {
            foreach (var show in new[] { true, false })
            {
                Assert.Equal(true, (bool)tray.Response("TRAY_ICON_TOGGLE", new { Value = show })["Success"]);
                Assert.Equal(show, Field<NotifyIcon>("_notifyIcon").Visible);
            }
        }

        [Fact]
        public void T9_UnknownRequestFails()
        {
            var reply = tray.Send("No_Such_Request");
            Assert.Equal("Failed", (string)reply["Status"]);
            Assert.Null(reply["response"]);
        }
    }
}
