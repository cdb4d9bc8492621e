/*
 * Answers two display requests as JSON, each on a pool thread. Both hold EnumerationLock while
 * they enumerate displays and read DisplayManager's adapter list, so one request cannot rebuild
 * the list while another walks it. GetDisplayinfo always enumerates, passing its overwrite flag
 * on. GetDisplayInformation enumerates only when forced or when no adapter is known yet.
 * Serialization happens after the lock is released, because each request builds its own local
 * collection.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge.Display;
using MIVOVEX.ML.BackgroundSysTray.Display;
using MIVOVEX.ML.BackgroundSysTray.Display.EDID;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Display
{
    /// <summary>
    /// JSON answers of the display information requests, built from the tray's DisplayManager and
    /// DisplayEDID.
    /// </summary>
    public class DisplayHandlerCore
    {
        /// <summary>
        /// DisplayManager rebuilds its static display list on every enumeration and DisplayEDID
        /// decodes into static fields: one request at a time.
        /// </summary>
        private static readonly object EnumerationLock = new object();

        /// <summary>
        /// Enumerates the displays again and lists each one with its current, preferred and
        /// supported modes (DisplayPayloadCollection).
        /// </summary>
        public Task<string> GetDisplayinfo(bool overwrite)
        {
            return Task.Run(() =>
            {
                var collection = new DisplayPayloadCollection { DisplayPayloads = new List<DisplayPayload>() };
                lock (EnumerationLock)
                {
                    // The overwrite argument is passed straight through. The adapter loop runs
                    // right after this call, still inside the lock.
                    DisplayManager.EnumDisplayDevicesAsync(overwrite);
                    foreach (DisplayAdapter adapter in DisplayManager.DisplayAdaptersList)
                    {
                        // DeviceId is the adapter's displayUID as a string. A null ModeTable gives
                        // an empty Modes list instead of null.
                        collection.DisplayPayloads.Add(new DisplayPayload
                        {
                            DeviceId = adapter.displayUID.ToString(),
                            DisplayName = adapter.moitorName,
                            OSDeviceName = adapter.OSDeviceName,
                            ConnectorType = adapter.monitorType,
                            IntelAdapter = adapter.intelAdapter,
                            Active = adapter.Active,
                            Primary = adapter.Primary,
                            XPos = adapter.xPos,
                            YPos = adapter.yPos,
                            OperationMode = adapter.OpMode.ToString(),
                            CurrentMode = ToPayload(adapter.CurrentMode),
                            OptimalMode = ToPayload(adapter.OptimalMode),
                            Modes = (adapter.ModeTable ?? new List<DisplayMode>()).Select(ToPayload).ToList()
                        });
                    }
                }
                // An empty adapter list still serializes as a collection with an empty
                // DisplayPayloads list.
                return JsonConvert.SerializeObject(collection);
            });
        }

        /// <summary>
        /// EDID-derived information (DisplayEDIDPayloadCollection) of every enumerated display; the
        /// displays are enumerated first when asked to or when none is known yet.
        /// </summary>
        public Task<string> GetDisplayInformation(string json)
        {
            return Task.Run(() =>
            {
                var request = JsonConvert.DeserializeObject<DisplayEDIDPayload.DisplayEDIDRequestPayload>(json);
                var collection = new DisplayEDIDPayload.DisplayEDIDPayloadCollection { DisplayEDIDPayloads = new List<DisplayEDIDPayload.GeneralInformation>() };
                lock (EnumerationLock)
                {
                    // For example, with ForceEnumeration false and two known adapters, no
                    // enumeration happens and two entries are returned. Enumeration here always
                    // passes false for overwrite.
                    if (request.ForceEnumeration || DisplayManager.DisplayAdaptersList.Count == 0)
                    {
                        DisplayManager.EnumDisplayDevicesAsync(false);
                    }
                    foreach (DisplayAdapter adapter in DisplayManager.DisplayAdaptersList)
                    {
                        // Each entry is decoded inside the lock, in adapter-list order, so the
                        // static EDID fields belong to one adapter at a time.
                        collection.DisplayEDIDPayloads.Add(DisplayEDID.GetDisplayInformation(adapter.displayUID));
                    }
                }
                // The count is logged after the lock is released, from the local collection.
                LoggingServices.Instance.WriteLine<DisplayHandlerCore>("GetDisplayInformation. Displays: " + collection.DisplayEDIDPayloads.Count, LogLevel.Debug);
                return JsonConvert.SerializeObject(collection);
            });
        }

        /// <summary>
        /// The enum fields are cast to int, so the JSON carries their numbers rather than their
        /// names.
        /// </summary>
        private static DisplayModePayload ToPayload(DisplayMode mode)
        {
            return new DisplayModePayload
            {
                Width = mode.Width,
                Height = mode.Height,
                RefreshRate = mode.RefreshRate,
                Interlaced = mode.Interlaced,
                IsCustom = mode.IsCustom,
                Scaling = (int)mode.Scaling,
                Orientation = (int)mode.Orientation,
                SupportedScaling = (int)mode.SupportedScaling
            };
        }
    }
}
