/*
 * Picks a default encoder bitrate from the pixel count, then raises it by half above FPS30.
 */
using IXROREL.CommonLibrary.Model.Capture;

namespace IXROREL.CommonLibrary.Util
{
    /// <summary>
    /// Default encoder bitrate (kbit/s) for an output size and frame rate.
    /// </summary>
    public static class CaptureBitrate
    {
        public class BitrateValues
        {
            public uint defaultBitrate;
        }

        public static BitrateValues GetBitrateValues(uint width, uint height, uint fps)
        {
            // Multiplied as ulong so large sizes cannot wrap around uint.
            ulong pixels = (ulong)width * height;
            // Thresholds are strict: exactly 1280x720 gets Bitrate_5, not Bitrate_8, and 640x480
            // gets 2500.
            uint bitrate = pixels > 1920UL * 1080 ? CaptureConstants.Bitrate_20 : pixels > 1280UL * 720 ? CaptureConstants.Bitrate_8 : pixels > 854UL * 480 ? CaptureConstants.Bitrate_5 : 2500u;
            if (fps > CaptureConstants.FPS30)
            {
                // Example: 2500 at a rate above FPS30 becomes 2500 * 3 / 2 = 3750; integer
                // division truncates odd results.
                bitrate = bitrate * 3 / 2;
            }
            return new BitrateValues { defaultBitrate = bitrate };
        }
    }
}
