using System;

namespace IXROREL.CommonLibrary.Model.Bridge.Game
{
  /// <summary>
  /// Common result of an AGS operation; Data carries the operation's text answer, if any.
  /// </summary>
  [Serializable]
  public class AGSBridgeBaseReturnPayload
  {
    public bool Success { get; set; }

    public string ErrorMessage { get; set; }

    public int ErrorCode { get; set; }

    public string Data { get; set; }
  }
}
