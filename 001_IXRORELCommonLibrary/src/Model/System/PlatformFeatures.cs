/*
 * Serializable feature flags for one machine, grouped as Direct3D, display, media processing, and
 * the installed driver and control panel kind; each class holds only boolean properties with no
 * logic.
 */
using System;

namespace IXROREL.CommonLibrary.Model.System
{
  [Serializable]
  public class D3DFeatures
  {
    public bool AdaptiveTessellation { get; set; }
    public bool TextureFiltering { get; set; }
  }

  [Serializable]
  public class DisplayGraphicsFeatures
  {
    public bool AdaptiveSync { get; set; }
  }

  /// <summary>
  /// Ten media processing flags, one property per feature, all false on a new instance.
  /// </summary>
  [Serializable]
  public class MediaFeatures
  {
    public bool CVT { get; set; }
    public bool FaceModeDetection { get; set; }
    public bool Denoise { get; set; }
    public bool StandardColorCorrection { get; set; }
    public bool Sharpness { get; set; }
    public bool SkinToneEnhancement { get; set; }
    public bool AutoContrastEnhancement { get; set; }
    public bool ImageStabilization { get; set; }
    public bool GamutCompression { get; set; }
    public bool GamutExpansion { get; set; }
  }

  /// <summary>
  /// Kind of driver and control panel installed, as read from the driver's registry keys.
  /// </summary>
  [Serializable]
  public class DriverCUIInfo
  {
    /// <summary>
    /// Each flag is set on its own; no rule here ties one to another.
    /// </summary>
    public bool IsUWDDriver { get; set; }
    public bool HasNonStoreCUI { get; set; }
    public bool IsDCHDriver { get; set; }
    public bool IsDCDriver { get; set; }
    public bool CanLaunchStoreAppForDC { get; set; }
    public bool IsNewBackendAvailable { get; set; }
  }
}
