/*
 * Turns capture-setting enum values into the concrete settings they stand for: frame rate, video
 * size, file extension or audio bitrate. The constructor keeps the key, picks one of four private
 * getters by the key's runtime type name, and stores that getter's result in Value as an object.
 * Callers must cast Value to uint, CustomTuple<int,int> or string to match the enum. A key of any
 * other type leaves Value null. Two instances are equal when their keys are equal.
 */
using MIVOVEX.Core.Util;

namespace IXROREL.CommonLibrary.Model.Capture
{
    public enum FPSEnum
    {
        e30, e60
    }

    /// <summary>
    /// Member names give the frame height, and GetVideoResolution pairs each one with a width.
    /// </summary>
    public enum VideoResolutionEnum
    {
        e720, e1080, e1440, e2160
    }

    public enum VideoFileTypeEnum
    {
        FLV, MP4
    }

    public enum AudioBitrateEnum
    {
        e64, e96, e120, e128, e192, e224, e256, e288, e320
    }

    /// <summary>
    /// Class CaptureEnumConverter.
    /// </summary>
    /// <typeparam name="T1">Generic type parameter.</typeparam>
    public class CaptureEnumConverter<T1> 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CaptureEnumConverter{T1}"/> class.
        /// </summary>
        /// <param name="enumKey">The enum key.</param>
        public CaptureEnumConverter(T1 enumKey)
        {
            Key = enumKey;

            // Dispatch uses the bare type name of the key. For example, AudioBitrateEnum.e192
            // yields the name "AudioBitrateEnum", so GetAudioBitrate runs and Value becomes
            // 192000.
            Value = GetValueFromKey(enumKey.GetType().Name);
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public T1 Key { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get; private set; }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns><c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Only Key is compared; Value is computed from Key, so equal keys also give equal
            // values.
            CaptureEnumConverter<T1> cp = (CaptureEnumConverter<T1>)obj;

            if (!cp.Key.Equals(Key))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the value from key.
        /// </summary>
        /// <param name="enumType">Type of the enum.</param>
        /// <returns>System.Object.</returns>
        private object GetValueFromKey(string enumType)
        {
            // An unlisted type name returns null rather than throwing, which is how a non-capture
            // key ends up with a null Value.
            switch (enumType)
            {
                case "FPSEnum":
                    return GetFPS();
                case "VideoResolutionEnum":
                    return GetVideoResolution();
                case "VideoFileTypeEnum":
                    return GetVideoFileType();
                case "AudioBitrateEnum":
                    return GetAudioBitrate();
                default:
                    return null;
            }
        }

        private uint GetFPS()
        {
            // A generic T1 cannot be cast straight to an enum, so the key is boxed to object and
            // then unboxed. This runs only after GetValueFromKey has matched the type name.
            FPSEnum keyType = (FPSEnum)(object)Key;

            switch (keyType)
            {
                case FPSEnum.e30:
                    return CaptureConstants.FPS30;
                case FPSEnum.e60:
                    return CaptureConstants.FPS60;
                default:
                    // Reached only by a numeric value outside the declared members, such as
                    // (FPSEnum)5, which falls back to the 30 fps constant.
                    return CaptureConstants.FPS30;
            }
        }

        private CustomTuple<int,int> GetVideoResolution()
        {
            VideoResolutionEnum resolution = (VideoResolutionEnum)(object)Key;

            switch (resolution)
            {
                case VideoResolutionEnum.e720:
                    // Only this case and the default take their width from a constant; the other
                    // widths are written inline, while every height comes from a constant.
                    return new CustomTuple<int, int>(CaptureConstants.DefaultWidth, CaptureConstants.Height720p);
                case VideoResolutionEnum.e1080:
                    return new CustomTuple<int, int>(1920, CaptureConstants.Height1080p);
                case VideoResolutionEnum.e1440:
                    return new CustomTuple<int, int>(2560, CaptureConstants.Height1440p);
                case VideoResolutionEnum.e2160:
                    return new CustomTuple<int, int>(3840, CaptureConstants.Height2160p);
                default:
                    return new CustomTuple<int, int>(CaptureConstants.DefaultWidth, CaptureConstants.DefaultHeight);
            }
        }

        private string GetVideoFileType()
        {
            VideoFileTypeEnum fileType = (VideoFileTypeEnum)(object)Key;

            switch (fileType)
            {
                case VideoFileTypeEnum.FLV:
                    // Each extension includes the leading dot, so it can be appended directly to a
                    // file name.
                    return ".flv";
                case VideoFileTypeEnum.MP4:
                    return ".mp4";
                default:
                    return ".flv";
            }
        }

        private uint GetAudioBitrate()
        {
            AudioBitrateEnum bitrate = (AudioBitrateEnum)(object)Key;

            switch (bitrate)
            {
                case AudioBitrateEnum.e64:
                    // Each bitrate is the number in the member name times 1000; for example, e64
                    // gives 64000.
                    return 64000;
                case AudioBitrateEnum.e96:
                    return 96000;
                case AudioBitrateEnum.e120:
                    return 120000;
                case AudioBitrateEnum.e128:
                    return 128000;
                case AudioBitrateEnum.e192:
                    return 192000;
                case AudioBitrateEnum.e224:
                    return 224000;
                case AudioBitrateEnum.e256:
                    return 256000;
                case AudioBitrateEnum.e288:
                    return 288000;
                case AudioBitrateEnum.e320:
                    return 320000;
                default:
                    // An out-of-range value falls back to 128000, the same result as e128.
                    return 128000;
            }
        }
    }
}
