/*
 * Simple status results for a launch, plus a request that wraps an AGSBridgePayload and a reply
 * that carries a file path and a status.
 */
using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  [Serializable]
  public class LaunchPayload
  {
    public bool Status { get; set; }
  }

  [Serializable]
  public class OverwolfRequestPayload
  {
    public AGSBridgePayload AGSBridgePayload { get; set; }
  }

  [Serializable]
  public class OverwolfPayload
  {
    public string FilePath { get; set; }
    public bool Status { get; set; }
  }
}
