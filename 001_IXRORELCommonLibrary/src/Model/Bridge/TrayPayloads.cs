using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  /// <summary>
  /// Turns the hotkeys on or off.
  /// </summary>
  [Serializable]
  public class HotKeyTogglePayload
  {
    public bool Enable { get; set; }
  }

  /// <summary>
  /// Outcome of a hotkey request; Error holds the reason of a failure.
  /// </summary>
  [Serializable]
  public class HotKeyResult
  {
    public bool Success { get; set; }

    public string Error { get; set; }
  }

  /// <summary>
  /// The app's translations of the tray icon's text and menu.
  /// </summary>
  [Serializable]
  public class LocalizationPayload
  {
    public string LocalizedAppName { get; set; }

    public string MenuItemOpenApp { get; set; }

    public string MenuItemExit { get; set; }

    public bool RightToLeft { get; set; }
  }

  [Serializable]
  public class LocalizationResult
  {
    public bool Success { get; set; }
  }

  /// <summary>
  /// Shows (true) or hides (false) the tray icon.
  /// </summary>
  [Serializable]
  public class TrayIconPayload
  {
    public bool Value { get; set; }
  }

  [Serializable]
  public class TrayIconReturnPayload
  {
    public TrayIconReturnPayload(bool success)
    {
      Success = success;
    }

    public bool Success { get; set; }
  }
}
