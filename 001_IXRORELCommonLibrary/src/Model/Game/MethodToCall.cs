/*
 * Holds method names as string constants, each value spelled exactly like its constant's name, so
 * callers can pass a method name as text without repeating the literal in several places.
 */
namespace IXROREL.CommonLibrary.Model.Game
{
    public static class MethodToCall
    {
        public const string DetectGame = "DetectGame";
        public const string CreateGameCacheLocation = "CreateGameCacheLocation";
        public const string StartGame = "StartGame";
        public const string RunExternalExecutable = "RunExternalExecutable";

        // Wrapper calls
        public const string ConfirmGameDetection = "ConfirmGameDetection";
        public const string ApplySettings = "ApplySettings";
        public const string RestoreSettings = "RestoreSettings";
        public const string IsProfileActive = "IsProfileActive";


    }
}
