// Stand-in for the Win32 window, hotkey and notification entry points the tray calls (user32:
// RegisterHotKey, UnregisterHotKey, SendMessage, (Un)RegisterDeviceNotification,
// (Un)RegisterPowerSettingNotification; kernel32: GetLastError; powrprof: PowerGetActiveScheme) and for
// the Win32 declarations they use (device interface GUIDs, POWERBROADCAST_SETTING).
// A registered hotkey is grabbed on the X display (libX11 XGrabKey on the root window, in a
// connection of its own served by one thread); a press posts WM_HOTKEY to the window that
// registered it. Messages reach the form's WndProc on the form's own thread.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace MIVOVEX.ML.BackgroundSysTray
{
    partial class NativeMethods
    {
        private const int WM_HOTKEY = 0x0312;
        private const uint ERROR_INVALID_WINDOW_HANDLE = 1400;
        private const uint ERROR_HOTKEY_ALREADY_REGISTERED = 1409, ERROR_HOTKEY_NOT_REGISTERED = 1419;

        [ThreadStatic]
        private static uint _lastError;
        private static int _lastNotificationHandle;
        private static readonly List<HotKeyGrab> _hotKeys = new List<HotKeyGrab>();
        private static readonly Dictionary<IntPtr, IntPtr> _powerNotifications = new Dictionary<IntPtr, IntPtr>();
        private static X11HotKeys _x11;

        public static uint GetLastError() => _lastError;

        /// <summary>Runs the message through the window's WndProc on its thread and waits.</summary>
        public static int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam)
        {
            var form = Control.FromHandle(hWnd) as SystemTrayForm;
            if (form == null || form.IsDisposed)
            {
                _lastError = ERROR_INVALID_WINDOW_HANDLE;
                return 0;
            }
            var message = Message.Create(hWnd, wMsg, wParam, lParam);
            if (form.InvokeRequired)
                form.Invoke(new Action(() => form.CallWndProc(message)));
            else
                form.CallWndProc(message);
            // Always returns 0 here, whatever the WndProc leaves in the message's Result, whereas
            // Win32 SendMessage returns the window procedure's result.
            return 0;
        }

        /// <summary>Queues the message for the window's thread and returns at once.</summary>
        private static void PostMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam)
        {
            var form = Control.FromHandle(hWnd) as SystemTrayForm;
            // Any other window gets nothing and no error is recorded, whereas Win32 PostMessage
            // delivers to any window and reports an invalid handle through GetLastError.
            if (form != null && !form.IsDisposed && form.IsHandleCreated)
            {
                var message = Message.Create(hWnd, wMsg, wParam, lParam);
                form.BeginInvoke(new Action(() => form.CallWndProc(message)));
            }
        }

        /// <summary>
        /// Fails with ERROR_HOTKEY_ALREADY_REGISTERED when the combination is taken; an earlier
        /// registration under the same window and id stays until UnregisterHotKey.
        /// </summary>
        public static bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, Keys vk)
        {
            // Masking with 0xF keeps MOD_ALT, MOD_CONTROL, MOD_SHIFT and MOD_WIN but drops
            // MOD_NOREPEAT, which Win32 honours by not repeating WM_HOTKEY while the keys are
            // held. hWnd is also never checked against a window here, while Win32 refuses an
            // invalid window handle.
            var hotKey = new HotKeyGrab { Window = hWnd, Id = id, Modifiers = fsModifiers & 0xF, Key = (Keys)((int)vk & 0xFFFF) };
            lock (_hotKeys)
            {
                // Only combinations registered through this class count as taken, while Win32 also
                // refuses a combination that another application holds.
                if (_hotKeys.Exists(k => k.Modifiers == hotKey.Modifiers && k.Key == hotKey.Key))
                {
                    _lastError = ERROR_HOTKEY_ALREADY_REGISTERED;
                    return false;
                }
                _x11 = _x11 ?? X11HotKeys.Open();
                // Registration also fails when no X display opens, or when KeySym has no keysym
                // for the key so that Grab returns false, whereas Win32 RegisterHotKey takes any
                // virtual-key code.
                if (_x11 == null || !_x11.Grab(hotKey, true))
                {
                    _lastError = (uint)WinError.InvalidParameter;
                    return false;
                }
                _hotKeys.Add(hotKey);
                _lastError = 0;
                return true;
            }
        }

        public static bool UnregisterHotKey(IntPtr hWnd, int id)
        {
            lock (_hotKeys)
            {
                var removed = _hotKeys.FindAll(k => k.Window == hWnd && k.Id == id);
                foreach (var hotKey in removed)
                {
                    _hotKeys.Remove(hotKey);
                    _x11.Grab(hotKey, false);
                }
                _lastError = removed.Count > 0 ? 0 : ERROR_HOTKEY_NOT_REGISTERED;
                return removed.Count > 0;
            }
        }

        /// <summary>No device arrives or leaves on this machine; the handle names the registration.</summary>
        public static IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, int flags)
        {
            // notificationFilter and flags are never read, so any filter is accepted, unlike
            // Win32, which fails on a malformed filter.
            return Control.FromHandle(hRecipient) == null ? IntPtr.Zero : (IntPtr)Interlocked.Increment(ref _lastNotificationHandle);
        }

        /// <summary>Scheme changes come from Simulation.SimulatedPower; the handle names the registration.</summary>
        public static IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid powerSettingGuid, uint flags)
        {
            if (Control.FromHandle(hRecipient) == null)
                return IntPtr.Zero;
            IntPtr handle = (IntPtr)Interlocked.Increment(ref _lastNotificationHandle);
            lock (_powerNotifications)
                _powerNotifications[handle] = hRecipient;
            Simulation.SimulatedPower.Register(hRecipient, powerSettingGuid);
            return handle;
        }

        /// <summary>
        /// Any non-zero handle succeeds, even one never handed out or already unregistered, whereas
        /// Win32 fails for a handle it does not know.
        /// </summary>
        public static bool UnregisterDeviceNotification(IntPtr handle) => handle != IntPtr.Zero;

        /// <summary>The window of the registration gets no more scheme changes.</summary>
        public static bool UnregisterPowerSettingNotification(IntPtr handle)
        {
            IntPtr window;
            lock (_powerNotifications)
            {
                if (!_powerNotifications.TryGetValue(handle, out window))
                    return false;
                _powerNotifications.Remove(handle);
            }
            Simulation.SimulatedPower.Unregister(window);
            return true;
        }

        private sealed class HotKeyGrab
        {
            public IntPtr Window;
            public int Id;
            public int Modifiers;
            public Keys Key;
            public int Keycode;
        }

        /// <summary>One X connection, used only by its own thread: grabs, ungrabs and key presses.</summary>
        private sealed class X11HotKeys
        {
            private const int KeyPress = 2, GrabModeAsync = 1;
            private const uint ShiftMask = 1, LockMask = 2, ControlMask = 4, Mod1Mask = 8, Mod2Mask = 16, Mod4Mask = 64;
            private readonly Queue<Action> _work = new Queue<Action>();
            private readonly List<HotKeyGrab> _grabbed = new List<HotKeyGrab>();
            private IntPtr _display, _root;

            public static X11HotKeys Open()
            {
                var x11 = new X11HotKeys();
                var opened = new ManualResetEventSlim();
                new Thread(() => x11.Run(opened)) { IsBackground = true, Name = "X11 hotkeys" }.Start();
                opened.Wait();
                return x11._display == IntPtr.Zero ? null : x11;
            }

            /// <summary>Grabs (or releases) the combination with and without CapsLock/NumLock.</summary>
            public bool Grab(HotKeyGrab hotKey, bool grab)
            {
                var result = false;
                var done = new ManualResetEventSlim();
                lock (_work)
                    _work.Enqueue(() =>
                    {
                        var keysym = KeySym(hotKey.Key);
                        hotKey.Keycode = keysym == IntPtr.Zero ? 0 : XKeysymToKeycode(_display, keysym);
                        if (hotKey.Keycode != 0)
                        {
                            // The X keymap makes Ctrl+Alt+F1..F12 switch terminals, so the press never
                            // reaches a client; as on Windows, the key keeps its plain keysym only.
                            if (grab && hotKey.Key >= Keys.F1 && hotKey.Key <= Keys.F12)
                                XChangeKeyboardMapping(_display, hotKey.Keycode, 1, new[] { keysym }, 1);
                            var mask = XMask(hotKey.Modifiers);
                            foreach (var locks in new uint[] { 0, LockMask, Mod2Mask, LockMask | Mod2Mask })
                            {
                                if (grab)
                                    XGrabKey(_display, hotKey.Keycode, mask | locks, _root, true, GrabModeAsync, GrabModeAsync);
                                else
                                    XUngrabKey(_display, hotKey.Keycode, mask | locks, _root);
                            }
                            XSync(_display, false);
                            if (grab)
                                _grabbed.Add(hotKey);
                            else
                                _grabbed.Remove(hotKey);
                            result = true;
                        }
                        done.Set();
                    });
                done.Wait();
                return result;
            }

            private void Run(ManualResetEventSlim opened)
            {
                try
                {
                    _display = XOpenDisplay(IntPtr.Zero);
                    if (_display != IntPtr.Zero)
                        _root = XDefaultRootWindow(_display);
                }
                catch (Exception)
                {
                    _display = IntPtr.Zero;
                }
                opened.Set();
                if (_display == IntPtr.Zero)
                    return;
                var xevent = Marshal.AllocHGlobal(24 * IntPtr.Size);
                while (true)
                {
                    lock (_work)
                        while (_work.Count > 0)
                            _work.Dequeue()();
                    while (XPending(_display) > 0)
                    {
                        XNextEvent(_display, xevent);
                        var key = Marshal.PtrToStructure<XKeyEvent>(xevent);
                        var pressed = key.type == KeyPress ? _grabbed.Find(k => k.Keycode == key.keycode && k.Modifiers == WinModifiers(key.state)) : null;
                        if (pressed != null)
                            PostMessage(pressed.Window, WM_HOTKEY, (IntPtr)pressed.Id, (IntPtr)(((int)pressed.Key << 16) | pressed.Modifiers));
                    }
                    Thread.Sleep(10);
                }
            }

            // MOD_ALT 1, MOD_CONTROL 2, MOD_SHIFT 4, MOD_WIN 8.
            private static uint XMask(int modifiers) =>
                ((modifiers & 1) != 0 ? Mod1Mask : 0) | ((modifiers & 2) != 0 ? ControlMask : 0) |
                ((modifiers & 4) != 0 ? ShiftMask : 0) | ((modifiers & 8) != 0 ? Mod4Mask : 0);

            private static int WinModifiers(uint state) =>
                ((state & Mod1Mask) != 0 ? 1 : 0) | ((state & ControlMask) != 0 ? 2 : 0) |
                ((state & ShiftMask) != 0 ? 4 : 0) | ((state & Mod4Mask) != 0 ? 8 : 0);

            /// <summary>X keysym of a virtual key; 0 for keys this stand-in does not map.</summary>
            private static IntPtr KeySym(Keys key)
            {
                int k = (int)key;
                if (key >= Keys.A && key <= Keys.Z) return (IntPtr)(k + 32);
                if ((key >= Keys.D0 && key <= Keys.D9) || key == Keys.Space) return (IntPtr)k;
                if (key >= Keys.F1 && key <= Keys.F24) return (IntPtr)(0xFFBE + k - (int)Keys.F1);
                if (key >= Keys.NumPad0 && key <= Keys.NumPad9) return (IntPtr)(0xFFB0 + k - (int)Keys.NumPad0);
                if (key >= Keys.PageUp && key <= Keys.Down) return (IntPtr)new[] { 0xFF55, 0xFF56, 0xFF57, 0xFF50, 0xFF51, 0xFF52, 0xFF53, 0xFF54 }[k - (int)Keys.PageUp];
                switch (key)
                {
                    case Keys.Back: return (IntPtr)0xFF08;
                    case Keys.Tab: return (IntPtr)0xFF09;
                    case Keys.Return: return (IntPtr)0xFF0D;
                    case Keys.Escape: return (IntPtr)0xFF1B;
                    case Keys.Insert: return (IntPtr)0xFF63;
                    case Keys.Delete: return (IntPtr)0xFFFF;
                    default: return IntPtr.Zero;
                }
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct XKeyEvent
            {
                public int type;
                public IntPtr serial;
                public int send_event;
                public IntPtr display, window, root, subwindow, time;
                public int x, y, x_root, y_root;
                public uint state, keycode;
                public int same_screen;
            }

            [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
            [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
            [DllImport("libX11.so.6")] private static extern int XKeysymToKeycode(IntPtr display, IntPtr keysym);
            [DllImport("libX11.so.6")] private static extern int XGrabKey(IntPtr display, int keycode, uint modifiers, IntPtr grabWindow, bool ownerEvents, int pointerMode, int keyboardMode);
            [DllImport("libX11.so.6")] private static extern int XUngrabKey(IntPtr display, int keycode, uint modifiers, IntPtr grabWindow);
            [DllImport("libX11.so.6")] private static extern int XChangeKeyboardMapping(IntPtr display, int firstKeycode, int keysymsPerKeycode, IntPtr[] keysyms, int numCodes);
            [DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);
            [DllImport("libX11.so.6")] private static extern int XPending(IntPtr display);
            [DllImport("libX11.so.6")] private static extern int XNextEvent(IntPtr display, IntPtr xevent);
        }
    }
}

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    partial class NativeMethods
    {
        /// <summary>Returns the active scheme GUID in a buffer the caller frees with FreeHGlobal.</summary>
        public static uint PowerGetActiveScheme(IntPtr userRootPowerKey, out IntPtr activePolicyGuid)
        {
            activePolicyGuid = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
            Marshal.StructureToPtr(MIVOVEX.ML.BackgroundSysTray.Simulation.SimulatedPower.ActiveScheme, activePolicyGuid, false);
            return 0;
        }
    }

    public static class NativeConstants
    {
        public static readonly Guid GUID_DEVINTERFACE_DISPLAY_ADAPTER = new Guid("5b45201d-f2f2-4f3b-85bb-30ff1f953599");
        public static readonly Guid GUID_DEVINTERFACE_MONITOR = new Guid("e6f07b5f-ee97-4a90-b076-33f57bf4eaa7");
    }
}

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct POWERBROADCAST_SETTING
    {
        public Guid PowerSetting;
        public int DataLength;
        public byte Data;
    }
}
