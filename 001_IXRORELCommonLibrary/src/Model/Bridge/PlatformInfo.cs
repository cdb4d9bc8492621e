/*
 * Holds the system description sent to the UI and the request that asks for it. PlatformPayload
 * goes in with the app folder and the UI's localized words. PlatformInfo comes back with operating
 * system, processor, board, memory, disk and monitor text, plus one GraphicsPayloadInfo per
 * adapter keyed by adapter name. Most values are strings, so a caller displays them as text rather
 * than computing with them.
 */
using System;
using System.Collections.Generic;
using IXROREL.CommonLibrary.Model.System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  /// <summary>
  /// System description shown on the system information page; GraphicsInfo is keyed by adapter
  /// name.
  /// </summary>
  [Serializable]
  public class PlatformInfo
  {
    public string OSName { get; set; }
    public string OSVersion { get; set; }
    public string SysMemory { get; set; }
    public string SysProcessor { get; set; }
    public string SysProcessorCoreCount { get; set; }
    public string SysProcessorSpeed { get; set; }
    public string SysProcessorMfgr { get; set; }
    public string BoardManufacturer { get; set; }
    public string BoardSerialNumber { get; set; }
    public string SysType { get; set; }
    public bool SysIsMobile { get; set; }
    public string SysHardDisk { get; set; }
    public string DispMonitor { get; set; }
    /// <summary>
    /// HasIntelAdapter applies to the whole platform, while each adapter entry also carries its own
    /// IsIntelAdapter.
    /// </summary>
    public bool HasIntelAdapter { get; set; }
    public CoreFamily CoreFamily { get; set; }
    /// <summary>
    /// Keys are adapter names, so two adapters with the same name cannot both be stored; adding a
    /// duplicate key through Add throws.
    /// </summary>
    public Dictionary<string, GraphicsPayloadInfo> GraphicsInfo { get; set; }
  }

  [Serializable]
  public class GraphicsPayloadInfo : BaseBridgeModel
  {
    public string GfxVendorID { get; set; }
    public string GfxDeviceID { get; set; }
    public string GfxRevisionID { get; set; }
    public string GfxSubsytemID { get; set; }
    public string GfxDriverVersion { get; set; }
    public string GfxName { get; set; }
    public string SharedMemorySize { get; set; }
    public string DedicatedMemorySize { get; set; }
    public bool IsIntelAdapter { get; set; }
    public string GfxDirectXVersion { get; set; }
    public string GfxShaderVersion { get; set; }
    public string GfxOpenGLVersion { get; set; }
    public string GfxOpenCLVersion { get; set; }
    public string GfxVulkanVersion { get; set; }
    /// <summary>
    /// MaxSupportedPipes is text here, unlike the int property of GraphicsAdapterInfoPayload.
    /// </summary>
    public string MaxSupportedPipes { get; set; }
    public string GfxGOPVersion { get; set; }
    public CoreFamily GenCoreFamily { get; set; }
    /// <summary>
    /// Sysman data for this adapter, with the same shape as the entries of SysmanAllPayloadInfo.
    /// </summary>
    public SysmanPayload SysmanPayload { get; set; }
  }

  /// <summary>
  /// Request for PlatformInfo: the app folder and the UI's localized words for units and names.
  /// </summary>
  [Serializable]
  public class PlatformPayload
  {
    public string AppFolder { get; set; }
    public string LocalizedDisplayName { get; set; }
    public string LocalizedDualChannel { get; set; }
    public string LocalizedSingleChannel { get; set; }
    /// <summary>
    /// LocalizedGB, LocalizedMB and LocalizedMHz are unit words supplied by the UI for the size and
    /// speed texts.
    /// </summary>
    public string LocalizedGB { get; set; }
    public string LocalizedMB { get; set; }
    public string LocalizedMHz { get; set; }
  }
}
