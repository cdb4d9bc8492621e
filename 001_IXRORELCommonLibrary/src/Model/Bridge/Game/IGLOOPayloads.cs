/*
 * Request and reply for IGLOO bridge calls: the request names the bridge type, the game and
 * whether the app made the call, and both sides pass free-form text in Data.
 */
using System;
using IXROREL.CommonLibrary.Model.Game;

namespace IXROREL.CommonLibrary.Model.Bridge.Game
{
  [Serializable]
  public class IGLOORequestPayload
  {
    public AGS_IGLOO_BridgeType BridgeType { get; set; }
    public bool CallFromApp { get; set; }
    public string GameID { get; set; }
    public string Data { get; set; }
  }

  [Serializable]
  public class IGLOOBridgeReturnPayload
  {
    public bool Success { get; set; }
    public string ErrorMessage { get; set; }
    public string Data { get; set; }
  }
}
