/*
 * Gathers display, graphics adapter, power, video, global, bezel, platform and color state into
 * one shared AllPayload object and returns it to the caller. InitializeAllComponents drives the
 * run. The adapter list and the sensor registry check finish first, then the display and EDID
 * queries start, then color values are awaited on their own, and the remaining queries run
 * together until Task.WhenAll completes. Each Populate step writes one field of the shared
 * Instance. Apart from the adapter query, each step catches and logs its own exceptions, so a
 * failing source leaves its field as it was while the others still fill. GetRequestPayload unpacks
 * the caller's ValueSet for the steps that need request data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using MIVOVEX.ML.BackgroundSysTray.Display;
using MIVOVEX.ML.BackgroundSysTray.RequestHandlers;
using MIVOVEX.ML.BackgroundSysTray.ServiceModel;
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using PellaRel.ZALSAREL.CoreLibrary.Display.Svc;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;

using Windows.Foundation.Collections;

using Newtonsoft.Json;

namespace MIVOVEX.ML.BackgroundSysTray
{
    public class AllComponentInitializer : BaseServiceHandler
    {
        /// <summary>
        /// Created lazily by the Instance getter and then reused, so every initialization run
        /// writes into and returns the same object; a field whose step fails keeps its value from
        /// an earlier run.
        /// </summary>
        private static AllPayload _instance;
        public static AllPayload Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AllPayload();
                }
                return _instance;
            }
        }

        /// <summary>
        /// out_value is the incoming request set; it is also passed to the platform and bezel
        /// steps, which each read its request_payload entry again themselves.
        /// </summary>
        public async Task<AllPayload> InitializeAllComponents(ValueSet out_value)
        {
            AllRequestPayload request = GetRequestPayload<AllRequestPayload>(out_value);
            // Adapter data is loaded first because PopulatePowerSettings reads it; an exception
            // here is not caught and ends the whole run.
            await PopulateAllGraphicsAdapter();
            await CheckLaceInRegistry();
            List<Task> _tasks = new List<Task>();          
            // Methods added to the list start running at the Add call, and any of them with no
            // real await inside completes synchronously right there.
            _tasks.Add(PopulateDisplayGeneralInfo());
            _tasks.Add(PopulateDisplayInformationSettings());
            // Color values are awaited before the later tasks start; this step builds its request
            // from whatever display list Instance holds at that moment and clears the color data
            // when that list is null or empty.
            await PopulateDisplayColorValues();
            _tasks.Add(PopulatePowerSettings());
            _tasks.Add(PopulateVideoSettings());
            _tasks.Add(PopulateSystemPlatformInfo(out_value));
            _tasks.Add(PopulateGlobalSettings());
            _tasks.Add(PopulateBezelEnable(out_value));
            _tasks.Add(PopulateBezelValues());
            // The collected steps catch their own exceptions, so this WhenAll normally completes
            // without throwing.
            await Task.WhenAll(_tasks);

            return Instance;
        }

        /// <summary>
        /// Re-reads only the adapter list into Instance and returns it, leaving the other fields
        /// untouched; adapter query exceptions propagate to the caller.
        /// </summary>
        public async Task<List<GraphicsAdapterInfoPayload>> RefreshGraphicsAdapterInfoAsync()
        {
            await PopulateAllGraphicsAdapter();
            return Instance._allGraphicsAdapterInfo;
        }

        /// <summary>
        /// Looks up the request_payload key: a value already of type T is returned as is, a string
        /// is parsed as JSON into T, and a missing key or a value of any other type gives null. For
        /// example, a string holding a JSON object becomes a new T with its matching properties
        /// filled.
        /// </summary>
        public T GetRequestPayload<T>(ValueSet valueSet) where T : class
        {
            if (valueSet == null)
            {
                LoggingServices.Instance.WriteLine<T>($"GetRequestPayload. Null", LogLevel.Error);
                // A null set is treated as an error for every caller, not as an empty request.
                throw new ArgumentNullException(nameof(valueSet));
            }

            object requestPayloadObject;
            valueSet.TryGetValue("request_payload", out requestPayloadObject);

            if (requestPayloadObject != null)
            {
                if (requestPayloadObject is T)
                {
                    return requestPayloadObject as T;
                }
                else if (requestPayloadObject is string)
                {
                    return JsonConvert.DeserializeObject<T>(requestPayloadObject as string);
                }
            }
            return null;
        }

        private async Task PopulateDisplayGeneralInfo()
        {
            try
            {
                DisplayHandler displayHandler = new DisplayHandler();
                Instance._displayPayloadCollection = await displayHandler.GetDisplayinfo(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"All Initialization Error Display General Settings. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        /// <summary>
        /// Has no await, so it runs to completion synchronously; the adapter data arrives as a JSON
        /// string and replaces the whole adapter list.
        /// </summary>
        private async Task PopulateAllGraphicsAdapter()
        {
            EscapeCall escapeCall = new EscapeCall();
            string allGraphicsAdapterInfoStatus = escapeCall.GetGraphicsAdapterData(true);
            Instance._allGraphicsAdapterInfo = JsonConvert.DeserializeObject<List<GraphicsAdapterInfoPayload>>(allGraphicsAdapterInfoStatus);
        }

        private async Task PopulateDisplayInformationSettings()
        {
            try
            {
                DisplayEDIDPayload.DisplayEDIDRequestPayload displayEDIDRequestPayload = new DisplayEDIDPayload.DisplayEDIDRequestPayload();
                displayEDIDRequestPayload.ForceEnumeration = true;
                DisplayHandler displayHandler = new DisplayHandler();
                Instance._displayEDIDPayloadCollection = await displayHandler.GetDisplayInformation(displayEDIDRequestPayload).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"All Initialization Error Display Info Settings. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        private async Task CheckLaceInRegistry()
        {
            try
            {
                bool disableLaceValue = await AlsSensorAvailability.GetDisableLaceValueAsync().ConfigureAwait(true);
                // The sensor counts as available exactly when the registry value says the feature
                // is not disabled, so true gives false and false gives true.
                Instance._alsSensorAvailable = disableLaceValue ? false : true;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"All Initialization Error CheckLaceInRegistry. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        private async Task PopulatePowerSettings()
        {
            try
            {
                // When the adapter list is missing or empty, it is queried once more before power
                // data is built.
                if (Instance._allGraphicsAdapterInfo == null || Instance._allGraphicsAdapterInfo.Count < 1)
                {
                    await PopulateAllGraphicsAdapter();
                }

                if (Instance._allGraphicsAdapterInfo != null && Instance._allGraphicsAdapterInfo.Count >= 1)
                {
                    // A fresh list replaces the old one on each run, so entries do not pile up
                    // across runs.
                    Instance._powerFeatureSettings = new List<PowerFeatureSettings>();
                    PowerFeatureSettingsPayload powerFeatureSettingsPayload = PowerManager.GetAllInitializationFeatures();
                    foreach (GraphicsAdapterInfoPayload item in Instance._allGraphicsAdapterInfo)
                    {
                        // Adapters reporting zero pipes are skipped. For the others, the power
                        // entry is matched by adapter id, and List.Find yields null when nothing
                        // matches, which is then added as a null entry.
                        if (item.MaxSupportedPipes > 0)
                        {
                            Instance._powerFeatureSettings.Add(powerFeatureSettingsPayload.PowerFeatureSettings.Find(settings => settings._adapterId == item.AdapterID));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"All Initialization Error Power Settings. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        private async Task PopulateVideoSettings()
        {
            try
            {
                Instance._videoSettings = await VideoHandler.GetMediaFeatures().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"All Initialization Error Video Settings. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        private async Task PopulateGlobalSettings()
        {
            try
            {
                // GetGlobalSettings only awaits an already completed task, so blocking on
                // GetResult returns without waiting; its exceptions land in the catch below.
                Instance._globalSettingsPayload = new GlobalSettings().GetGlobalSettings().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"GlobalSettings_Get_IntegerScaling {ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        private async Task PopulateBezelEnable(ValueSet out_value)
        {
            try
            {
                // The same request_payload entry is read again, this time as a BezelRegistry; an
                // entry of some other non-string type gives null, which is passed on as is.
                BezelRegistry request = GetRequestPayload<BezelRegistry>(out_value);
                Instance._bezelEnable = DisplayCollageMode.GetShowBezelFromRegistry(request);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"PopulateBezelEnable {ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        private async Task PopulateBezelValues()
        {
            try
            {
               Instance._bezelValues = DisplayCollageMode.GetBezelValuesFromRegistry();
               
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"PopulateBezelValues {ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        private async Task PopulateSystemPlatformInfo(ValueSet out_value)
        {
            try
            {
                AllRequestPayload request = GetRequestPayload<AllRequestPayload>(out_value);
                SystemInformationHandler.PlatformInformation platformInfo = new SystemInformationHandler.PlatformInformation();
                // Platform information is updated only when the request carries a platform
                // payload; otherwise the field keeps its previous value.
                if (request != null && request._platformPayload != null)
                    Instance._platformInfo = platformInfo.GetPlatformInfo(request._platformPayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"System_GetPlatformInfo. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }

        private async Task PopulateDisplayColorValues()
        {
            // Each display contributes one input record carrying only its device id as the display
            // id.
            List<MIVOVEX.DataAccessLibrary.Model.DisplayColorInputData> list = new List<MIVOVEX.DataAccessLibrary.Model.DisplayColorInputData>();

            try
            {
                if (Instance._displayPayloadCollection != null && Instance._displayPayloadCollection.DisplayPayloads.Count > 0)
                {
                    foreach (DisplayPayload displayPayload in Instance._displayPayloadCollection.DisplayPayloads)
                    {
                        list.Add(new MIVOVEX.DataAccessLibrary.Model.DisplayColorInputData
                        {
                            DisplayId = displayPayload.DeviceId
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"All Initialization Error PopulateAlsSensorAvailable. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }

            // With no displays, the color data is cleared to null and no service call is made.
            if (list.Count <= 0)
            {
                Instance._allDisplayColorData = null;
                return;
            }

            try
            {
                DisplaySvcInterface displaySvcInterface = new DisplaySvcInterface();
                // The id list is sent as JSON together with a fixed identifier string, and the
                // reply is parsed as a list of color registry values; on failure the previous
                // color data stays.
                string displayData = await displaySvcInterface.GetDisplayData("c4e8522f-7aa0-4245-94af-79ed3bc90074", JsonConvert.SerializeObject(list)).ConfigureAwait(true);
                Instance._allDisplayColorData = JsonConvert.DeserializeObject<List<DisplayColorRegistryValues>>(displayData);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<AllComponentInitializer>($"All Initialization Error PopulateDisplayColorValues. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
            }
        }
    }
}
