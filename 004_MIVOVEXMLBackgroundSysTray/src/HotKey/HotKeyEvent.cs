/*
 * Binds one hotkey action id to the tray window through NativeMethodManager and keeps its modifier
 * and key in step with the hotkey table in SystrayAppContext.Database. When a default key is
 * given, the constructor stores the handle, handler and id, then calls RegisterHotKeyEvent. That
 * method loads the saved combination, or writes Ctrl+Alt plus the default key, and registers it
 * with the window when asked to. SetHotKey swaps the registration for a new combination, rolls
 * back on failure, then persists it. ProcessHotKeyAsync passes the action id to the supplied
 * handler.
 */
using MIVOVEX.DataAccessLibrary.Model;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.HotKey;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.HotKey
{
    public class HotKeyEvent : IDisposable
    {
        private readonly IntPtr _trayWindowHandle = IntPtr.Zero;
        /// <summary>
        /// When false, RegisterHotKeyEvent still resolves and saves the combination but skips the
        /// OS registration, so _success then reflects only the settings lookup.
        /// </summary>
        public bool _bRegisterOnInitialize = true;
    
        private readonly Keys _defaultHotKey;
        private readonly HotKeyEventHandler _keyPressEvent;
        private readonly HotKeyActionID _actionID;
        private Keys _keyValue;
        private KeyboardModifier _keyModifier;

        /// <summary>
        /// Set only by RegisterHotKeyEvent: true once settings resolve and, if requested,
        /// registration succeeds; false after any exception. SetHotKey leaves it unchanged.
        /// </summary>
        private bool _success = false; 

        /// <summary>
        /// With a null defHotKey nothing is stored or registered, so the handle stays IntPtr.Zero
        /// and the key fields keep their defaults.
        /// </summary>
        public HotKeyEvent(IntPtr handle, HotKeyActionID id, HotKeyEventHandler hotKeyPressed, Keys? defHotKey, bool bRegisterOnInitialize = true)
        {  if (defHotKey.HasValue)
            {
               _trayWindowHandle = handle;
                _keyPressEvent = hotKeyPressed;
                _actionID = id;
               _defaultHotKey = (Keys)defHotKey;
                _bRegisterOnInitialize = bRegisterOnInitialize;

                RegisterHotKeyEvent(_actionID);// This will set IsHotKeyRegisterSuccess
           }
        }

       public bool IsHotKeyRegisterSuccess
        {
            get
            {
                return _success;
            }
        }
       

        public KeyboardModifier GetModKey()
        {
            return _keyModifier;
        }

        public Keys GetKeyValue()
        {
            return _keyValue;
        }

        /// <summary>
        /// Returns false only when the OS rejects the new combination. A database error afterwards
        /// is logged and still returns true, because the new key is already active.
        /// </summary>
        public async Task<bool> SetHotKey(KeyboardModifier keyMod, Keys keyVal)
        {
            
                // The previous pair is kept so that a failed registration can restore both the
                // fields and the OS binding.
                KeyboardModifier keyModBeforeSet = _keyModifier;
                Keys keyBeforeSet = _keyValue;

                _keyModifier = keyMod;
                _keyValue = keyVal;

                bool bRet = false;
                // The id must be free before RegisterHotKey can reuse it. The result only decides
                // whether the old key is put back on failure, since there may be nothing to remove.
                bool bUnRegisterRet = NativeMethodManager.UnregisterHotKey(_trayWindowHandle, (int)_actionID);

                bRet = NativeMethodManager.RegisterHotKey(_trayWindowHandle, (int)_actionID, (int)_keyModifier, _keyValue);
                if (!bRet)
                {

                    int err = Marshal.GetLastWin32Error();
                    uint uError = NativeMethodManager.GetLastError();
                    LoggingServices.Instance.WriteLine<HotKeyEvent>("SetHotKey. Exception: Couldn’t register the hot key - " + _actionID.ToString() + 
                        " Error Code: " + err.ToString() + " " + uError.ToString());
                    _keyModifier = keyModBeforeSet;
                    _keyValue = keyBeforeSet;
                    // The old combination is re-registered only if the unregister succeeded, since
                    // otherwise nothing was held under this id to put back.
                    if (bUnRegisterRet)
                        NativeMethodManager.RegisterHotKey(_trayWindowHandle, (int)_actionID, (int)_keyModifier, _keyValue);
                    return false;
                
                }

            try
            {
                DataAccessLibrary.Model.HotKeyTable hotKeyTable = await SystrayAppContext.Database.GetHotKeySettingAsync(_actionID.ToString());
                // An Id of zero or less is treated as no stored row, so a new row is built.
                // Otherwise the fetched row is updated in place and saved.
                if (hotKeyTable.Id <= 0)
                {
                    HotKeyTable newRows = new HotKeyTable { Name = _actionID.ToString(),
                        KeyboardModifier = (int)_keyModifier, IntValue = (int)_keyValue, StrValue = _keyValue.ToString()};
                    await SystrayAppContext.Database.SaveHotKeyAsync(newRows);
                }
                else
                {
                    hotKeyTable.Name = _actionID.ToString();
                    hotKeyTable.KeyboardModifier = (int)_keyModifier;
                    hotKeyTable.IntValue = (int)_keyValue;
                    hotKeyTable.StrValue = _keyValue.ToString();
                    await SystrayAppContext.Database.SaveHotKeyAsync(hotKeyTable);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<HotKeyEvent>("HotKeyEvent. SetHotKey. Error: " + e.Message + e.InnerException?.ToString());
            }

            return true;

        }

        /// <summary>
        /// Awaits the handler with the action id as an int. Task.FromResult only rewraps the same
        /// bool.
        /// </summary>
        public async Task<bool>  ProcessHotKeyAsync()
        {
                       return await Task.FromResult( await _keyPressEvent((int)_actionID));
        }
        #region Private Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing itself.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Keeps the low 16 bits of a boxed int, for example 0x00010003 becomes 0x0003. Any boxed
        /// type other than int throws InvalidCastException on the unbox.
        /// </summary>
        private KeyboardModifier GetModKey(object modObj)
        {
            KeyboardModifier modRet = (KeyboardModifier)((int)modObj & 0xFFFF);
            return modRet;
        }

        private Keys GetKeyValue(object keyObj)
        {
            Keys valRet = (Keys)((int)keyObj & 0xFFFF);
            return valRet;
        }

        private async Task RegisterHotKeyEvent(HotKeyActionID  keyID)
        {
             try
            {
                DataAccessLibrary.Model.HotKeyTable  hotKeyTable = await SystrayAppContext.Database.GetHotKeySettingAsync(keyID.ToString());
                // A zero IntValue counts as unset, just like a missing row. Both cases fall back
                // to Ctrl+Alt with _defaultHotKey and save that as a new row.
                if (hotKeyTable.Id <= 0 || hotKeyTable.IntValue  == 0)
                {
                     _keyModifier = KeyboardModifier.MOD_ALT | KeyboardModifier.MOD_CONTROL;
                    _keyValue = _defaultHotKey;

                    HotKeyTable newRows = new HotKeyTable();
                    newRows.Name = keyID.ToString();
                    newRows.KeyboardModifier = (int)_keyModifier;
                    newRows.IntValue = (int)_keyValue;
                    newRows.StrValue = _keyValue.ToString();
                    await SystrayAppContext.Database.SaveHotKeyAsync(newRows);
                    _success = true;
                }
                else
                {
                    _keyModifier = GetModKey(hotKeyTable.KeyboardModifier);
                    _keyValue =GetKeyValue(hotKeyTable.IntValue);
                    _success = true;
                }
                if (_bRegisterOnInitialize)
                {
                    LoggingServices.Instance.WriteLine<HotKeyEvent>("HotKeyEvent. RegisterHotKeyEvent. Registering " + keyID.ToString() + " hotkey ...",LogLevel.INFO);
                    // Registers under keyID, which the constructor passes as _actionID. SetHotKey
                    // later unregisters and re-registers under that same id.
                    bool bRet = NativeMethodManager.RegisterHotKey(_trayWindowHandle, (int)keyID, (int)_keyModifier, _keyValue);
                    if (!(bRet))
                    {
                        LoggingServices.Instance.WriteLine<HotKeyEvent>("RegisterHotKeyEvent. Exception: Couldn’t register the hot key - ." + keyID.ToString());
                        _success = false;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<HotKeyEvent>("HotKeyEvent. RegisterHotKeyEvent. Error: " + e.Message + e.InnerException?.ToString());
                _success = false;
            }
        }
        #endregion
    }
}
