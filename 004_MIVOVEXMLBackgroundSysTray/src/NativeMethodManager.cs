/*
 * Wraps window messaging, hotkey registration and last-error calls. When the _testing flag is set,
 * they skip the native layer and return fixed success values instead.
 */
namespace MIVOVEX.ML.BackgroundSysTray
{
    using System;

    using System.Windows.Forms;

    using global::IXROREL.CommonLibrary.Logging;
    using global::IXROREL.CommonLibrary.Model.Bridge.Display;
    using global::IXROREL.CommonLibrary.Model.Display;
    using PellaRel.ZALSAREL.CoreLibrary.Display;
    using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;

    using Newtonsoft.Json;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

    public static class NativeMethodManager
    {
        static bool _testing = false;

        public static int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam)
        {
            if (_testing)
            {
                // Only the message id reaches the config window's CallWndProc; hWnd, wParam and
                // lParam are dropped, and the result is always 0.
                var message = new Message { Msg = wMsg};
                SystrayAppContext.Instance.ConfigWindow.CallWndProc(message);
                return 0;
            }
            else
            {
                return NativeMethods.SendMessage(hWnd, wMsg, wParam, lParam);
            }
        }

        public static bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, Keys vk)
        {
            if (_testing)
            {             
                return true;
            }
            else
            {
                // The 0x4000 bit is always added to the caller's modifier flags before
                // registering.
                return NativeMethods.RegisterHotKey(hWnd, id, fsModifiers | 0x4000, vk);
            }
        }

        public static bool UnregisterHotKey(IntPtr hWnd, int id)
        {
            if (_testing)
            {
                return true;
            }
            else
            {
                return NativeMethods.UnregisterHotKey(hWnd, id);
            }
        }

        public static uint GetLastError()
        {
            if (_testing)
            {
                // In test mode no error is reported, which fits the hotkey stubs that always
                // succeed.
                return 0;
            }
            else
            {
                return NativeMethods.GetLastError();
            }
        }
    }
}
