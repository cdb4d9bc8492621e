/*
 * Manages global hotkeys for the tray app through one shared instance, which each
 * CreateOrUpdateHotKeyManager call replaces. When enabled, Initialize hooks
 * ProcessOpenMIVOVEXEvent to OpenMIVOVEXEvent and builds one HotKeyEvent per action number below
 * HKAID_Invalid in a static array. When disabled, it unhooks the handler, unregisters every action
 * number from the tray window and drops the array. ProcessHotKey checks the action against that
 * array and the EnableHotKeys preference in the database, runs the action, then sends HotKeyDown
 * to the app or shows a failure popup. GetHotKeyCollection reports bindings from the array or,
 * failing that, from stored or default keys.
 */
using MIVOVEX.DataAccessLibrary.Model;
using IXROREL.CommonLibrary.Constants;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.HotKey;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using static MIVOVEX.ML.BackgroundSysTray.NativeMethodManager;

namespace MIVOVEX.ML.BackgroundSysTray.HotKey
{
    public class HotKeyManager
    {
        /// <summary>
        /// Forwarded to every HotKeyEvent that CreateHotKeys builds.
        /// </summary>
        private readonly bool _bRegisterOnInitialize;
        /// <summary>
        /// Chooses the path taken in Initialize, and in GetHotKeyPayload decides whether keys come
        /// from the live events or from the database.
        /// </summary>
        private readonly bool _bHotKeysEnabled;
        private readonly IntPtr _trayWindowHandle;
        /// <summary>
        /// Result of the last Initialize or SetHotKey call, returned by IsRegisterSuccess; a
        /// SetHotKey with an invalid id leaves it unchanged.
        /// </summary>
        private bool _success = false;
        /// <summary>
        /// Starts true and is set back to true after any press handled while it is false, so
        /// turning it off silences the notifications of one press only.
        /// </summary>
        private bool _notifyUI = true;
        /// <summary>
        /// Static, so it is shared by every instance: a new manager's Initialize overwrites or
        /// clears the array the previous one built. It is indexed by the numeric HotKeyActionID.
        /// </summary>
        private static HotKeyEvent[] _hotKeyEvents;

        #region HotKeyTypes
        /// <summary>
        /// GetDefaultHotKeyEventAndKey reads this event's current delegate when the open-app
        /// HotKeyEvent is built, and delegates are immutable, so handlers added later are not seen
        /// by that event.
        /// </summary>
        public event HotKeyEventHandler OpenMIVOVEXEvent;
        #endregion      

        private HotKeyManager(IntPtr handle, bool bRegisterOnInitialize = true, bool bEnable = true)
        {
            _bRegisterOnInitialize = bRegisterOnInitialize;
            _bHotKeysEnabled = bEnable;
            _trayWindowHandle = handle;
            Initialize();
        }

        public static HotKeyManager Instance { get; private set; }

        /// <summary>
        /// Each call builds a fresh manager and makes it Instance; the old one is not torn down
        /// here, but its static array is replaced or cleared by the new Initialize.
        /// </summary>
        public static HotKeyManager CreateOrUpdateHotKeyManager(IntPtr handle, bool bRegisterOnInitialize = true, bool bEnable = true)
        {
            Instance = new HotKeyManager(handle, bRegisterOnInitialize, bEnable);
            return Instance;
        }

        public bool IsRegisterSuccess() => _success;

        public void Initialize()
        {
            // Stays true on the disable path, so IsRegisterSuccess reports success even if
            // unregistering fails.
            var ret = true;
            if (_bHotKeysEnabled)
            {
                // Must run before CreateHotKeys: the open-app event takes the delegate present at
                // creation, and without this step it would be built with a null handler.
                RegisterEvents();
                ret = CreateHotKeys();
            }
            else
            {
                // Unregisters every action number from the tray window whether or not it was
                // registered, and its result is not used.
                UnregisterEvents();
                UnregisterAllHotKeys();
                _hotKeyEvents = null;
            }
            _success = ret;
        }

        public async Task ProcessHotKey(HotKeyActionID actionID)
        {
            await ProcessHotKey((int)actionID);            
        }

