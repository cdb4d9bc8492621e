// Stand-in for Windows.Media.Devices.MediaDevice (the Windows audio endpoint list): the default
// render device is the first ALSA playback device under /dev/snd (e.g. "pcmC0D0p"), "" when none.
using System;
using System.IO;
using System.Linq;

namespace Windows.Media.Devices
{
    public enum AudioDeviceRole { Default = 0 }

    public static class MediaDevice
    {
        public static string GetDefaultAudioRenderId(AudioDeviceRole role)
        {
            try
            {
                return Directory.GetFiles("/dev/snd", "pcmC*D*p").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).FirstOrDefault() ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
