/*
 * Handles a preferences request according to its type. Corporate user settings come from platform
 * information. Lock-display reads and writes go through an escape interface that exchanges JSON
 * strings. Each lock-display branch builds a new result payload, fills it in only when the reply
 * parses, and logs exceptions instead of throwing, so callers still receive a payload with default
 * values. A null request or an unhandled type returns null.
 */
using System;
using System.Threading.Tasks;
using MIVOVEX.ML.BackgroundSysTray.Display;
using MIVOVEX.ML.BackgroundSysTray.SystemInformationHandler;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.ControlCenter;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Driver;

namespace MIVOVEX.ML.BackgroundSysTray.Preferences
{
    /// <summary>
    /// Class for invoking the preferences service
    /// </summary>
    public class PreferencesService
    {

        /// <summary>
        /// Method for invoking the preferences service
        /// </summary>
        /// <param name="inputPayload">Input payload is <see cref="PreferencesInputPayload"/> object</param>
        /// <returns>Returns a <see cref="CorporateUserSettingPayload"/> or <see cref="LockDisplayResultPayload"/> object, or null</returns>
        public async Task<object> Invoke(PreferencesInputPayload inputPayload)
        {
            // A missing request returns null without throwing, just as an unknown type does in the
            // default branch.
            if (inputPayload == null)
            {
                return null;
            }

            switch (inputPayload.Type)
            {
                case PreferenceGeneralType.Get_CorporateUserSettings:

                    PlatformInformation platformInformation = new PlatformInformation();
                    // This branch has no try block, so an exception from the settings lookup
                    // reaches the caller, unlike the lock-display branches.
                    return platformInformation.GetCorporateUserSetting();

                case PreferenceGeneralType.Get_Lock_Display:
                    // The payload is created before the try block so it is still returned if the
                    // escape call or the parse throws; its fields then keep their defaults.
                    LockDisplayResultPayload lockDisplayGetResultPayload = new LockDisplayResultPayload();
                    try
                    {
                        IEscapeInterface getEscapeInterface = EscapeCall.GetEscapeInterface();
                        string getLockDisplayConfigData = getEscapeInterface.GetLockDisplayConfigData();
                        if (getLockDisplayConfigData != null)
                        {
                            LockDisplayData getLockDisplayData = JsonConvert.DeserializeObject<LockDisplayData>(getLockDisplayConfigData);
                            if (getLockDisplayData != null)
                            {
                                // Supported and Enabled are copied only when the reply reports
                                // Success. A reply with Success false and Supported true therefore
                                // returns a default Supported.
                                if (getLockDisplayData.Success)
                                {
                                    lockDisplayGetResultPayload.Supported = getLockDisplayData.Supported;
                                    lockDisplayGetResultPayload.Enabled = getLockDisplayData.Enabled;
                                }
                            }
                        }
                    }
                    catch (Exception getException)
                    {
                        // The label, the message and the inner exception are joined with no
                        // separator between them.
                        LoggingServices.Instance.WriteLine<PreferencesService>("Invoke. Get_Lock_Display" + getException.Message + getException.InnerException, LogLevel.Error);
                    }

                    return lockDisplayGetResultPayload;

                case PreferenceGeneralType.Set_Lock_Display:
                    LockDisplayResultPayload lockDisplaySetPayload = new LockDisplayResultPayload();
                    try
                    {
                        // The caller's lock-display value is serialized to JSON and passed to the
                        // driver as a string.
                        string data = JsonConvert.SerializeObject(inputPayload.LockDisplayInputPayloadValue);
                        IEscapeInterface escapeInterface = EscapeCall.GetEscapeInterface();
                        string setLockDisplayConfigData = escapeInterface.SetLockDisplayConfigData(data);
                        if (setLockDisplayConfigData != null)
                        {
                            LockDisplayData setLockDisplayData = JsonConvert.DeserializeObject<LockDisplayData>(setLockDisplayConfigData);
                            if (setLockDisplayData != null)
                            {
                                // Only Success is copied back from the set reply, so Supported and
                                // Enabled stay at their defaults in this result.
                                lockDisplaySetPayload.Success = setLockDisplayData.Success;
                            }
                        }
                    }
                    catch (Exception setException)
                    {
                        LoggingServices.Instance.WriteLine<PreferencesService>("Invoke. Set_Lock_Display" + setException.Message + setException.InnerException, LogLevel.Error);
                    }

                    return lockDisplaySetPayload;

                default:
                    return null;
            }
        }


    }
}
