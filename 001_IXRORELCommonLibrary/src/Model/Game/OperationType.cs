namespace IXROREL.CommonLibrary.Model.Game
{
    /// <summary>
    /// Values are explicit, so adding members does not move the existing numbers.
    /// </summary>
    public enum OperationType
    {
        Detect = 0,

        // These next one are not being utilized, this is for future use
        Wrapper = 1,
        LaunchGame = 2,
        LaunchExe = 3,

        // Names of the AGS loader: Invoke runs the loaded library (DetectGame and the rest),
        // OptDownload only checks an optimization download in the cache.
        Invoke = Detect,
        OptDownload = 4
    }
}
