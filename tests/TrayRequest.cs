using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXROREL.CommonLibrary.Model.Bridge;
using MIVOVEX.ML.BackgroundSysTray;
using MIVOVEX.ML.BackgroundSysTray.RequestHandlers;
using MIVOVEX.ML.BackgroundSysTray.Simulation;
using MIVOVEX.ML.BackgroundSysTray.SystemInformationHandler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.Foundation.Collections;
using Windows.Storage;
using Xunit;

// The tray's stand-ins (simulated machine, registry, local folder) are process-wide: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class TrayRequest
    {
        /// <summary>Sends one bridge request the way the UI app does: "request_payload" as a JSON string.</summary>
        public static Task<object> Send(BridgeCommand command, object payload = null)
        {
            var message = new ValueSet { { "request", command.ToString() } };
            if (payload != null)
                message.Add("request_payload", payload as string ?? JsonConvert.SerializeObject(payload));
            return new RequestHandler().GetResponse(command, message);
        }

        /// <summary>The simulated machine's file beside the tray.</summary>
        public static readonly string MachineJson = Path.Combine(Path.GetDirectoryName(typeof(SimulatedMachine).Assembly.Location), "stubs", "Native", "machine.json");

        /// <summary>Puts the simulated machine back as machine.json describes it (tests share it) and has the tray read it.</summary>
        public static void ResetMachine()
        {
            SimulatedMachine.Load(MachineJson);
            Send(BridgeCommand.Display_Info).Wait();
        }

        /// <summary>
        /// Loads machine.json with its adapter of the Tiger Lake LP family instead; ResetMachine puts it back. The tray
        /// classifies the generation once per process, as a real machine's does not change, so it is classified on
        /// machine.json first: a test that runs before the tray's own start would otherwise leave Gen12 for the rest.
        /// </summary>
        public static void LoadTigerLakeMachine()
        {
            PlatformCapability.GetCoreFamily();
            string tigerLake = Path.Combine(Path.GetTempPath(), "machine-tgl.json");
            File.WriteAllText(tigerLake, File.ReadAllText(MachineJson).Replace("IGFX_JASPERLAKE", "IGFX_TIGERLAKE_LP"));
            SimulatedMachine.Load(tigerLake);
        }

        /// <summary>Writes an executable shell script that records its arguments in started.txt beside it.</summary>
        public static string Script(string path)
        {
            File.WriteAllText(path, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/started.txt\"\n");
            Process.Start("chmod", $"+x \"{path}\"").WaitForExit();
            return path;
        }
    }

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

        public void Dispose()
        {
            listener.Stop();
            Drop();
        }
    }

    /// <summary>The tray run by its own Main on a thread of the test process, connected to this UI app.</summary>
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
    }

    [CollectionDefinition("Tray")]
    public class TrayCollection : ICollectionFixture<TrayFixture> { }
}

