using System;
using System.Diagnostics;
using AGS.Core.Data.Database.Models;
using AGS.CommonLib;
using static Detection.Common;

namespace Detection.Starters
{
   class UplayGameStarter : GameStarter
   {
      public override IntPtr StartApp(int titleId, AgsGameStartupArgument args, AgsGameDetectionStatus info)
      {
         try
         {
            // Empty arguments are rejected since they form the link.
            if (string.IsNullOrWhiteSpace(args.Arguments))
               return Exit(ReturnCode.InvalidArguments);

            var installPath = Common.GetUplayParameterFromRegistry("InstallDir");
            if (string.IsNullOrWhiteSpace(installPath))
               return Exit(ReturnCode.NoLauncherAppFound);

            var psi = new ProcessStartInfo
            {
               CreateNoWindow = true,
               FileName = installPath + "\\Uplay.exe",
               Arguments = "\"uplay://launch/" + args.Arguments.Trim() + "/0\""
            };

            var proc = Process.Start(psi);

            // Ok means only that Uplay.exe started, not that the game did.
            return proc == null ? Exit(ReturnCode.ProcessExecutionError) : Exit(ReturnCode.Ok);
         }
         catch (Exception)
         {
            return Exit(ReturnCode.ProcessExecutionError);
         }
      }
   }
}
