// Stand-in for the UWP UI app that drives the tray through the "SystemTraybackgroundmanager" app
// service. It listens on 127.0.0.1:IGCC_APPSERVICE_PORT (default 47320) for the tray's
// AppServiceConnection (stubs/Windows), a new connection replacing the old one. Each stdin line
// {"request":"<BridgeCommand>","request_payload":{...}} goes to the tray as a message (nested
// objects as JSON strings, as the UI app sends them) and its reply is printed; what the tray pushes
// (IGEData / IGENotification / IGEQuit) is printed and answered with an empty response. It writes
// LocalSettings "AppSuspendedKey" false at start, true on UI_SUSPENDED and at exit, false on
// UI_RESUMED. At the end of stdin it waits up to 30 s for outstanding replies, then ends.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.Storage;

namespace UIApp
{
    internal static class Program
    {
        private static readonly object sync = new object();
        private static StreamWriter tray;
        private static int lastId;
        private static volatile bool ending;
        private static readonly ConcurrentDictionary<long, Tuple<string, Stream>> pending = new ConcurrentDictionary<long, Tuple<string, Stream>>();

        private static int Main()
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("IGCC_APPSERVICE_PORT"), out port))
                port = 47320;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            ApplicationData.Current.LocalSettings.Values["AppSuspendedKey"] = false;
            Console.WriteLine($"listening on 127.0.0.1:{port}");
            new Thread(() => Accept(listener)) { IsBackground = true }.Start();

            string text;
            while ((text = Console.ReadLine()) != null)
            {
                if (text.Trim().Length == 0)
                    continue;
                JObject request;
                try
                {
                    request = JObject.Parse(text);
                }
                catch (JsonException e)
                {
                    Console.WriteLine($"not JSON: {e.Message}");
                    continue;
                }
                var name = (string)request["request"];
                if (name == "UI_SUSPENDED" || name == "UI_RESUMED")
                    ApplicationData.Current.LocalSettings.Values["AppSuspendedKey"] = name == "UI_SUSPENDED";
                lock (sync)
                {
                    while (tray == null)
                        Monitor.Wait(sync);
                    var id = ++lastId;
                    pending[id] = Tuple.Create(name, tray.BaseStream);
                    Send(new JObject { ["id"] = id, ["message"] = request });   // nested values reach the tray as JSON strings
                }
            }
            for (int i = 0; i < 300 && !pending.IsEmpty; i++)
                Thread.Sleep(100);
            ending = true;
            ApplicationData.Current.LocalSettings.Values["AppSuspendedKey"] = true;
            return pending.IsEmpty ? 0 : 1;
        }

        private static void Accept(TcpListener listener)
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                var stream = client.GetStream();
                lock (sync)
                {
                    tray?.BaseStream.Dispose();
                    tray = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                    Monitor.PulseAll(sync);
                }
                Console.WriteLine($"tray connected from {client.Client.RemoteEndPoint}");
                new Thread(() => Read(client, stream)) { IsBackground = true }.Start();
            }
        }

        private static void Read(TcpClient client, Stream stream)
        {
            var reader = new StreamReader(stream, new UTF8Encoding(false));
            try
            {
                string text;
                while ((text = reader.ReadLine()) != null)
                {
                    var line = JObject.Load(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None });
                    var id = (long)line["id"];
                    if (line["message"] is JObject push)
                    {
                        Console.WriteLine($"push: {push.ToString(Formatting.None)}");
                        lock (sync)
                            Send(new JObject { ["id"] = id, ["status"] = "Success", ["response"] = new JObject() });
                    }
                    else
                    {
                        pending.TryRemove(id, out var request);
                        Console.WriteLine($"reply #{id} {request?.Item1} {line["status"]}: {line["response"]?.ToString(Formatting.None) ?? "(no response)"}");
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is JsonException)
            {
                if (ending)
                    return;
                Console.WriteLine($"connection error: {e.Message}");
            }
            lock (sync)
            {
                if (tray != null && tray.BaseStream == stream)
                    tray = null;
            }
            foreach (var request in pending)
                if (request.Value.Item2 == stream && pending.TryRemove(request.Key, out _))
                    Console.WriteLine($"no reply #{request.Key} {request.Value.Item1}");
            client.Close();
            Console.WriteLine("tray connection closed");
        }

        private static void Send(JObject line)
        {
            try
            {
                tray?.WriteLine(line.ToString(Formatting.None));
            }
            catch (IOException e)
            {
                Console.WriteLine($"send failed: {e.Message}");
            }
        }
    }
}
