/*
 * Frame rates stored as their own numbers, so casting to int yields 30 or 60.
 */
namespace IXROREL.CommonLibrary.Model.Capture
{
  
    public enum FPS
    {
        e30 = 30,
        e60 = 60,
        _30FPS = e30,
        _60FPS = e60,
    }
}
