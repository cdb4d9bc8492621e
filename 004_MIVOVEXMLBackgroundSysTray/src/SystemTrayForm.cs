/*
 * Acts as the window that receives Windows messages for a tray process: the constructor forces the
 * window handle to exist, then registers for display-adapter and monitor device-interface
 * notifications, a power-setting notification and two SystemEvents handlers. WndProc routes those
 * messages to the display hotplug, power and platform-information handlers, and passes WM_HOTKEY
 * presses to HotKeyManager. The public hotkey methods never register keys directly: they write the
 * requested values into fields and then send a private WM_USER message to this same window, so the
 * HotKeyManager work runs inside WndProc. That handler reports back through _success. Dispose
 * releases every native registration.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using MIVOVEX.ML.BackgroundSysTray.Startup;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.HotKey;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using MIVOVEX.ML.BackgroundSysTray.HotKey;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace MIVOVEX.ML.BackgroundSysTray
{
    public class SystemTrayForm : Form
    {
        public const string GUID_NO_SUBGROUP = "fea3413e-7e05-4911-9a71-700331f1c294";
        /// <summary>
        /// Win32 value of WM_HOTKEY (0x0312); its WParam carries the id of the hotkey that was
        /// pressed.
        /// </summary>
        private const int WM_HOTKEY = 786;
        private const int WM_USER = 1024;
        /// <summary>
        /// Private messages above WM_USER, sent only by this class to its own handle so hotkey
        /// changes run inside WndProc.
        /// </summary>
        private const int WM_HOTKEY_CUSTOM_MESSAGE = WM_USER + 1;
        private const int WM_HOTKEY_CUSTOM_MESSAGE_TOGGLE = WM_USER + 2;

        private const Int32 WM_DISPLAYCHANGE = 0x007E;  // 126
        private const Int32 WM_DEVICECHANGE = 537;
        private const Int32 WM_POWERBROADCAST = 536;
        private const int PBT_POWERSETTINGCHANGE = 0x8013;
        private const Int32 WM_DPICHANGED = 736;

        /// <summary>
        /// DBT_DEVICE* values are WM_DEVICECHANGE event codes found in WParam; DBT_DEVTYP_* values
        /// are device types found in the broadcast header at LParam.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEQUERYREMOVE = 0x8001;
        private const int DBT_DEVICEQUERYREMOVEFAILED = 0x8002;
        private const int DBT_DEVICEREMOVEPENDING = 0x8003;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVICETYPESPECIFIC = 0x8005;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DBT_DEVTYP_HANDLE = 6;
        private const int DBT_DEVTYP_VOLUME = 2;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        private const int DEVICE_NOTIFY_SERVICE_HANDLE = 1;

        /// <summary>
        /// Captured once in the constructor and used for every notification registration.
        /// </summary>
        private readonly IntPtr _formHandle;

        /// <summary>
        /// Notification handles returned by RegisterDeviceNotification; Dispose unregisters each
        /// non-zero one and resets it.
        /// </summary>
        private IntPtr _hotplugNotificationDisplay = IntPtr.Zero;
        private IntPtr _hotplugNotificationMonitor = IntPtr.Zero;

        private IntPtr _hPowerSettingsChangeEvent = IntPtr.Zero;
        /// <summary>
        /// Pending hotkey request, written by SetHotKeyAsync just before the custom message is sent
        /// and read by WndProc while handling it.
        /// </summary>
        private HotKeyActionID _hotKeyActionID;
        private HotKeyDownEnum _hotKeyDownEnum;
        private int _hotKeyDownIntVal;

        /// <summary>
        /// Result of the last HotKeyManager call made in WndProc; it starts true, so a request that
        /// never reaches the handler reads as success.
        /// </summary>
        private bool _success = true;
        /// <summary>
        /// Requested enable state, written by ToggleHotKey and read by the toggle message handler.
        /// </summary>
        private bool _toggleEnable;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Passed by ref to RegisterPowerSettingNotification, so it has to be a variable rather
        /// than a constant.
        /// </summary>
        public Guid GUID_POWERSCHEME_PERSONALITY = new Guid("245D8541-3943-4422-B025-13A784F679B7");

        public SystemTrayForm(string appDataPath)
        {
            try
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SystrayAppContext. SystemTrayForm. Initializing BST.");
                // Reading Handle creates the native window; this must happen before any
                // registration below, because each notification is tied to this window.
                InitializeComponent();
                _formHandle = Handle;
                _hotplugNotificationDisplay = RegisterHotPlugNotification(_formHandle, NativeConstants.GUID_DEVINTERFACE_DISPLAY_ADAPTER);
                _hotplugNotificationMonitor = RegisterHotPlugNotification(_formHandle, NativeConstants.GUID_DEVINTERFACE_MONITOR);

                SystemEvents.DisplaySettingsChanged += new EventHandler(Display.DisplayHotplug.DisplaySettingsChangeEvent);
                SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(PowerManager.SystemPowerChangeEvent);
                _hPowerSettingsChangeEvent = NativeMethods.RegisterPowerSettingNotification(_formHandle, ref GUID_POWERSCHEME_PERSONALITY, DEVICE_NOTIFY_WINDOW_HANDLE);

                // If any registration throws, the remaining steps, including Startup.Invoke, are
                // skipped; the exception is only logged and the form is still constructed.
                Startup.Startup startup = new Startup.Startup();
                startup.Invoke(_formHandle);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SystrayAppContext. SystemTrayForm. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
        }
        /// <summary>
        /// Maps the five known combinations one to one, so ControlShift gives
        /// KeyboardModifier.ControlShift; any other value, including a new enum member, falls
        /// through to None.
        /// </summary>
        public static KeyboardModifier GetKeyboardModifier(HotKeyDownEnum hotKeyEnum)
        {
            if (hotKeyEnum == HotKeyDownEnum.Control)
                return KeyboardModifier.Control;
            else if (hotKeyEnum == HotKeyDownEnum.ControlShift)
                return KeyboardModifier.ControlShift;
            else if (hotKeyEnum == HotKeyDownEnum.ControlAlt)
                return KeyboardModifier.ControlAlt;
            else if (hotKeyEnum == HotKeyDownEnum.Alt)
                return KeyboardModifier.Alt;
            else if (hotKeyEnum == HotKeyDownEnum.Shift)
                return KeyboardModifier.Shift;
            else
                return KeyboardModifier.None;
        }
        /// <summary>
        /// Calls SetHotKey for every payload in the current collection with the default flag, so
        /// SetHotKeyAsync uses its fixed combination instead of the payload's keys. The collection
        /// is then fetched again so that the returned value shows the state after the changes.
        /// </summary>
        public async Task<HotKeyCollectionPayload> RestoreHotKeysToDefault()
        {
            var hotKeyCollectionPayload = await HotKeyManager.Instance.GetHotKeyCollection();

            foreach (var payload in hotKeyCollectionPayload.HotKeyPayloads)
            {
                bool bDefaultKeys = true;
                await SetHotKey(payload, bDefaultKeys);
            }

            HotKeyCollectionPayload hotKeyCollection = await HotKeyManager.Instance.GetHotKeyCollection();
            return await Task.FromResult(hotKeyCollection);
        }
        public async Task<object> ToggleHotKey(HotKeyTogglePayload payload)
        {
            var result = new HotKeyResult()
            {
                Success = true
            };

            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<Task<object>>("ToggleHotKey. Null", LogLevel.Error);
                    throw new ArgumentNullException(nameof(payload));
                }

                // The field must be set before SendMessage, because the handler reads it during
                // that call.
                _toggleEnable = payload.Enable;
                // SendMessage does not return until WndProc has processed the message, so the
                // toggle has already been applied when the result is built.
                NativeMethodManager.SendMessage(Handle, WM_HOTKEY_CUSTOM_MESSAGE_TOGGLE, (IntPtr)0, (IntPtr)0);

            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SystrayAppContext. ToggleHotKey. Exception:" + e.Message + e.InnerException, LogLevel.Error);

                result.Error = "Exception:" + e.Message + e.InnerException;
                result.Success = false;
            }

            return result;
        }
        /// <summary>
        /// A null payload is turned into a failed result with an error text rather than an
        /// exception. Otherwise the outcome combines SetHotKeyAsync's own error state with the
        /// _success value that WndProc set while handling the synchronous message.
        /// </summary>
        public async Task<object> SetHotKey(HotKeyPayload payload, bool bDefaultKeys = false)
        {
            var result = new HotKeyResult()
            {
                Success = true
            };

            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<Task<object>>("SetHotKey. Null", LogLevel.Error);
                    throw new ArgumentNullException(nameof(payload));
                }

                SetHotKeyAsync(payload, result, bDefaultKeys);
                result.Success = result.Success && this._success;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SystrayAppContext. SetHotKeyAsync. Exception:" + e.Message + e.InnerException, LogLevel.Error);

                result.Error = "Exception:" + e.Message + e.InnerException;
                result.Success = false;
            }

            return result;
        }

        /// <summary>
        /// Lets other code in the assembly feed a Message through the same handling as real window
        /// messages.
        /// </summary>
        internal void CallWndProc(Message m)
        {
            WndProc(ref m);
        }
        protected override void WndProc(ref Message m)
        {
            // Any exception is logged and not rethrown, so one failing message does not escape the
            // window procedure.
            try
            {
                // Registration happens here rather than in SetHotKey. Example: if the pending
                // values are ControlShift and 65, the call becomes SetHotKey(action,
                // KeyboardModifier.ControlShift, Keys.A).
                if (m.Msg == WM_HOTKEY_CUSTOM_MESSAGE)
                {
                    var registerOnInitialize = false;
                    HotKeyManager.CreateOrUpdateHotKeyManager(Handle, registerOnInitialize, true);
                    this._success = HotKeyManager.Instance.SetHotKey(_hotKeyActionID, GetKeyboardModifier(_hotKeyDownEnum), (Keys)_hotKeyDownIntVal);
                }
                else if(m.Msg == WM_HOTKEY_CUSTOM_MESSAGE_TOGGLE)
                {
                    // Rebuilds the manager with registration on initialize and the requested
                    // enable state, then records whether that registration succeeded.
                    var registerOnInitialize = true;
                    HotKeyManager.CreateOrUpdateHotKeyManager(Handle, registerOnInitialize, _toggleEnable);
                    this._success = HotKeyManager.Instance.IsRegisterSuccess();

                    // The returned task is not awaited, so the handler continues without waiting
                    // for the notification to be delivered.
                    SystrayAppContext.Instance.SendDataToMIVOVEXApp("HotKeyActivated", null).ConfigureAwait(false);
                }
                // The custom messages are handled before the default processing; the system
                // messages below are handled after it.
                base.WndProc(ref m);
                switch (m.Msg)
                {
                    case WM_POWERBROADCAST:
                        // WM_POWERBROADCAST also carries other power events; only setting changes
                        // are handled here.
                        if (m.WParam.ToInt32() != PBT_POWERSETTINGCHANGE)
                        {
                            break;
                        }
                        try
                        {
                            var ps = Marshal.PtrToStructure<POWERBROADCAST_SETTING>(m.LParam);
                            // A payload the size of a Guid (16 bytes) is required; any other
                            // length skips the scheme lookup and the notification.
                            if (ps.DataLength == Marshal.SizeOf(typeof(Guid)))
                            {
                                var personality = string.Empty;
                                IntPtr activePowerSchemeGuid = IntPtr.Zero;

                                // The active scheme is read back from the power API, and the
                                // native buffer is released once it has been copied into a Guid.
                                PowerGetActiveScheme(IntPtr.Zero, out activePowerSchemeGuid);

                                personality = Marshal.PtrToStructure<Guid>(activePowerSchemeGuid).ToString();

                                Marshal.FreeHGlobal(activePowerSchemeGuid);
                                LoggingServices.Instance.WriteLine<SystrayAppContext>("WM_POWERBROADCAST. Active scheme: " + personality, LogLevel.Info);
                                PowerManager.NotifyPowerSettingsChange();
                            }
                                
                        }
                        catch (Exception ex)
                        {
                            LoggingServices.Instance.WriteLine<SystrayAppContext>("SystrayAppContext. WM_POWERBROADCAST. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                        }
                        break;

                    case WM_DEVICECHANGE:
                        Int32 eventCode;
                        // For WM_DEVICECHANGE, WParam holds the DBT_ event code.
                        eventCode = (Int32)m.WParam;
                        switch (eventCode)
                        {
                            case DBT_DEVICEARRIVAL:
                            case DBT_DEVICEREMOVECOMPLETE:
                                // Offset 4 is dbch_DeviceType in the DEV_BROADCAST_HDR layout
                                // (after the 4-byte size), so the type is read before the full
                                // structure is marshalled.
                                int deviceType = Marshal.ReadInt32(m.LParam, 4);
                                if (deviceType == DBT_DEVTYP_DEVICEINTERFACE)
                                {
                                    // The full interface structure is marshalled only after the
                                    // type check confirms that LParam holds one.
                                    DEV_BROADCAST_DEVICEINTERFACE dbi = Marshal.PtrToStructure<DEV_BROADCAST_DEVICEINTERFACE>(m.LParam);
                                    // Only the two interface classes registered in the constructor
                                    // trigger a hotplug notification.
                                    if (dbi.dbcc_classguid == NativeConstants.GUID_DEVINTERFACE_MONITOR || dbi.dbcc_classguid == NativeConstants.GUID_DEVINTERFACE_DISPLAY_ADAPTER)
                                    {
                                        Display.DisplayHotplug.NotifyHotplugEvent();
                                    }
                                    IXROREL.CommonLibrary.Logging.LoggingServices.Instance.WriteLine<SystrayAppContext>("SystrayAppContext. Monitor Hotplug Event", LogLevel.DebugInfo);
                                }
                                else if (deviceType == DBT_DEVTYP_VOLUME)
                                {
                                    SystemInformationHandler.PlatformInformation.UpdateSystemChange();
                                }
                                break;
                            default:
                                break;
                        }
                        break;

                    case WM_HOTKEY:
                        int mIndex;
                        // WParam is the id that the hotkey was registered with, and HotKeyManager
                        // uses it to find the action.
                        mIndex = (int)m.WParam;
                        HotKeyManager.Instance.ProcessHotKey(mIndex);
                        break;
                    default:
                        break;

                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SystrayAppContext. WndProc. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
        }
        private void SystemTrayForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns the handle from RegisterDeviceNotification, or IntPtr.Zero if none was returned,
        /// which Dispose then skips.
        /// </summary>
        private IntPtr RegisterHotPlugNotification(IntPtr formHandle, Guid deviceInterface)
        {
            IntPtr hwndDeviceNotification = IntPtr.Zero;
            DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = new DEV_BROADCAST_DEVICEINTERFACE();
            
            // The size includes the inline 255-character name buffer, so the unmanaged copy below
            // holds the whole structure.
            devBroadcastDeviceInterface.dbcc_size = Marshal.SizeOf(devBroadcastDeviceInterface);
            devBroadcastDeviceInterface.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            devBroadcastDeviceInterface.dbcc_classguid = deviceInterface;

            IntPtr devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(devBroadcastDeviceInterface.dbcc_size);
            try
            {
                Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceBuffer, false);
                hwndDeviceNotification = NativeMethods.RegisterDeviceNotification(formHandle, devBroadcastDeviceInterfaceBuffer, DEVICE_NOTIFY_WINDOW_HANDLE);
            }
            finally
            {
                // The buffer is freed in finally so that it is released even if the copy or the
                // registration throws.
                Marshal.FreeHGlobal(devBroadcastDeviceInterfaceBuffer);
            }
            return hwndDeviceNotification;
        }

        /// <summary>
        /// Despite its name this method runs synchronously: it stores the request in the fields and
        /// sends the custom message, which makes WndProc apply it before SendMessage returns.
        /// </summary>
        private void SetHotKeyAsync(HotKeyPayload payload, HotKeyResult result, bool bDefaultKeys = false)
        {
            try
            {
                _hotKeyActionID = payload.HotKeyAction;

                if(bDefaultKeys)
                {
                    // The default combination is Control+F1, whatever keys the payload holds.
                    _hotKeyDownEnum = HotKeyDownEnum.Control;
                    _hotKeyDownIntVal = (int)Keys.F1;
                }
                else
                {
                    _hotKeyDownEnum = payload.HotKeyEnum;
                    _hotKeyDownIntVal = payload.HotKeyIntValue;
                }

                NativeMethodManager.SendMessage(Handle, WM_HOTKEY_CUSTOM_MESSAGE, (IntPtr)0, (IntPtr)0);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("SystrayAppContext. SetHotKey. Exception:" + e.Message + e.InnerException, LogLevel.Error);
                result.Error = "Exception:" + e.Message + e.InnerException;
                result.Success = false;
            }
        }
        /// <summary>
        /// Native registrations are released whether or not disposing is true, and each handle is
        /// zeroed so that a second Dispose call skips it. The static SystemEvents handlers are
        /// removed only on an explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Hide();
            if (_hotplugNotificationDisplay != IntPtr.Zero)
            {
                NativeMethods.UnregisterDeviceNotification(_hotplugNotificationDisplay);
                _hotplugNotificationDisplay = IntPtr.Zero;
            }
            if (_hotplugNotificationMonitor != IntPtr.Zero)
            {
                NativeMethods.UnregisterDeviceNotification(_hotplugNotificationMonitor);
                _hotplugNotificationMonitor = IntPtr.Zero;
            }
            if (_hPowerSettingsChangeEvent != IntPtr.Zero)
            {
                NativeMethods.UnregisterPowerSettingNotification(_hPowerSettingsChangeEvent);
                _hPowerSettingsChangeEvent = IntPtr.Zero;
            }
            if (disposing)
            {
                SystemEvents.DisplaySettingsChanged -= new EventHandler(Display.DisplayHotplug.DisplaySettingsChangeEvent);
                SystemEvents.PowerModeChanged -= new PowerModeChangedEventHandler(PowerManager.SystemPowerChangeEvent);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The window has a fixed 290x120 client size and font-based scaling.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(290, 120);
            Name = "SystemTrayForm";
            Text = "Intel® Graphics Command Center";
            Load += SystemTrayForm_Load;
            ResumeLayout(false);
        }

        /// <summary>
        /// Sequential layout of the device-interface broadcast filter; the name is stored inline,
        /// so Marshal.SizeOf covers the full buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        /// <summary>
        /// Common header of device broadcasts; its second field, at offset 4, is the one WndProc
        /// reads to decide which structure LParam holds.
        /// </summary>
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_Size;
            public uint dbch_DeviceType;
            public uint dbch_Reserved;
        }

    }
}