        public async Task ProcessHotKey(int actionId)
        {
            // This only checks that the array exists and that the number is below both
            // HKAID_Invalid and the array length; the element itself may still be null.
            var registered = isHotKeyActionRegistered((HotKeyActionID)actionId);
            if (registered)
            {
                // The EnableHotKeys preference is read again on every press, so a disabled setting
                // blocks the action even while the keys stay registered, and the press falls
                // through to the invalid-action popup.
                registered = await GetHotKeysEnabledFromDB();
            }

            if (registered)
            {
                var processSuccess = false;

                try
                {
                    // A null element yields a null task, and awaiting it throws; the catch logs
                    // this and the press counts as failed.
                    processSuccess = await _hotKeyEvents[actionId]?.ProcessHotKeyAsync();
                }
                catch (Exception ex)
                {
                    LoggingServices.Instance.WriteLine<HotKeyManager>("HotKeyManager. ProcessHotKey - Could not invoke processHotKeyAsync: " + ex.Message, LogLevel.Error);
                }

                if (_notifyUI)
                {
                    // processSuccess is false both when the action returns false and when it
                    // throws.
                    if (processSuccess)
                    {
                        LoggingServices.Instance.WriteLine<HotKeyManager>("HotKeyManager. ProcessHotKey - HotKey pressed:" + ((HotKeyActionID)actionId).ToString(), LogLevel.Information);
                        var sysTray = SystrayAppContext.Instance;
                        // Sends the action's enum name as the payload, with HotKeyDown as the
                        // message type.
                        await sysTray.SendDataToMIVOVEXApp("HotKeyDown", ((HotKeyActionID)actionId).ToString(), "").ConfigureAwait(false);
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<HotKeyManager>("HotKeyManager. ProcessHotKey - action failed:" + ((HotKeyActionID)actionId).ToString(), LogLevel.Error);
                        var id = ((HotKeyActionID)actionId).ToString();
                        await SystrayAppContext.Instance.PopupMIVOVEXNotification("HotKey: " + id + " action failed.", false, true);
                    }
                }
                else
                {
                    _notifyUI = true;
                }
            }
            else
            {
                // Reached alike for out-of-range ids and for hotkeys disabled in the database.
                await SystrayAppContext.Instance.PopupMIVOVEXNotification("HotKey: Invalid hotkey action.", false, false);
            }

        }

        public KeyboardModifier GetModKey(HotKeyActionID keyID)
        {
            var isActionIDValid = isHotKeyActionRegistered(keyID);
            if (!isActionIDValid)
            {
                // MOD_INVALID marks an action that has no slot in the array.
                return KeyboardModifier.MOD_INVALID;
            }

            var id = (int)keyID;

            if (_hotKeyEvents != null)
            {
                return _hotKeyEvents[id].GetModKey();
            }
            else
            {
                LoggingServices.Instance.WriteLine<HotKeyManager>("HotKeyManager. GetModKey. Error: HotKey events is null", LogLevel.Error);
                return KeyboardModifier.MOD_NONE;
            }
        }

        public Keys GetKeyValue(HotKeyActionID keyID)
        {
            var isActionIDValid = isHotKeyActionRegistered(keyID);
            if (!isActionIDValid)
            {
                // Keys.Modifiers serves as the "no key" marker; GetHotKeyPayload treats it as
                // missing and returns null.
                return Keys.Modifiers;
            }

            int id = (int)keyID;
            return _hotKeyEvents[id].GetKeyValue();
        }

        public bool SetHotKey(HotKeyActionID keyID, KeyboardModifier keyMod, Keys keyVal)
        {
            var isActionIDValid = isHotKeyActionRegistered(keyID);
            if (isActionIDValid)
            {
                var id = (int)keyID;
                // Blocks on the async SetHotKey and overwrites _success with its result, so
                // IsRegisterSuccess reflects the latest change.
                _success = _hotKeyEvents[id].SetHotKey(keyMod, keyVal).GetAwaiter().GetResult();
                return _success;
            }
            return false;
        }

        public async Task<bool> ProcessOpenMIVOVEXEvent(int actionID)
        {
            // Handler attached to OpenMIVOVEXEvent by RegisterEvents; it returns true once
            // OpenMIVOVEXApp completes without throwing.
            await SystrayAppContext.Instance.OpenMIVOVEXApp();
            return true;
        }

