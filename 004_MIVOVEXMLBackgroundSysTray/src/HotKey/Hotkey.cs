using MIVOVEX.ML.BackgroundSysTray.Display;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model;
using IXROREL.CommonLibrary.Model.HotKey;
using IXROREL.CommonLibrary.Model.Settings.Display;
using IXROREL.CommonLibrary.Utilities.DataServiceProvider;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;
using static IXROREL.CommonLibrary.Model.HotKey.KeyboardModifier;

namespace MIVOVEX.ML.BackgroundSysTray.HotKey
{
    /// <summary>
    /// 
    /// This class handles the registration and processing of hotkeys.
    /// </summary>
    /// 
    public class Hotkey
    {

        public event HotKeyEventHandler _openMIVOVEXEvent;
        public event HotKeyEventHandler _rotateEvent;

        // Array of hotkeys supported by system.
        private static HotKeyEvent[] _hotKeyEvents;

        private bool _bRegisterOnInitialize;
        private bool _btoggle;

        bool _success = false;

        public Hotkey(IntPtr handle, string appDataDBPath, bool bRegisterOnInitialize = false, bool bEnable = true)
        {
            _bRegisterOnInitialize = bRegisterOnInitialize;
            _btoggle = bEnable;

            Initialize(handle, appDataDBPath);
        }

        public bool IsRegisterSuccess()
        {
            return _success;
        }

        /// <summary>
        ///  Hotkey system initialization function, creates HotKeyEvent objects stored in array _hotKeyEvents.
        /// </summary>
        /// 
        public void Initialize(IntPtr handle, string appDataPath)
        {
            Keys? base_modKeys;
            base_modKeys = null;
            int numHotkeys = 5;

            bool success = true;


            if (_btoggle)
            {
                this._openMIVOVEXEvent += new HotKeyEventHandler(ProcessOpenMIVOVEXEvent);
                this._rotateEvent += new HotKeyEventHandler(ProcessRotateEvent);

            }
            else
            {
                this._openMIVOVEXEvent += new HotKeyEventHandler(ProcessOpenMIVOVEXEvent);
                this._rotateEvent += new HotKeyEventHandler(ProcessRotateEvent);
            }

            //Create event objects for each HotKeyID supported.
            _hotKeyEvents = new HotKeyEvent[numHotkeys];

            for (int i = 0; i < numHotkeys; i++)
            {
                HotKeyEventHandler onHotKeyTriggered;

                switch ((HotKeyActionID)i)
                {
                    // Open MIVOVEX
                    case HotKeyActionID.OpenMIVOVEX:
                        base_modKeys = Keys.F1;
                        onHotKeyTriggered = this._openMIVOVEXEvent;
                        break;

                    // Rotation 90-degree
                    case HotKeyActionID.RotateDisplayHotkey90Degree:
                        base_modKeys = Keys.Up;
                        onHotKeyTriggered = this._rotateEvent;
                        break;

                    // Rotation 180-degree
                    case HotKeyActionID.RotateDisplayHotkey180Degree:
                        base_modKeys = Keys.Right;
                        onHotKeyTriggered = this._rotateEvent;
                        break;

                    // Rotation 270-degree
                    case HotKeyActionID.RotateDisplayHotkey270Degree:
                        base_modKeys = Keys.Down;
                        onHotKeyTriggered = this._rotateEvent;
                        break;

                    // Rotation Landscape
                    case HotKeyActionID.RotateDisplayHotkeyNone:
                        base_modKeys = Keys.Left;
                        onHotKeyTriggered = this._rotateEvent;
                        break;

                    default:
                        onHotKeyTriggered = null;
                        break;
                }
                if (onHotKeyTriggered != null)
                {
                    _hotKeyEvents[i] = new HotKeyEvent(handle, appDataPath, (HotKeyActionID)i,
                        onHotKeyTriggered,
                        base_modKeys,
                        this._bRegisterOnInitialize, this._btoggle);

                    success &= _hotKeyEvents[i].IsHotkeyRegisterSuccess();
                }
            }

            // After we register all the hotkeys, update display device info because display settings is full init'ed at this point.
            DisplayManager.EnumDisplayDevicesAsync(true);

            _success = success;
        }

        public async Task ProcessHotKey(HotKeyActionID actionID)
        {
            await ProcessHotKey((int)actionID);
        }

        public async Task ProcessHotKey(int actionId)
        {
            if (isActionIDValid((HotKeyActionID)actionId) == true)
            {
                _hotKeyEvents[actionId].ProcessHotKey();
            }
            else
            {
                await SystrayAppContext.Instance.PopupMIVOVEXNotification("Hotkey: Invalid hotkey action.", false);
            }
        }

        /// <summary>
        ///  Returns the modifier keys assigned to a specific action.
        /// </summary>
        /// <param name="keyID">ID representing hotkey action to retrieve.</param>
        /// <returns>KeyboardModifier enum</returns>
        public KeyboardModifier GetModKey(HotKeyActionID keyID)
        {
            if (isActionIDValid(keyID) == false)
            {
                return KeyboardModifier.Invalid;
            }

            int actionId = (int)keyID;

            //Return the modifier keys assigned to a specific action.
            if (_hotKeyEvents != null)
            {
                return _hotKeyEvents[actionId].GetModKey();
            }
            else
            {
                LoggingServices.Instance.WriteLine($"GetModKey. Error: HotKey events is null", LogLevel.Error);

                return KeyboardModifier.noMod;
            }
        }

