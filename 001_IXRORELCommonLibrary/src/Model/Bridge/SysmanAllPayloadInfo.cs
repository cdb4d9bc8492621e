/*
 * Collects sysman data per adapter: the outer payload reports whether the query ran and is
 * supported, and maps each device id to a SysmanPayload whose memory entries are also keyed by
 * string.
 */
using System;
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  /// <summary>
  /// Sysman data of each adapter, keyed by device id.
  /// </summary>
  [Serializable]
  public class SysmanAllPayloadInfo
  {
    public bool Status { get; set; }
    public bool Supported { get; set; }
    /// <summary>
    /// Starts as an empty dictionary, so entries can be added without a null check.
    /// </summary>
    public Dictionary<string, SysmanPayload> SysmanAllPayloads { get; set; } = new Dictionary<string, SysmanPayload>();
  }

  [Serializable]
  public class SysmanPayload
  {
    public SysmanDevicePropertiesPayload DevicePropertiesPayload { get; set; }
    public Dictionary<string, SysmanMemoryPayload> SysmanMemoryPayload { get; set; }
  }

  [Serializable]
  public class SysmanDevicePropertiesPayload
  {
    public string NumberEUs { get; set; }
  }

  [Serializable]
  public class SysmanMemoryPayload
  {
    public string BusWidth { get; set; }
  }
}
