/*
 * Describes a full video profile as one AllVideoSettings object with one payload per feature. The
 * single-slider features (contrast enhancement, sharpness, skin tone and noise reduction) share
 * VideoValuePayload's enable flag and value. The colour corrections carry several floats, film
 * mode detection carries only a flag, and input range carries an enum. Each payload has a
 * parameterless constructor next to one that sets all fields at once, and VideoResultPayload
 * reports the outcome.
 */
using System;
using IXROREL.CommonLibrary.Model.Settings;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  /// <summary>
  /// One video profile as applied to the driver's media keys (Video_AllSettings).
  /// </summary>
  [Serializable]
  public class AllVideoSettings
  {
    public VideoContrastEnhancementPayload ContrastEnhancement { get; set; }
    public VideoStandardColorCorrectionPayload SCC { get; set; }
    public VideoTotalColorCorrectionPayload TCC { get; set; }
    public VideoSharpnessPayload Sharpness { get; set; }
    public VideoSkinToneEnhancementPayload SkinTone { get; set; }
    public VideoNoiseReductionPayload NoiseReduction { get; set; }
    public VideoFilmModeDetectionPayload FilmModeDetection { get; set; }
    public VideoInputRangePayload InputRange { get; set; }
  }

  [Serializable]
  public class VideoStandardColorCorrectionPayload
  {
    public bool bEnabled { get; set; }
    public float Brightness { get; set; }
    public float Contrast { get; set; }
    public float Hue { get; set; }
    public float Saturation { get; set; }

    /// <summary>
    /// Declaring the full constructor removes the implicit parameterless one, so this empty
    /// constructor must stay for serializers that create the object first and set its properties
    /// afterwards.
    /// </summary>
    public VideoStandardColorCorrectionPayload() { }

    public VideoStandardColorCorrectionPayload(bool enabled, float brightness, float contrast, float hue, float saturation)
    {
      bEnabled = enabled; Brightness = brightness; Contrast = contrast; Hue = hue; Saturation = saturation;
    }
  }

  [Serializable]
  public class VideoTotalColorCorrectionPayload
  {
    public bool bEnabled { get; set; }
    public float Red { get; set; }
    public float Green { get; set; }
    public float Blue { get; set; }
    public float Cyan { get; set; }
    public float Magenta { get; set; }
    public float Yellow { get; set; }

    public VideoTotalColorCorrectionPayload() { }

    public VideoTotalColorCorrectionPayload(bool enabled, float red, float green, float blue, float cyan, float magenta, float yellow)
    {
      bEnabled = enabled; Red = red; Green = green; Blue = blue; Cyan = cyan; Magenta = magenta; Yellow = yellow;
    }
  }

  /// <summary>
  /// Shape of the single-slider video settings: an enable flag and a value.
  /// </summary>
  [Serializable]
  public class VideoValuePayload
  {
    public bool bEnabled { get; set; }
    public float Value { get; set; }

    public VideoValuePayload() { }

    /// <summary>
    /// Derived classes reach this constructor through base(enabled, value), so bEnabled and Value
    /// are assigned in one place.
    /// </summary>
    public VideoValuePayload(bool enabled, float value)
    {
      bEnabled = enabled; Value = value;
    }
  }

  [Serializable]
  public class VideoContrastEnhancementPayload : VideoValuePayload
  {
    /// <summary>
    /// The empty constructors of the derived classes implicitly chain to VideoValuePayload(),
    /// leaving bEnabled false and Value 0.
    /// </summary>
    public VideoContrastEnhancementPayload() { }
    public VideoContrastEnhancementPayload(bool enabled, float value) : base(enabled, value) { }
  }

  [Serializable]
  public class VideoSharpnessPayload : VideoValuePayload
  {
    public VideoSharpnessPayload() { }
    public VideoSharpnessPayload(bool enabled, float value) : base(enabled, value) { }
  }

  [Serializable]
  public class VideoSkinToneEnhancementPayload : VideoValuePayload
  {
    public VideoSkinToneEnhancementPayload() { }
    public VideoSkinToneEnhancementPayload(bool enabled, float value) : base(enabled, value) { }
  }

  [Serializable]
  public class VideoNoiseReductionPayload : VideoValuePayload
  {
    public VideoNoiseReductionPayload() { }
    public VideoNoiseReductionPayload(bool enabled, float value) : base(enabled, value) { }
  }

  [Serializable]
  public class VideoFilmModeDetectionPayload
  {
    /// <summary>
    /// Film mode detection has no strength value, only on or off.
    /// </summary>
    public bool bEnabled { get; set; }

    public VideoFilmModeDetectionPayload() { }

    public VideoFilmModeDetectionPayload(bool enabled)
    {
      bEnabled = enabled;
    }
  }

  [Serializable]
  public class VideoInputRangePayload
  {
    /// <summary>
    /// A payload built with the empty constructor holds the zero value of VideoInputRangeEnum.
    /// </summary>
    public VideoInputRangeEnum InputRange { get; set; }

    public VideoInputRangePayload() { }

    public VideoInputRangePayload(VideoInputRangeEnum inputRange)
    {
      InputRange = inputRange;
    }
  }

  /// <summary>
  /// Result of a video setting request.
  /// </summary>
  [Serializable]
  public class VideoResultPayload
  {
    public bool Success { get; set; }
  }
}
