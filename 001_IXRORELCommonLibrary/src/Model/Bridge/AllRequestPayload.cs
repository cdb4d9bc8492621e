/*
 * Gathers display, EDID, power, media, platform, adapter, bezel and color data into one sealed
 * reply object, and wraps a platform payload as the matching request. AllPayload inherits Log and
 * AdapterID from BaseBridgeModel; AllRequestPayload does not, so the request carries no adapter
 * identity of its own.
 */
using IXROREL.CommonLibrary.Model.Bridge.Display;
using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  [Serializable]
  public sealed class AllPayload : BaseBridgeModel
  {
    public DisplayPayloadCollection _displayPayloadCollection { get; set; }

    /// <summary>
    /// The type is the collection nested inside DisplayEDIDPayload, not a standalone class.
    /// </summary>
    public DisplayEDIDPayload.DisplayEDIDPayloadCollection _displayEDIDPayloadCollection { get; set; }

    public global::System.Collections.Generic.List<PowerFeatureSettings> _powerFeatureSettings { get; set; }

    public MediaFeaturesPayload _videoSettings { get; set; }

    public PlatformInfo _platformInfo { get; set; }

    public global::System.Collections.Generic.List<GlobalSettingsPayload> _globalSettingsPayload { get; set; }

    public global::System.Collections.Generic.List<GraphicsAdapterInfoPayload> _allGraphicsAdapterInfo { get; set; }

    /// <summary>
    /// Despite its name, this holds a DisplayResultPayload; the bezel figures themselves are in
    /// _bezelValues.
    /// </summary>
    public DisplayResultPayload _bezelEnable { get; set; }

    public bool _alsSensorAvailable { get; set; }

    public DisplayBezelPayload _bezelValues { get; set; }

    public global::System.Collections.Generic.List<DisplayColorRegistryValues> _allDisplayColorData { get; set; }
  }

  [Serializable]
  public class AllRequestPayload
  {
    public PlatformPayload _platformPayload { get; set; }
  }
}