        /// <summary>
        ///  Returns the hotkey for a specific action.
        /// </summary>
        /// <param name="keyID">ID representing hotkey action to retrieve.</param>
        /// <returns>Virtual key code.</returns>
        public Keys GetKeyValue(HotKeyActionID keyID)
        {
            if (isActionIDValid(keyID) == false)
            {
                return Keys.Modifiers;
            }

            int actionId = (int)keyID;

            return _hotKeyEvents[actionId].GetKeyValue();
        }

        /// <summary>
        /// This functoon sets the hotkey for an action.
        /// </summary>
        /// <param name="keyID"></param>
        /// <param name="keyMod"></param>
        /// <param name="keyVal"></param>
        /// <returns>True if the hotkey was set, false otherwise.</returns>
        public bool SetHotKey(HotKeyActionID keyID, KeyboardModifier keyMod, Keys keyVal)
        {
            if (isActionIDValid(keyID) == false)
            {
                return false;
            }

            int actionId = (int)keyID;

            _success = _hotKeyEvents[actionId].SetHotKey(keyMod, keyVal).Result;

            return _success;
        }

        /// <summary>
        /// Process toggle scaling hotkey.
        /// </summary>
        /// <param name="actionID"></param>
        public async void ProcessToggleScalingEvent(int actionID)
        {
            await SystrayAppContext.Instance.PopupMIVOVEXNotification("Hotkey: Toggle Scaling Implemented.", false);
        }

        /// <summary>
        /// Process open MIVOVEX hotkey.
        /// </summary>
        /// <param name="actionID"></param>
        public async void ProcessOpenMIVOVEXEvent(int actionID)
        {
            await SystrayAppContext.Instance.OpenMIVOVEXApp();
        }

        /// <summary>
        /// Process restore graphics default hotkey. 
        /// Temporarily not implemented
        /// </summary>
        /// <param name="actionID"></param>
        public async void ProcessRestoreGraphicsDefaultEvent(int actionID)
        {
            await SystrayAppContext.Instance.PopupMIVOVEXNotification("Hotkey: Restore Graphics Default not Implemented.", false);
        }

        /// <summary>
        /// Process rotation hotkey.
        /// </summary>
        /// <param name="actionID"></param>
        public async void ProcessRotateEvent(int actionID)
        {
            ProcessRotate(actionID);
        }

        /// <summary>
        /// Process switching display hotkey.
        /// Temporarily not implemented
        /// </summary>
        /// <param name="actionID"></param>
        public async void ProcessDisplaySwitchingOptionEvent(int actionID)
        {
            await SystrayAppContext.Instance.PopupMIVOVEXNotification("Hotkey: Display Switching Options not Implemented.", false);
        }

        /// <summary>
        /// Process display scaling options hotkey.
        /// Temporarily not implemented
        /// </summary>
        /// <param name="actionID"></param>
        public async void ProcessDisplayScalingOptionsEvent(int actionID)
        {
            await SystrayAppContext.Instance.PopupMIVOVEXNotification("Hotkey: Display Scaling Options not Implemented.", false);
        }

        /// <summary>
        ///  Helper function to validate actionID.
        /// </summary>
        /// <param name="keyID">ID representing an action.</param>
        /// <returns>True if the ID is valid, false otherwise</returns>
        private bool isActionIDValid(HotKeyActionID keyID)
        {
            int val = keyID.GetHashCode();
            int maerror = HotKeyActionID.Invalid.GetHashCode();

            if (val < maerror && val < _hotKeyEvents.Length)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Process hotkey for rotation action
        /// </summary>
        /// <param name="actionID"></param>
        private void ProcessRotate(int actionID)
        {
            HotKeyActionID hotKeyActionID = (HotKeyActionID)actionID;

            string systemDisplayId = DisplayManager.GetPrimaryDisplayID().ToString(CultureInfo.InvariantCulture);

            switch (hotKeyActionID)
            {
                case HotKeyActionID.RotateDisplayHotkey90Degree:
                    DisplayManager.SetDisplayOrientation(systemDisplayId, DCRotation.Rotate90Degree);
                    break;

                case HotKeyActionID.RotateDisplayHotkey180Degree:
                    DisplayManager.SetDisplayOrientation(systemDisplayId, DCRotation.Rotate180Degree);
                    break;

                case HotKeyActionID.RotateDisplayHotkey270Degree:
                    DisplayManager.SetDisplayOrientation(systemDisplayId, DCRotation.Rotate270Degree);
                    break;

                case HotKeyActionID.RotateDisplayHotkeyNone:
                    DisplayManager.SetDisplayOrientation(systemDisplayId, DCRotation.Landscape);
                    break;

                default:
                    {
                        LoggingServices.Instance.WriteLine($"HotKey. Invalid Rotation Angle", LogLevel.Trace);
                        break;
                    }
            };
            LoggingServices.Instance.WriteLine($"HotKey. Rotation Hotkey Processed.", LogLevel.Trace);
        }
    }
}
