/*
 * Runs the background tray side of a packaged app. A single lazily created application context
 * owns a notify icon with Open and Exit menu items, a configuration window, and an app service
 * connection to the UI app. Outgoing messages go through SendToUWP, which opens or reuses the
 * connection before sending a ValueSet. Incoming requests reach Connection_RequestReceived, which
 * parses the "request" string as a BridgeCommand, dispatches it and replies with a status plus a
 * JSON response. A static suspended flag, updated by incoming requests and by local settings,
 * decides whether some messages are sent at all.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Windows.ApplicationModel;
using Windows.ApplicationModel.AppService;
using Windows.ApplicationModel.Core;
using Newtonsoft.Json;
using MIVOVEX.ML.BackgroundSysTray.RequestHandlers;
using MIVOVEX.ML.BackgroundSysTray.Properties;
using IXROREL.CommonLibrary.Constants;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using MIVOVEX.DataAccessLibrary;
using MIVOVEX.DataAccessLibrary.Interface;
using MIVOVEX.DataAccessLibrary.Model;
using System.Runtime.InteropServices.WindowsRuntime;
using MIVOVEX.ML.BackgroundSysTray.HotKey;

namespace MIVOVEX.ML.BackgroundSysTray
{
    public partial class SystrayAppContext : System.Windows.Forms.ApplicationContext
    {
        private SystrayAppContext()
        {
            // The static database handle is assigned only here, so Database stays null until
            // Instance has been read once.
            _db = new MIVOVEX.DataAccessLibrary.DataAccess(true);
        }

        private static SystrayAppContext _instance;
        private static object _sync = new object();
        /// <summary>
        /// Shared suspended flag. Every incoming request clears it and UI_SUSPENDED sets it.
        /// SendDataToMIVOVEXApp also overwrites it through bool.TryParse, which writes false when
        /// parsing fails. TerminateApp and PopupMIVOVEXNotification read it to skip or trim their
        /// messages.
        /// </summary>
        private static bool bUISuspended = false;
        private static IDataAccess _db;

        /// <summary>
        /// Null means no usable connection. Failed opens, ServiceClosed, TerminateApp and Dispose
        /// all reset it, so the next SendToUWP opens a new one.
        /// </summary>
        private AppServiceConnection _connection;
        private NotifyIcon _notifyIcon;
        /// <summary>
        /// Besides its own work, this window is the target for Invoke calls that move tray icon
        /// changes onto its thread. It also handles the hotkey commands.
        /// </summary>
        SystemTrayForm _configWindow;
        private string _appDataPath;

        private MenuItem _openMenuItem;
        private MenuItem _exitMenuItem;


        /// <summary>
        /// Stays null until Instance has run the private constructor.
        /// </summary>
        public static IDataAccess Database => _db;


        public static SystrayAppContext Instance
        {
            get
            {
                // The outer check avoids taking the lock on every read. The second check inside
                // the lock stops two threads that both saw null from each constructing an
                // instance.
                if (_instance == null)
                {
                    lock (_sync)
                    {
                        if (_instance == null)
                        {
                            _instance = new SystrayAppContext();
                        }                        
                    }
                }
                return _instance;
            }
        }

        internal SystemTrayForm ConfigWindow
        {
            get { return _configWindow; }
        }

        public async Task UpdateLocalization()
        {
            LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(SystrayAppContext)}: intializing localization.", LogLevel.Verbose);
            // Goes through the same suspension check as any other data send, so nothing is
            // requested when local settings mark the UI as suspended or hold no such key.
            await SendDataToMIVOVEXApp("UpdateLocalization", null).ConfigureAwait(false); // request localization payload
        }

        public void CreateTrayIcon()
        {
            try
            {
                // Reading ApplicationData.Current needs package identity. If it throws, the catch
                // below logs the error and the window and icon stay null.
                _appDataPath = ApplicationData.Current.LocalFolder.Path;
                _configWindow = new SystemTrayForm(_appDataPath);

                // Runs without being awaited. SetupTrayIcon returns at its database read, so the
                // icon's visibility is set later, and its errors are logged inside it.
                _ = SetupTrayIcon();
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(CreateTrayIcon)}: {e.Message}" + $"{e.InnerException}", LogLevel.Critical);
            }
        }

        public async Task OpenMIVOVEXApp()
        {
            Exception nestedException = null;

            try
            {
                var appList = await Package.Current.GetAppListEntriesAsync();
                // Launches the first entry of the package's app list. First() throws when the list
                // is empty, and that exception is logged below like any launch failure.
                await appList.First().LaunchAsync();
            }
            catch (Exception e)
            { nestedException = e; }

            if (nestedException != null)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(OpenMIVOVEXApp)}: {nestedException.Message}" + $"{nestedException.InnerException}", LogLevel.Critical);
            }
        }

        /// <summary>
        /// async void because it is a WinForms event handler. OpenMIVOVEXApp catches its own errors, so
        /// nothing escapes here.
        /// </summary>
        public async void OpenApp(object sender, EventArgs e)
        {
            await OpenMIVOVEXApp();
            
        }

        public async Task SendDataToMIVOVEXApp(string action, object data, string result = "")
        {
            try
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(SendDataToMIVOVEXApp)}: Hotplug Action:" + action + ". Data: " + data?.ToString());
                ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
                // The message is sent only when the key exists, is non-null and parses as false.
                // Example: "False" parses to false and sends. "True" sets the flag and skips the
                // send. "abc" fails to parse, which writes false but still skips the send and the
                // log below. A missing key leaves the flag as it was.
                if (localSettings.Values.TryGetValue("AppSuspendedKey", out object bAppSuspended) && (bAppSuspended != null))
                {
                    bAppSuspended = bAppSuspended.ToString();
                    // asssumption: app is always in focus first.
                    // check  if UI app is suspended, don't waste time sending. 
                    if (bool.TryParse(bAppSuspended.ToString(), out bUISuspended) && (!bUISuspended))
                    {                        

                        ValueSet sendDataMessage = new ValueSet()
                        {
                            { "IGEData", action },
                            { "Result", data }
                        };
                                                               
                        await SendToUWP(sendDataMessage);
                    }
                }
                // This reads the static flag, which may come from the parse above or, when the key
                // is missing, from an earlier request.
                if (bUISuspended)
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(SendDataToMIVOVEXApp)}: UI App is suspended. Hotplug Action:" + action + " not required.");
                }                
            }
            catch (Exception e)
            { LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(SendDataToMIVOVEXApp)}: {e.Message}" + $"{e.InnerException}", LogLevel.Critical); }
        }

        public async Task PopupMIVOVEXNotification(string message, bool bOverride = false, bool hotkeyFailed = false)
        {
            try
            {                
                ValueSet sendMessage = new ValueSet();
                // Unlike SendDataToMIVOVEXApp, this does not consult local settings, so the
                // notification is sent even while suspended. Only the "HotkeyFail" entry depends
                // on the flag.
                if(!bOverride)
                {
                    sendMessage.Add("IGENotification", "OK");
                }else
                {
                    sendMessage.Add("IGENotification", "Override");
                }   
                if (hotkeyFailed && (!bUISuspended))
                {
                    sendMessage.Add("HotkeyFail", "FAIL");
                }
                sendMessage.Add("Result", message);                
                await SendToUWP(sendMessage);
            }
            catch (Exception e)
            { LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(PopupMIVOVEXNotification)}: {e.Message}" + $"{e.InnerException}", LogLevel.Critical); }
        }

        /// <summary>
        /// Creates the connection lazily. An existing connection is reused; a failed OpenAsync or a
        /// closed connection drops it, so a later call opens a new one.
        /// </summary>
        public async Task<bool> InitializeAppServiceConnection()
        {
            try
            {               
                // An existing connection is reused without checking its state. Clearing a closed
                // one is left to Connection_ServiceClosed.
                if (_connection is null)
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(InitializeAppServiceConnection)}: ConnectionStatus - is null");
                    _connection = new AppServiceConnection();                    
                    _connection.PackageFamilyName = Windows.ApplicationModel.Package.Current.Id.FamilyName;                    
                    _connection.AppServiceName = "SystemTraybackgroundmanager";
                     // Both handlers are attached before OpenAsync, so they are in place as soon
                     // as the connection opens.
                     _connection.ServiceClosed += Connection_ServiceClosed;
                     _connection.RequestReceived += Connection_RequestReceived;
                    AppServiceConnectionStatus  status = await _connection.OpenAsync();
                    if (status != AppServiceConnectionStatus.Success)
                    {
                        LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(InitializeAppServiceConnection)}: ConnectionStatus {status.ToString()}", LogLevel.Critical);
                        _connection = null;
                        // A false result makes SendToUWP skip the send. Because the field was
                        // reset, the next call tries a fresh connection.
                        return await Task.FromResult(false);
                    }                    
                }
                else
                {
                    LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(InitializeAppServiceConnection)}: ConnectionStatus - not null");
                }

              
            }
            catch (Exception e)
            { LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(InitializeAppServiceConnection)}: {e.Message}" + $"{e.InnerException}", LogLevel.Critical); }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// The UI app closed the connection: drop it so that the next ping or send opens a new one.
        /// </summary>
        private void Connection_ServiceClosed(AppServiceConnection sender, AppServiceClosedEventArgs args)
        {
            LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(Connection_ServiceClosed)}: {args.Status}");
            // The sender is compared with the field so that a close event from an older connection
            // cannot clear a newer one. The sender is disposed in either case.
            if (_connection == sender)
            {
                _connection = null;
            }
            sender.Dispose();
        }

        /// <summary>
        /// Clean up managed objects.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // With disposing false, no managed objects are released.
            if (disposing)
            {  
                _exitMenuItem?.Dispose();
                _openMenuItem?.Dispose();

                if (_configWindow != null)
                {
                    _configWindow.Dispose();
                }

                if (_notifyIcon != null)
                {
                    _notifyIcon.Dispose();
                }

                if (_connection != null)
                {
                    _connection.Dispose();
                    // Resetting the field means any later SendToUWP opens a new connection rather
                    // than using the disposed one.
                    _connection = null;
                }
            }
        }

        private async Task SetupTrayIcon(bool bShowIcon = false)
        {
            Exception nestedException = null;

            try
            {
                // remove in case already places                
                ClearTrayMenuItems();
                // The menu items must exist before the context menu is built from them below.
                // Otherwise the menu would hold null entries.
                SetupTrayMenuItems();
                _notifyIcon = new NotifyIcon()
                {
                    BalloonTipText = "Intel® Graphics Command Center",
                    Text = "Intel® Graphics Command Center",
                };
                // Double-clicking the icon runs the same handler as the Open menu item.
                _notifyIcon.DoubleClick += OpenApp;
                _notifyIcon.Icon = Resources._64x64_systray;

                _notifyIcon.ContextMenu = new ContextMenu(new MenuItem[] { _openMenuItem, _exitMenuItem });

                // The icon already exists here but is not shown until the preference is read.
                // Example: a row with Id 3 and Value "True" shows it. Value "yes" fails to parse
                // and hides it. No row, or Id 0, hides it.
                PreferencesTable trayIcon = await Database.GetPreferencesSettingAsync("EnableTrayIcon");
                if ((trayIcon != null) && (trayIcon.Id > 0))
                {
                    // trayIcon.Value shows be true or false
                    if (!bool.TryParse(trayIcon.Value, out bShowIcon))
                    {
                        bShowIcon = false;
                    }
                }
                else
                {
                    bShowIcon = false;
                }

                _notifyIcon.Visible = bShowIcon;
                
            }
            catch (Exception e)
            { nestedException = e; }

            if (nestedException != null)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(SetupTrayIcon)}: {nestedException.Message}" + $"{nestedException.InnerException}", LogLevel.Critical);
            }
        }

        /// <summary>
        /// Disposes the previous icon and menu items and nulls the fields, so running setup again
        /// does not leave an old icon alongside the new one.
        /// </summary>
        private void ClearTrayMenuItems()
        {
            if(_notifyIcon != null)
            {
                _notifyIcon.Dispose();
            }
            
            if(_openMenuItem != null)
            {
                _openMenuItem.Dispose();
            }

            if (_exitMenuItem != null)
            {
                _exitMenuItem.Dispose();
            }
            _notifyIcon = null;
            _openMenuItem = null;
            _exitMenuItem = null;
        }

        private void SetupTrayMenuItems()
        {
            // These texts are the starting values. SetTrayIconLocalization later replaces them
            // with the texts the UI sends.
            _openMenuItem = new MenuItem("Open App", OpenApp);

            _exitMenuItem = new MenuItem("Exit", Exit);

            _openMenuItem.DefaultItem = true;
        }

        //
        // Toggle tray icon
        //
        private async Task<TrayIconReturnPayload> ToggleTrayIcon(bool bShowIcon = false)
        {
            // The payload reports success even when no icon exists yet and nothing changes. The
            // visibility change goes through the config window's Invoke, which throws if that
            // window has no handle. The caller's catch then marks the reply Failed.
            var returnPayload = new TrayIconReturnPayload(true);

            // toggle systray
            if (_notifyIcon != null)
            {
                // dont save to settings. Only UI has authority to toggle tray icon and control that
                _configWindow.Invoke(new Action(() => _notifyIcon.Visible = bShowIcon));
            }

            return await Task.FromResult(returnPayload);

        }

        private async void SendToUWP(object sender, EventArgs e)
        {
            await PopupMIVOVEXNotification("Message from Systray Extension");
        }

        private void OpenLegacy(object sender, EventArgs e)
        {
            _configWindow.Show();
        }
        
        /// <summary>
        /// Menu handler that runs TerminateApp, which logs its own exceptions.
        /// </summary>
        private async void Exit(object sender, EventArgs e)
        {
       
            await TerminateApp();
            await Task.CompletedTask;
        }

        private async Task TerminateApp()
        {
            try
            {
                // The quit message is only started, not awaited, and only while the UI is not
                // flagged as suspended. The connection field is then disposed and cleared right
                // away.
                if (!bUISuspended)
                {
                    ValueSet sendDataMessage = new ValueSet()
                    {
                        { "IGEQuit", string.Empty },
                    };
                    _ = SendToUWP(sendDataMessage);
                }

                _connection?.Dispose();
                _connection = null;

                // DoEvents handles pending window messages first. Application.Exit then closes the
                // forms and ends the message loop.
                System.Windows.Forms.Application.DoEvents();
                System.Windows.Forms.Application.Exit();

            }
            catch (Exception e) { LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(TerminateApp)}: {e.Message}" + $"{e.InnerException}", LogLevel.Critical); }

        }

        private async void Connection_RequestReceived(AppServiceConnection sender, AppServiceRequestReceivedEventArgs args)
        {
            // Any incoming request is taken to mean the UI is running, so the flag is cleared
            // before dispatch. UI_SUSPENDED sets it back within the same request.
            bUISuspended = false;

            // The deferral keeps the request open across the awaits below. It is completed in the
            // finally block, so this also happens on failure.
            var messageDeferral = args.GetDeferral();
            try
            {
                // Get the data that the sender attached to the message.
                string bridgeCommand = string.Empty;
                // Without a "request" entry, bridgeCommand is null, Enum.TryParse fails and the
                // reply carries only Status "Failed".
                args.Request.Message.TryGetValue("request", out object request);

                bridgeCommand = request as string;

                LoggingServices.Instance.WriteLine<SystrayAppContext>($"request Value: {bridgeCommand}");

                var command = default(BridgeCommand);
                object responseValue = null;

                var valueSet = new ValueSet();

                try
                {
                    // Enum.TryParse also accepts numeric strings such as "3", including values not
                    // defined in the enum. Those fall through to the default case.
                    if (Enum.TryParse(bridgeCommand, out command))
                    {
                        // "Status" is set to "OK" before the command runs; if the handler then
                        // throws, the catch replaces it with "Failed".
                        valueSet.Add("Status", "OK");                      

                        switch (command)
                        {
                            case BridgeCommand.UI_SUSPENDED:
                                bUISuspended = true;
                                responseValue = new AppStatus(true);
                                LoggingServices.Instance.WriteLine<SystrayAppContext>($"UI_SUSPENDED ", LogLevel.Debug);
                                break;

                            case BridgeCommand.UI_RESUMED:
                                bUISuspended = false;
                                responseValue = new AppStatus(true);
                                LoggingServices.Instance.WriteLine<SystrayAppContext>($"UI_RESUMED ", LogLevel.Debug);
                                break;

                            case BridgeCommand.LocalizationStrings:
                                // Invoke blocks this handler until SetTrayIconLocalization has run
                                // on the window's thread. It returns the LocalizationResult as the
                                // response and rethrows any exception from that delegate.
                                var payload = RequestHandler.GetRequestPayload<LocalizationPayload>(args.Request.Message);
                                // The tray icon and its menu change on the window's thread (Mono's X11 tray
                                // is not thread-safe).
                                responseValue = _configWindow.Invoke(new Func<LocalizationResult>(() => SetTrayIconLocalization(payload)));
                                break;
                            case BridgeCommand.InitializeHotKeys:                               
                                HotKeyTogglePayload initPayload = new HotKeyTogglePayload();
                                bool hotKeyActive = false;
                                // Same rule as the tray icon preference. A missing row, Id 0 or a
                                // non-boolean value makes initPayload.Enable false, so the request
                                // disables hotkeys.
                                PreferencesTable hotkeys = await Database.GetPreferencesSettingAsync(Constants.Database.HotKeys.EnableHotKeys);
                                if ((hotkeys != null) && (hotkeys.Id > 0))
                                {
                                    if (!bool.TryParse(hotkeys.Value, out hotKeyActive))
                                    {
                                        hotKeyActive = false;
                                    }
                                }
                                
                                initPayload.Enable = hotKeyActive;
                                responseValue = await _configWindow.ToggleHotKey(initPayload);

                                break;

                            case BridgeCommand.SetHotKeys:

                                var keys = RequestHandler.GetRequestPayload<HotKeyPayload>(args.Request.Message);
                                responseValue = await _configWindow.SetHotKey(keys);

                                break;

                            case BridgeCommand.GetHotKeysCollection:
                                                               
                                // When the manager instance is null, the reply carries an empty
                                // collection payload rather than no response.
                                var hotKeyManager = HotKeyManager.Instance;
                                HotKeyCollectionPayload result = new HotKeyCollectionPayload();
                                if (hotKeyManager != null)
                                {
                                    result = await hotKeyManager.GetHotKeyCollection();
                                }   
                                 
                                responseValue = result;
                                break;

                            case BridgeCommand.ToggleHotKeys:

                                var toggleKeys = RequestHandler.GetRequestPayload<HotKeyTogglePayload>(args.Request.Message);
                                responseValue = await _configWindow.ToggleHotKey(toggleKeys);

                                break;

                            case BridgeCommand.RestoreHotKeysToDefault:                              

                                responseValue = await _configWindow.RestoreHotKeysToDefault();

                                break;


                            // responseValue stays null, so the reply has Status "OK" and no
                            // serialized response.
                            case BridgeCommand.ExitApp:
                                await TerminateApp();
                                break;


                            case BridgeCommand.DisplayTrayIcon:
                                var tray = RequestHandler.GetRequestPayload<TrayIconPayload>(args.Request.Message);
                                responseValue = await ToggleTrayIcon(tray.Value);
                                break;

                            // The payload is only logged. As with ExitApp, the reply carries no
                            // response value.
                            case BridgeCommand.AppInfo:
                                var info = RequestHandler.GetRequestPayload<global::IXROREL.CommonLibrary.Model.AppInfo.AppInfoPayload>(args.Request.Message);
                                LoggingServices.Instance.WriteLine<SystrayAppContext>($"IGCC Version: {info.Info}", LogLevel.Debug);
                                break;

                            default:
                                // All commands not listed above are answered by a new
                                // RequestHandler.
                                responseValue = await new RequestHandler().GetResponse(command, args.Request.Message);
                                break;
                        }

                    }
                    else
                    {
                        valueSet.Add("Status", "Failed");
                    }

                }
                catch (Exception e)
                {
                    // in case of exception in SerializationTable
                    valueSet.Add("response", e.Message);
                    valueSet.Add("exception", e.ToString());
                    // Status was already added before dispatch, so the indexer replaces it here.
                    // Each case assigns responseValue as its last step, so a throwing case leaves
                    // it null. AddSerializedResponse is then skipped, and the "response" key is
                    // not added a second time.
                    valueSet["Status"] = "Failed";
                }

                // send a response when needed
                if (null != responseValue)
                {
                    // Adds "format" and "response" to the reply, or marks it Failed if
                    // serialization throws.
                    this.AddSerializedResponse(valueSet, responseValue, command);
                }                

                // return
                var returnStatus = args.Request.SendResponseAsync(valueSet);
                // The reply is not awaited, and the empty Completed handler ignores its delivery
                // status, so a failed delivery goes unlogged.
                returnStatus.Completed += new AsyncOperationCompletedHandler<AppServiceResponseStatus>((op, status) => { });

            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(Connection_RequestReceived)}: {e.Message}" + $"{e.InnerException}", LogLevel.Critical);
            }
            finally
            {
                // Completing in finally releases the request even when the handler throws.
                messageDeferral.Complete();
            }
        }

        /// <summary>
        /// Set tray icon localization when IGCC UI startes and sends the localization
        /// </summary>
        /// <param name="payload"></param>
        private LocalizationResult SetTrayIconLocalization(LocalizationPayload payload)
        {
            // Runs on the window's thread through Invoke. It needs the icon and menu items created
            // by SetupTrayIcon; if they are still null, it throws into the request's catch and the
            // reply is Failed. Right-to-left is only ever switched on, so a later payload with
            // RightToLeft false leaves it as it was.
            var result = new LocalizationResult();

            _notifyIcon.BalloonTipText = payload.LocalizedAppName;
            _notifyIcon.Text = payload.LocalizedAppName;

            // RTL support
            if (payload.RightToLeft)
            {
                _configWindow.RightToLeftLayout = true;
                _notifyIcon.ContextMenu.RightToLeft = RightToLeft.Yes;
            }

            _openMenuItem.Text = payload.MenuItemOpenApp;
            _exitMenuItem.Text = payload.MenuItemExit;

            result.Success = true;

            return result;
        }


        /// <summary>
        /// Check if command is for display mode changed
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private bool DisplayModeChange(BridgeCommand command)
        {
            // Returns true for the four listed display-related commands and false for all others.
            switch (command)
            {
                case BridgeCommand.CacheDisplayReq:
                case BridgeCommand.GetDisplayListRequest:
                case BridgeCommand.PanelControlResultReceived:
                case BridgeCommand.VideoResultReceived:
                    {
                        return true;
                    }
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Check if the response for the command should be logged
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private bool LogMessage(BridgeCommand command)
        {
            // AddSerializedResponse skips logging responses to these three commands. Every other
            // command's response is logged.
            switch (command)
            {
                case BridgeCommand.SendAckInternal:
                case BridgeCommand.HeartBeat:
                case BridgeCommand.PersistHotkeys:
                    {
                        {
                            return false;
                        }
                    }
                default:
                    break;
            }

            return true;
        }


        /// <summary>
        /// Adds a serialized version of the response to the value set
        /// </summary>
        /// <param name="valueSet"></param>
        /// <param name="value">The value to serialize</param>
        /// <param name="command"></param>
        void AddSerializedResponse(ValueSet valueSet, object value, BridgeCommand command)
        {
            try
            {
                // The "format" entry tells the receiver that "response" holds JSON. For example,
                // an AppStatus value is sent as its serialized JSON object.
                valueSet.Add("format", "json");
                valueSet.Add("response", JsonConvert.SerializeObject(value));
                
                if (LogMessage(command))
                {
                    // The value is serialized a second time here, only for the log line.
                    LoggingServices.Instance.WriteLine<SystrayAppContext>($"serializing response.{JsonConvert.SerializeObject(value)}");
                }
                
            }
            catch (Exception e)
            {
                // in case of exception in SerializationTable
                valueSet["response"] = e.Message;
                // The indexer is used for "response" and "Status" because they may or may not
                // already exist: "response" is missing if SerializeObject threw, and "Status"
                // already holds "OK".
                valueSet.Add("exception", e.ToString());
                valueSet["Status"] = "Failed";
            }
        }


        private async Task SendToUWP(ValueSet message)
        {
            try
            {
                // Opens the connection if needed. A false result skips the send, and failures are
                // logged inside InitializeAppServiceConnection.
                bool connected = await InitializeAppServiceConnection();
                if (connected)
                {
                    // Only the send is awaited. The UI app's reply to this message is not read.
                    await _connection?.SendMessageAsync(message);
                }
            }
            catch (Exception e)
            { LoggingServices.Instance.WriteLine<SystrayAppContext>($"{nameof(SendToUWP)}: {e.Message}" + $"{e.InnerException}", LogLevel.Critical); }
        }

    }
}