        public async Task<HotKeyCollectionPayload> GetHotKeyCollection()
        {
            HotKeyCollectionPayload payloadCollection = new HotKeyCollectionPayload();
            List<HotKeyPayload> payloadList = new List<HotKeyPayload>();
            try
            {
                // Only the open-app action is listed, and GetHotKeyPayload returns null on error,
                // so the list can hold a null entry.
                payloadList.Add(GetHotKeyPayload(HotKeyActionID.HKAID_Open_MIVOVEX));
                
                payloadCollection.HotKeyPayloads = payloadList;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystrayAppContext>("HotKeyManager. GetHotKeyCollection. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
                // Errors reach the caller through ErrorMessage rather than as an exception.
                payloadCollection.ErrorMessage = "Exception:" + ex.Message + ex.InnerException?.ToString();
            }            
            // All the work above is synchronous; Task.FromResult only wraps the finished result.
            return await Task.FromResult(payloadCollection);
        }
    
        private async Task<bool> GetHotKeysEnabledFromDB()
        {
            bool enabled = false;
            PreferencesTable enbleHotKeySetting = await SystrayAppContext.Database.GetPreferencesSettingAsync(Constants.Database.HotKeys.EnableHotKeys);
            // A missing row, an Id of 0 or less, or a Value that bool.TryParse rejects all mean
            // disabled; TryParse accepts "true" or "false" in any letter case.
            if (enbleHotKeySetting != null && enbleHotKeySetting.Id > 0)
            {
                bool.TryParse(enbleHotKeySetting.Value, out enabled);
            }       
            return enabled;
        }

        private HotKeyPayload GetHotKeyPayload(HotKeyActionID action)
        {
            try
            {
                var keyMod = KeyboardModifier.MOD_INVALID;
                Keys keyVal = Keys.Modifiers;
                // Reads from the database when the live events are off or lack this action;
                // otherwise the current binding comes from the HotKeyEvent in the array.
                if (!_bHotKeysEnabled || !isHotKeyActionRegistered(action))
                {
                    // Looks the row up by the action's enum name and waits for it synchronously.
                    HotKeyTable hkTable = SystrayAppContext.Database.GetHotKeySettingAsync(action.ToString()).GetAwaiter().GetResult();
                    if (hkTable != null && hkTable.Id > 0)
                    {
                        keyMod = (KeyboardModifier)hkTable.KeyboardModifier;
                        keyVal = (Keys)hkTable.IntValue;
                    }
                    else
                    {
                        // Only the key is restored here, and keyMod stays MOD_INVALID: the
                        // open-app action gets F1, and any other action gets Keys.None.
                        GetDefaultHotKeyEventAndKey(action, out Keys? hotKeyValue);
                        keyVal = hotKeyValue ?? Keys.Modifiers;
                        LoggingServices.Instance.WriteLine<HotKeyManager>("GetHotKeyPayload. Hotkey:" + action.ToString() + " does not exist in db. Restoring to default key. Error: ", LogLevel.Warning);
                    }
                }
                else
                {
                    keyMod = GetModKey(action);
                    keyVal = GetKeyValue(action);
                }

                // Only Keys.Modifiers is rejected; Keys.None passes and is sent as it is.
                if (keyVal == Keys.Modifiers)
                {
                    // Thrown only to reach the catch below, which logs it and returns null.
                    throw new ArgumentNullException("GetHotKeyPayload. Critical Error! Hotkey:" + action.ToString() + " does not exist.");
                }

                var payload = HotKeyModifiers.GetHotKeyDownValues(keyMod);
                // GetHashCode on this int-based enum returns its numeric value, so F1 gives 112.
                payload.HotKeyIntValue = keyVal.GetHashCode();
                payload.HotKeyStrValue = keyVal.ToString();
                payload.HotKeyAction = action;

                return payload;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<HotKeyManager>(
                                                    "HotKeyManager. GetHotKeyPayload. Error: " + ex.Message + ex.InnerException?.ToString(),
                                                    LogLevel.Error);
                return null;
            }
        }

        #region HotKeys
        private bool UnregisterAllHotKeys()
        {
            var success = true;
            try
            {
                // The numeric value of HKAID_Invalid serves as the action count, so ids from 0 up
                // to one below it are covered.
                var size = HotKeyActionID.HKAID_Invalid.GetHashCode();
                for (var i = 0; i < size; i++)
                {
                    var actionID = (HotKeyActionID)i;
                    // The native call comes before && so that it runs for every id even after a
                    // failure; the earlier success value is only combined afterwards.
                    success = UnregisterHotKey(_trayWindowHandle, (int)actionID) && success;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<HotKeyManager>(
                                                    "HotKeyManager. RegisterHotKeyEvent. Error: " + e.Message + e.InnerException?.ToString(),
                                                    LogLevel.Error);
                success = false;
            }

            return success;
        }

        private bool CreateHotKeys()
        {
            var success = true;

            try
            {
                Keys? hotKeyValue;
                hotKeyValue = null;

                var size = HotKeyActionID.HKAID_Invalid.GetHashCode();
                // A new array replaces the old one, dropping the earlier HotKeyEvent objects from
                // it; if a constructor throws, the later slots stay null and success becomes
                // false.
                _hotKeyEvents = new HotKeyEvent[size];

                for (var i = 0; i < size; i++)
                {
                    var actionID = (HotKeyActionID)i;
                    var defaultEvent = GetDefaultHotKeyEventAndKey(actionID, out hotKeyValue);
                    _hotKeyEvents[i] = new HotKeyEvent(_trayWindowHandle, actionID, defaultEvent, hotKeyValue, _bRegisterOnInitialize);
                    // Each iteration combines with success, so a failed registration of any
                    // event is reported.
                    success = _hotKeyEvents[i].IsHotKeyRegisterSuccess && success;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<HotKeyManager>(
                                                    "HotKeyManager. CreateHotKeys. Error: " + e.Message + e.InnerException?.ToString(),
                                                    LogLevel.Error);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Gives the built-in binding for an action: F1 with the current OpenMIVOVEXEvent delegate
        /// for the open-app action, and Keys.None with no handler for any other action.
        /// </summary>
        private HotKeyEventHandler GetDefaultHotKeyEventAndKey(HotKeyActionID actionID, out Keys? hotKeyValue)
        {
            HotKeyEventHandler hotKeyEventHandler;

            if (actionID == HotKeyActionID.HKAID_Open_MIVOVEX)
            {
                hotKeyValue = Keys.F1;
                hotKeyEventHandler = OpenMIVOVEXEvent;
            }
            else
            {
                hotKeyValue = Keys.None;
                hotKeyEventHandler = null;
            }

            return hotKeyEventHandler;
        }

        private void RegisterEvents()
        {
            try
            {
                // Each call adds another copy of the handler, so repeated enabled Initialize calls
                // on the same manager make a later invocation of the event call it more than once.
                OpenMIVOVEXEvent += new HotKeyEventHandler(ProcessOpenMIVOVEXEvent);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<HotKeyManager>(
                                                    "HotKeyManager. RegisterHotKeyEvent. Error: " + e.Message + e.InnerException?.ToString(),
                                                    LogLevel.Error);
            }
        }

        private void UnregisterEvents()
        {
            try
            {
                // Removes one matching copy, the most recently added, and does nothing if none is
                // attached.
                OpenMIVOVEXEvent -= new HotKeyEventHandler(ProcessOpenMIVOVEXEvent);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<HotKeyManager>(
                                                    "HotKeyManager. UnregisterEvents. Error: " + e.Message + e.InnerException?.ToString(),
                                                    LogLevel.Error);
            }
        }

        /// <summary>
        /// True when the array exists and the id is at least 0 and below both the number of
        /// HKAID_Invalid and the array length; for example, -1 or any value past the last action
        /// gives false.
        /// </summary>
        private bool isHotKeyActionRegistered(HotKeyActionID keyID)
        {
            try
            {
                if (_hotKeyEvents != null)
                {
                    int id = keyID.GetHashCode();
                    int invalidAction = HotKeyActionID.HKAID_Invalid.GetHashCode();

                    if ((id >= 0) && (id < invalidAction) && (id < _hotKeyEvents.Length))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<HotKeyManager>(
                                                    "isActionIDValid. UnregisterEvents. Error: " + ex.Message + ex.InnerException?.ToString(),
                                                    LogLevel.Error);
            }

            return false;
        }
        #endregion HotKeys
    }
}
