// Stand-in for Windows.ApplicationModel.AppService (the app service channel between the UWP app and
// the tray). It carries ValueSets as JSON lines over loopback TCP: OpenAsync connects to 127.0.0.1 on
// the port IGCC_APPSERVICE_PORT (default 47320), where the UI-app stand-in (stubs/UIApp) listens.
// A line is {"id":N,"message":{...}} or {"id":N,"response":{...},"status":"Success"|"Failure"}.
// Values keep their JSON types; nested objects and arrays arrive as JSON strings.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Windows.ApplicationModel.AppService
{
    /// <summary>
    /// Only Success and AppUnavailable exist in this stub. The Windows enum has more members, such
    /// as AppNotInstalled and AppServiceUnavailable, and so do the two enums below.
    /// </summary>
    public enum AppServiceConnectionStatus { Success = 0, AppUnavailable = 2 }

    public enum AppServiceResponseStatus { Success = 0, Failure = 1 }

    public enum AppServiceClosedStatus { Completed = 0, Unknown = 3 }

    public sealed class AppServiceConnection : IDisposable
    {
        private TcpClient client;
        private StreamWriter writer;
        private int lastId;
        private volatile bool disposed;
        private readonly ConcurrentDictionary<long, TaskCompletionSource<AppServiceResponse>> pending = new ConcurrentDictionary<long, TaskCompletionSource<AppServiceResponse>>();

        public string PackageFamilyName { get; set; }

        public string AppServiceName { get; set; }

        public event TypedEventHandler<AppServiceConnection, AppServiceRequestReceivedEventArgs> RequestReceived;

        public event TypedEventHandler<AppServiceConnection, AppServiceClosedEventArgs> ServiceClosed;

        /// <summary>Connects to the UI app; AppUnavailable when nothing listens on the port.</summary>
        public IAsyncOperation<AppServiceConnectionStatus> OpenAsync()
        {
            return new AsyncOperation<AppServiceConnectionStatus>(Open());
        }

        /// <summary>
        /// PackageFamilyName and AppServiceName are never read. Windows uses them to find the app
        /// service, while this stub always connects to a loopback port.
        /// </summary>
        private async Task<AppServiceConnectionStatus> Open()
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("IGCC_APPSERVICE_PORT"), out port))
                port = 47320;
            var tcp = new TcpClient();
            try
            {
                await tcp.ConnectAsync("127.0.0.1", port).ConfigureAwait(false);
            }
            catch (SocketException)
            {
                tcp.Close();
                return AppServiceConnectionStatus.AppUnavailable;
            }
            var stream = tcp.GetStream();
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
            client = tcp;
            new Thread(() => Read(new StreamReader(stream, new UTF8Encoding(false)))) { IsBackground = true, Name = "AppServiceConnection" }.Start();
            return AppServiceConnectionStatus.Success;
        }

        /// <summary>Sends a message; the task ends with the peer's response, at once when not open, or when the connection closes.</summary>
        public IAsyncOperation<AppServiceResponse> SendMessageAsync(ValueSet message)
        {
            var id = Interlocked.Increment(ref lastId);
            var reply = new TaskCompletionSource<AppServiceResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending[id] = reply;
            if (!Write(new JObject { ["id"] = id, ["message"] = ToJson(message) }) && pending.TryRemove(id, out reply))
                reply.TrySetResult(new AppServiceResponse());
            return new AsyncOperation<AppServiceResponse>(reply.Task);
        }

        internal bool Write(JObject line)
        {
            var w = writer;
            if (w == null || disposed)
                return false;
            try
            {
                lock (w)
                    w.WriteLine(line.ToString(Formatting.None));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Read(StreamReader reader)
        {
            var status = AppServiceClosedStatus.Completed;
            try
            {
                string text;
                while ((text = reader.ReadLine()) != null)
                {
                    var line = JObject.Load(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None });
                    var id = (long)line["id"];
                    if (line["message"] is JObject message)
                    {
                        var args = new AppServiceRequestReceivedEventArgs(new AppServiceRequest(this, id, FromJson(message)));
                        Task.Run(() => RequestReceived?.Invoke(this, args));
                    }
                    else if (pending.TryRemove(id, out var reply))
                    {
                        // The peer's reply is dropped here. This stub's AppServiceResponse has no
                        // Message or Status, unlike the Windows class, which carries both the
                        // response ValueSet and its status.
                        reply.TrySetResult(new AppServiceResponse());
                    }
                }
            }
            catch (Exception)
            {
                status = AppServiceClosedStatus.Unknown;
            }
            Close();
            if (!disposed)
                ServiceClosed?.Invoke(this, new AppServiceClosedEventArgs(status));
        }

        private void Close()
        {
            writer = null;
            client?.Close();
            foreach (var id in pending.Keys)
                if (pending.TryRemove(id, out var reply))
                    reply.TrySetResult(new AppServiceResponse());
        }

        public void Dispose()
        {
            disposed = true;
            Close();
        }

        internal static JObject ToJson(ValueSet values)
        {
            var json = new JObject();
            foreach (var pair in values)
                json[pair.Key] = pair.Value == null ? JValue.CreateNull() : JToken.FromObject(pair.Value);
            return json;
        }

        private static ValueSet FromJson(JObject json)
        {
            var values = new ValueSet();
            foreach (var pair in json)
                values.Add(pair.Key, pair.Value is JValue value ? value.Value : pair.Value.ToString(Formatting.None));
            return values;
        }
    }

    public sealed class AppServiceRequestReceivedEventArgs
    {
        public AppServiceRequest Request { get; }

        internal AppServiceRequestReceivedEventArgs(AppServiceRequest request) { Request = request; }

        public AppServiceDeferral GetDeferral() => new AppServiceDeferral(Request);
    }

    /// <summary>Completing a deferral of a request that was never answered answers it with Failure.</summary>
    public sealed class AppServiceDeferral
    {
        private readonly AppServiceRequest request;

        internal AppServiceDeferral(AppServiceRequest request) { this.request = request; }

        public void Complete() => request.Answer(null, AppServiceResponseStatus.Failure);
    }

    public sealed class AppServiceRequest
    {
        private readonly AppServiceConnection connection;
        private readonly long id;
        private int answered;

        public ValueSet Message { get; }

        internal AppServiceRequest(AppServiceConnection connection, long id, ValueSet message)
        {
            this.connection = connection;
            this.id = id;
            Message = message;
        }

        /// <summary>Answers on the request's id; Failure when already answered or the connection is gone.</summary>
        public IAsyncOperation<AppServiceResponseStatus> SendResponseAsync(ValueSet message)
        {
            return new AsyncOperation<AppServiceResponseStatus>(Task.FromResult(Answer(message, AppServiceResponseStatus.Success)));
        }

        internal AppServiceResponseStatus Answer(ValueSet message, AppServiceResponseStatus status)
        {
            if (Interlocked.Exchange(ref answered, 1) != 0)
                return AppServiceResponseStatus.Failure;
            var line = new JObject { ["id"] = id, ["status"] = status.ToString() };
            if (message != null)
                line["response"] = AppServiceConnection.ToJson(message);
            return connection.Write(line) ? AppServiceResponseStatus.Success : AppServiceResponseStatus.Failure;
        }
    }

    /// <summary>The peer's response; the tray only waits for it.</summary>
    public sealed class AppServiceResponse
    {
    }

    public sealed class AppServiceClosedEventArgs
    {
        public AppServiceClosedStatus Status { get; }

        internal AppServiceClosedEventArgs(AppServiceClosedStatus status) { Status = status; }
    }
}
