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
            ulong pixels = (ulong)width * height;
            uint bitrate = pixels > 1920UL * 1080 ? 20000u : pixels > 1280UL * 720 ? 8000u : pixels > 854UL * 480 ? 5000u : 2500u;
            if (fps > 30)
            {
                bitrate = bitrate * 3 / 2;
            }
            return new BitrateValues { defaultBitrate = bitrate };
        }
    }
}
