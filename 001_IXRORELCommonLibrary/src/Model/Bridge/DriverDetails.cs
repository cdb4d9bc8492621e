/*
 * Serializable data for a driver update check. UpdateRequestPayload carries the language, country
 * and app-data path in; DriverUpdateInfo brings back a session id with inventory, devices, an
 * update count and error text. Each Device may point to an AvailableUpdate. Nothing here ties
 * UpdateCount to the length of Devices.
 */
using System;
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  [Serializable]
  public sealed class UpdateRequestPayload
  {
    public string Language { get; set; }
    public string Country { get; set; }
    public string AppDataPath { get; set; }
  }

  [Serializable]
  public sealed class DriverUpdateInfo : BaseBridgeModel
  {
    /// <summary>
    /// The type is unsigned 64-bit, so a session id can never be negative.
    /// </summary>
    public UInt64 SessionId { get; set; }
    public List<SystemInventory> SystemInventories { get; set; }
    public List<Device> Devices { get; set; }
    public string LogDirectory { get; set; }
    public int UpdateCount { get; set; }
    public string ErrorMsg { get; set; }
    public bool NoDSA { get; set; }
  }

  [Serializable]
  public sealed class SystemInventory
  {
    public string Category { get; set; }
    public string Name { get; set; }
    public string DriverVersion { get; set; }
    /// <summary>
    /// The date is kept as a string, so its format is whatever the code filling it chooses.
    /// </summary>
    public string DriverDate { get; set; }
    public string ShortDescription { get; set; }
  }

  [Serializable]
  public sealed class Device
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public string Category { get; set; }
    public string CurrentDriverVersion { get; set; }
    public string DownloadUrl { get; set; }
    public AvailableUpdate AvailableUpdate { get; set; }
  }
}
