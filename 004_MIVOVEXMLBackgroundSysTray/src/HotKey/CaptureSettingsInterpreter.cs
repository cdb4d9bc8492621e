/*
 * Turns an FPS setting into a frame rate: _30FPS gives 30, _60FPS gives 60, and any other value,
 * including an undefined cast, also gives 30.
 */
using IXROREL.CommonLibrary.Model.Capture;

namespace MIVOVEX.ML.BackgroundSysTray.HotKey
{
    public static class CaptureSettingsInterpreter
    {
        public static uint GetFPSFromEnum(FPS e)
        {
            switch (e)
            {
                case FPS._30FPS:
                    {
                        return 30;
                    }
                case FPS._60FPS:
                    {
                        return 60;
                    }
                default:
                    {
                        return 30;
                    }
            }
        }
    }
}
