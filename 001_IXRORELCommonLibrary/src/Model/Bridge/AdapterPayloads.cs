using System;
using System.Collections.Generic;
using IXROREL.CommonLibrary.Model.Power;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  /// <summary>
  /// Graphics generation of an adapter, numbered as CoreFamily so that later generations compare
  /// greater.
  /// </summary>
  public enum GenCore
  {
    GEN11 = 3,
    GEN12 = 4,
  }

  /// <summary>
  /// One graphics adapter as reported by the driver; AdapterID (from the base) identifies it.
  /// </summary>
  [Serializable]
  public class GraphicsAdapterInfoPayload : BaseBridgeModel
  {
    public int MaxSupportedPipes { get; set; }

    public GenCore GenCoreFamily { get; set; }
  }

  /// <summary>
  /// Global 3D settings of one adapter; AdapterID (from the base) names the adapter.
  /// </summary>
  [Serializable]
  public class GlobalSettingsPayload : BaseBridgeModel
  {
    public int ApplicationOptimalModeEnable { get; set; }

    public bool ApplicationProfileExist { get; set; }

    public int AdaptiveTessellation { get; set; }
  }

  /// <summary>
  /// Supported and enabled power features of one adapter.
  /// </summary>
  [Serializable]
  public class PowerFeatureSettings
  {
    public LUIDPayload _adapterId { get; set; }

    public List<PowerPlanFeatures> _supportedFeatures { get; set; }

    public List<PowerPlanFeatures> _enabledFeatures { get; set; }
  }

  /// <summary>
  /// Media (video) features of the platform, as returned by the video handler.
  /// </summary>
  [Serializable]
  public class MediaFeaturesPayload
  {
    public IXROREL.CommonLibrary.Model.System.MediaFeatures Features { get; set; }

    public AllVideoSettings Settings { get; set; }
  }

  /// <summary>
  /// The newer driver offered for a device.
  /// </summary>
  [Serializable]
  public sealed class AvailableUpdate
  {
    public string Version { get; set; }
    public string Name { get; set; }
    public string ReleaseDate { get; set; }
    public string Description { get; set; }
    public string LongDescription { get; set; }
  }
}
