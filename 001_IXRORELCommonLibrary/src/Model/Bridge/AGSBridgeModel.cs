/*
 * Plain [Serializable] data holders for a bridge request, a URL request and a reply. They hold no
 * logic, so which fields must be set, and in what combination, is decided by the code that fills
 * and reads them.
 */
using IXROREL.CommonLibrary.Model.Bridge.Game;
using IXROREL.CommonLibrary.Model.Game;
using System;
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  [Serializable]
  public class AGSBridgePayload
  {
    public bool AGS20Enabled { get; set; }

    public bool Optimize { get; set; }

    public string AppFolder { get; set; }

    public string DllPath { get; set; }

    public string OfflineDetectionPath { get; set; }

    public string DBPath { get; set; }

    public string GameEXEPath { get; set; }

    public string GameID { get; set; }

    public string MethodToCall { get; set; }

    /// <summary>
    /// These are the string arguments for MethodToCall. Like every reference-typed auto-property
    /// here, the list stays null until a caller assigns it.
    /// </summary>
    public List<string> MethodStrArguments { get; set; }

    public OperationType OperationType { get; set; }

    public int Status { get; set; }

    public string CachePath { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// This is the input list of game items. The reply does not reuse it and returns its own list
    /// in DetectedGameLists.
    /// </summary>
    public List<DetectionGameItem> DetectionGameLists { get; set; }

    public bool SimulationEnabled { get; set; }
  }

  [Serializable]
  public class AGSBridgeURLPayload
  {
    public bool ExecuteURL { get; set; }

    public string URL { get; set; }

    public string[] Credentials { get; set; }

    public string PathToStore { get; set; }

    public AGSDownloadType Type { get; set; }
  }

  [Serializable]
  public class AGSBridgeReturnPayload : AGSBridgeBaseReturnPayload
  {
    public List<DetectionGameItem> DetectedGameLists { get; set; }
  }
}
