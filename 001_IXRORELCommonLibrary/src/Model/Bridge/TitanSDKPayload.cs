using System;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  /// <summary>
  /// Result of a capture SDK command; ErrorCode carries the SDK's return status.
  /// </summary>
  [Serializable]
  public class TitanSDKPayload
  {
    public bool Status { get; set; }
    public string ErrorDescription { get; set; }
    public int ErrorCode { get; set; }
  }

  /// <summary>
  /// Start/stop request for the capture SDK; sizes in pixels, bitrates in kbit/s.
  /// </summary>
  [Serializable]
  public class TitanSDKRequestPayload
  {
    public CaptureSDKCommand Command { get; set; }
    public string DllPath { get; set; }
    public string LocalFilePath { get; set; }
    public string StreamingURL { get; set; }
    public uint StreamingType { get; set; }
    public uint CaptureType { get; set; }
    public uint EnableMouse { get; set; }
    public uint OutWidth { get; set; }
    public uint OutHeight { get; set; }
    public uint DisplayId { get; set; }
    public uint FPS { get; set; }
    public uint Bitrate { get; set; }
    public uint EnableAudio { get; set; }
    public uint AudioBitrate { get; set; }
    public ushort PresetId { get; set; }
  }
}
