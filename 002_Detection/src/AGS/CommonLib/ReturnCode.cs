namespace AGS.CommonLib
{
   /// <summary>
   /// Results of the detection calls, handed back as an IntPtr; numbers as in
   /// IXROREL.CommonLibrary.Model.Game.DetectionErrorCodes.
   /// </summary>
   public enum ReturnCode
   {
      Ok = 0,
      SUCCESS = 0,
      InvalidInput = 1,
      ERR_DETECTOR_UNKOWN = 2,
      ERR_DETECTOR_INVALID_ARGUMENTS = 3,
      ERR_DETECTOR_DP_MISSING = 4,
      ZipCacheLocationDoesNotExist = 6,
      MissingDirSetting = 10,
      CannotCreateTitleCacheDir = 11,
      InvalidProfileNumber = 12,
      ERR_LOCAL_DATABASE_SCHEME_AGS_GAME_INFO = 15,
      ERR_LOCAL_DATABASE_SCHEME_GAME_AVAILABLE_PROFILE = 16,
      ERR_LOCAL_DATABASE_SCHEME_AGS_GAME_DETECTION = 17,
      CannotConfirmWithoutDetection = 18,
      MissingDetectionData = 19,
      InvalidDetectionData = 20,
      InvalidArguments = 21,
      NoLauncherAppFound = 50,
      NotDetected = 100,
      ProcessExecutionError = 200,
      ERR_DETECTION_STARTER_UNKNOWN = 201,
      HandShakeNotConfirmed = 19229
   }

   /// <summary>
   /// Environments AGSRunner selects with e:name.
   /// </summary>
   public enum AGSEnvironment
   {
      Production,
      Test
   }
}

namespace AGS.CommonLib.Extensions
{
   public static class ReturnCodeExtensions
   {
      /// <summary>
      /// Any code but Ok and NotDetected: NotDetected is an answer, not a failure.
      /// </summary>
      public static bool IsError(this System.IntPtr rc) => !rc.IsOk() && rc.IsNot(ReturnCode.NotDetected);

      public static bool IsOk(this System.IntPtr rc) => rc == System.IntPtr.Zero;

      public static bool IsNot(this System.IntPtr rc, ReturnCode code) => rc.ToInt64() != (long) code;
   }
}
