/*
 * Lets only one copy of the tray process run per user name by holding a named mutex and, in the
 * first copy, listening on a named pipe. Initialize claims the mutex. The first copy starts an
 * asynchronous pipe server, while a later copy connects to that pipe, writes a short message and
 * gets false back. Each accepted connection raises SecondInstanceConnected. The server stream is
 * then disposed and rebuilt, so listening re-arms until disposal. Under Mono, where the mutex is
 * always new, a short pipe probe decides which copy came first.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using IXROREL.CommonLibrary.Logging;
using Windows.ApplicationModel;

namespace MIVOVEX.ML.BackgroundSysTray
{
    using System;
    using System.IO;
    using System.IO.Pipes;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;

    internal class SingleInstanceApp : IDisposable
    {
        private readonly string _mutexName;
        private readonly string _pipeName;
        private Mutex _mutexApplication;
        private bool _firstApplicationInstance;
        private bool _isDisposed;
        private NamedPipeServerStream _namedPipeServerStream;
        /// <summary>
        /// Serializes raising SecondInstanceConnected from pipe callbacks, which run on thread-pool
        /// threads.
        /// </summary>
        private readonly object _namedPiperServerThreadLock = new object();
        // Mono has no pipe security and shares no named mutex between processes.
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        public SingleInstanceApp()
        {
            const string iGCCFamilyName = "INTELGRAPHICSEXPERIENCE";

            var packageFamilyName = Package.Current.Id.FamilyName;

            LoggingServices.Instance.WriteLine<SingleInstanceApp>(
                        $"SingleInstanceApp: FamilyName: {packageFamilyName}",
                        LogLevel.Debug);

            // The comparison is case-insensitive because the family name is upper-cased first. A
            // matching package uses the plain names, and any other package uses the alternate
            // names. Both names end in the user name, so each user gets a separate instance.
            if (packageFamilyName.ToUpperInvariant().Contains(iGCCFamilyName))
            {
                _mutexName = $"Global\\IGESystrayExtensionMutex_{Environment.UserName}";
                _pipeName = $"IGESystrayPipe_{Environment.UserName}";
            }
            else
            {
                _mutexName = $"Global\\IGESystrayExtensionMutexBeta_{Environment.UserName}";
                _pipeName = $"IGESystrayPipeBeta_{Environment.UserName}";
            }

            LoggingServices.Instance.WriteLine<SingleInstanceApp>(
                        $"Mutex Name: {_mutexName}",
                        LogLevel.Error);
            LoggingServices.Instance.WriteLine<SingleInstanceApp>(
                        $"Pipe Name: {_pipeName}",
                        LogLevel.Error);
        }

        ~SingleInstanceApp()
        {
            Dispose(false);
        }

        public event EventHandler SecondInstanceConnected;

        /// <summary>
        /// Returns true when this process became the first instance and is now listening. It
        /// returns false after signalling the running copy.
        /// </summary>
        public bool Initialize()
        {
            if (IsApplicationFirstInstance())
            {
                NamedPipeServerCreateServer();
                return true;
            }

            // Under Mono the probe's connection was already the ping.
            if (!IsMono)
                NamedPipeClientSendOptions("reconnectAppService");
            return false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // The finalizer path only sets the flag, since the managed stream and mutex may
            // already be finalized.
            if (disposing)
            {
                _namedPipeServerStream?.Dispose();
                _mutexApplication?.Dispose();
            }

            _isDisposed = true;
        }

        private bool IsApplicationFirstInstance()
        {
            var securityIdentifier = new SecurityIdentifier(WellKnownSidType.InteractiveSid, null);
            var mutexSecurity = new MutexSecurity();
            var mutexAccessRule = new MutexAccessRule(securityIdentifier, MutexRights.FullControl, AccessControlType.Allow);
            mutexSecurity.AddAccessRule(mutexAccessRule);

            // The `??` reuses an existing mutex on repeated calls. Otherwise initiallyOwned is
            // true, and createdNew reports whether this process made it. The Global prefix makes
            // the name visible across sessions, and the rule lets any interactive user open it.
            _mutexApplication = _mutexApplication ?? new Mutex(true, _mutexName, out _firstApplicationInstance, mutexSecurity);
            // Under Mono the mutex is always new, so a pipe server that answers marks a running
            // first copy.
            if (_firstApplicationInstance && IsMono)
            {
                using (var probe = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out))
                {
                    // A successful connect within 300 ms means a server is already listening, so
                    // this copy is not first. A timeout or other failure is swallowed and leaves
                    // it first.
                    try { probe.Connect(300); _firstApplicationInstance = false; } catch (Exception) { }
                }
            }

            return _firstApplicationInstance;
        }

        // ReSharper disable once InconsistentNaming
        private void NamedPipeClientSendOptions(string namedPipePayload)
        {
            NamedPipeClientStream namedPipeClientStream = null;
            try
            {
                namedPipeClientStream = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out);
                // If no server answers within 3500 ms this throws. The exception is only logged,
                // so Initialize still returns false.
                namedPipeClientStream.Connect(3500);
                using (var writer = new StreamWriter(namedPipeClientStream))
                {
                    writer.Write(namedPipePayload);
                    writer.Flush();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SingleInstanceApp>(
                            "NamedPipeClientSendOptions: Exception: " + ex.Message + ex.InnerException,
                            LogLevel.Exception);
            }
            finally
            {
                namedPipeClientStream?.Dispose();
            }
        }

        // ReSharper disable once InconsistentNaming
        private void NamedPipeServerConnectionCallback(IAsyncResult iAsyncResult)
        {
            try
            {
                // The payload is never read here: the connection itself is the signal.
                _namedPipeServerStream.EndWaitForConnection(iAsyncResult);
                lock (_namedPiperServerThreadLock)
                {
                    SecondInstanceConnected?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (ObjectDisposedException)
            {
                // Reached when Dispose closed the stream while it was waiting. Returning here
                // skips re-creating the server and ends the listen loop.
                return;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SingleInstanceApp>(
                            "NamedPipeServerConnectionCallback: Exception: " + e.Message + e.InnerException,
                            LogLevel.Exception);
            }
            finally
            {
                _namedPipeServerStream?.Dispose();
            }
            // A fresh server is needed because the pipe allows one instance and the old stream was
            // just disposed.
            NamedPipeServerCreateServer();
        }

        private void NamedPipeServerCreateServer()
        {
            var securityPipe = new PipeSecurity();
            var securityIdentifier = new SecurityIdentifier(WellKnownSidType.InteractiveSid, null);
            var pipeAccessRule = new PipeAccessRule(securityIdentifier, PipeAccessRights.ReadWrite, AccessControlType.Allow);
            securityPipe.AddAccessRule(pipeAccessRule);

            // On Windows the current identity's owner also gets full control, beside read/write
            // for interactive users.
            var user = IsMono ? null : WindowsIdentity.GetCurrent().Owner;
            if (!(user is null))
            {
                pipeAccessRule = new PipeAccessRule(user, PipeAccessRights.FullControl, AccessControlType.Allow);
                securityPipe.AddAccessRule(pipeAccessRule);
            }

            // The pipe is inbound only, allows a single server instance and uses default buffer
            // sizes. Security is dropped under Mono.
            _namedPipeServerStream = new NamedPipeServerStream(_pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0, IsMono ? null : securityPipe);
            _namedPipeServerStream.BeginWaitForConnection(NamedPipeServerConnectionCallback, _namedPipeServerStream);
        }
    }
}
