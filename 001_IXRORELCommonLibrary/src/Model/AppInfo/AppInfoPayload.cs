using System;

namespace IXROREL.CommonLibrary.Model.AppInfo
{
  /// <summary>
  /// Version information of the app, written to the tray's log.
  /// </summary>
  [Serializable]
  public class AppInfoPayload
  {
    public string Info { get; set; }
  }
}
