using System;
using System.Diagnostics;
using AGS.Core.Data.Database.Models;
using AGS.CommonLib;
using static Detection.Common;

namespace Detection.Starters
{
   class SteamGameStarter : GameStarter
   {
      public override IntPtr StartApp(int titleId, AgsGameStartupArgument args, AgsGameDetectionStatus info)
      {
         try
         {
            if (string.IsNullOrWhiteSpace(args.Arguments))
               return Exit(ReturnCode.InvalidArguments);

            var installPath = Common.GetSteamParameterFromRegistry("InstallPath");
            if (string.IsNullOrWhiteSpace(installPath))
               return Exit(ReturnCode.NoLauncherAppFound);

            // The executable is the registry's InstallPath plus "\Steam.exe"; Ok means Steam
            // started, not that the game did.
            var psi = new ProcessStartInfo
            {
               CreateNoWindow = true,
               FileName = installPath + "\\Steam.exe",
               Arguments = "steam://rungameid/" + args.Arguments // appid
            };

            var proc = Process.Start(psi);

            return proc == null ? Exit(ReturnCode.ProcessExecutionError) : Exit(ReturnCode.Ok);
         }
         catch (Exception)
         {
            return Exit(ReturnCode.ProcessExecutionError);
         }
      }
   }
}
