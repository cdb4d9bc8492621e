/*
 * Sleep durations in milliseconds: 1000 for one second and 3000 for three.
 */
namespace IXROREL.CommonLibrary.Constants
{
    public static class BstConstants
    {
        public const int sleep_1s = 1000;
        public const int sleep_3s = 3000;
    }
}
