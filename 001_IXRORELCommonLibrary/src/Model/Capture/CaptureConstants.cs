/*
 * Central capture settings: resolution enum values equal pixel heights, there are bitrate lists
 * for video and audio, and helpers map file types to extensions and resolutions to sizes. Every
 * helper falls back to 720p or ".mp4" for input it does not recognise, so none of them throws on
 * an unknown value.
 */
using MIVOVEX.Core.Util;
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Capture
{
  public sealed class CaptureConstants
  {
    /// <summary>
    /// Each member's underlying value is its pixel height, so casting e1080 to int gives 1080.
    /// </summary>
    public enum VideoResolution
    {
      e720 = Height720p,
      e1080 = Height1080p,
      e1440 = Height1440p,
      e2160 = Height2160p
    }

    public const int DefaultWidth = 1280;
    public const int DefaultHeight = 720;
    public const int Height720p = 720;
    public const int Height1080p = 1080;
    public const int Height1440p = 1440;
    public const int Height2160p = 2160;

    /// <summary>
    /// The numeric suffix is the value divided by 1000; for example, Bitrate_15 is 15000.
    /// </summary>
    public const int Bitrate_2 = 2000;

    public const int Bitrate_3 = 3000;

    public const int Bitrate_5 = 5000;

    public const int Bitrate_8 = 8000;

    public const int Bitrate_10 = 10000;

    public const int Bitrate_15 = 15000;

    public const int Bitrate_20 = 20000;

    public const int Bitrate_30 = 30000;

    public const int Bitrate_45 = 45000;

    public const int Bitrate_66 = 66000;

    public const int Bitrate_85 = 85000;

    /// <summary>
    /// Zero is kept as the first option in both audio lists below.
    /// </summary>
    public const int AudioBitrate_Default = 0;
    public const int AudioBitrate_64 = 64;
    public const int AudioBitrate_96 = 96;
    public const int AudioBitrate_128 = 128;
    public const int AudioBitrate_160 = 160;
    public const int AudioBitrate_192 = 192;
    public const int AudioBitrate_224 = 224;
    public const int AudioBitrate_256 = 256;
    public const int AudioBitrate_288 = 288;
    public const int AudioBitrate_320 = 320;

    public const int FPS30 = 30;
    public const int FPS60 = 60;

    public const int VMDelayInMs = 100;

    /// <summary>
    /// The lists hold doubles while the constants are ints, so each entry is widened implicitly;
    /// for example, 2000 becomes 2000.0.
    /// </summary>
    public static readonly List<double> BitrateList = new List<double> { Bitrate_2, Bitrate_3, Bitrate_5, Bitrate_8, Bitrate_10, Bitrate_15, Bitrate_20, Bitrate_30, Bitrate_45, Bitrate_66, Bitrate_85 };
    public static readonly List<double> LocalAudioBitrateList = new List<double> { AudioBitrate_Default, AudioBitrate_64, AudioBitrate_96, AudioBitrate_128, AudioBitrate_160, AudioBitrate_192, AudioBitrate_224, AudioBitrate_256, AudioBitrate_288, AudioBitrate_320 };
    /// <summary>
    /// Streaming offers only two audio choices, 0 and 128, against ten choices for local audio.
    /// </summary>
    public static readonly List<double> StreamingAudioBitrateList = new List<double> { AudioBitrate_Default, AudioBitrate_128 };

    /// <summary>
    /// FLV is the only type mapped specially; MP4 and any other value return ".mp4".
    /// </summary>
    public static string GetFileTypeString(VideoFileType type)
    {
      switch (type)
      {
        case VideoFileType.FLV:
          return ".flv";
        case VideoFileType.MP4:
        default:
          return ".mp4";
      }
    }

    /// <summary>
    /// Returns the pair as (width, height); for example, e1440 gives (2560, 1440). An undefined
    /// enum value falls to the default of 1280 by 720.
    /// </summary>
    public static CustomTuple<int, int> GetHeightAndWidthFromEnum(VideoResolution res)
    {
      int width;
      int height;
      switch (res)
      {
        case VideoResolution.e720:
          width = DefaultWidth;
          height = Height720p;
          break;
        case VideoResolution.e1080:
          // Each width paired with its height gives a 16:9 frame, as 1920/1080 and 1280/720 both
          // reduce to 16/9.
          width = 1920;
          height = Height1080p;
          break;
        case VideoResolution.e1440:
          width = 2560;
          height = Height1440p;
          break;
        case VideoResolution.e2160:
          width = 3840;
          height = Height2160p;
          break;
        default:
          width = DefaultWidth;
          height = Height720p;
          break;
      }

      return new CustomTuple<int, int>(width, height);
    }

    /// <summary>
    /// This reverses the enum values, and only an exact height matches. For example, 1000 and 2000
    /// both return e720, not the nearest resolution.
    /// </summary>
    public static VideoResolution GetVideoResolutionFromHeight(int height)
    {
      switch (height)
      {
        case Height2160p:
          return VideoResolution.e2160;
        case Height1440p:
          return VideoResolution.e1440;
        case Height1080p:
          return VideoResolution.e1080;
        case Height720p:    // Default
        default:
          return VideoResolution.e720;
      }
    }
  }
}
