using System;
using System.Diagnostics;
using System.IO;
using AGS.Core.Data.Database.Models;
using AGS.CommonLib;
using static Detection.Common;

namespace Detection.Starters
{
   class OriginGameStarter : GameStarter
   {
      public override IntPtr StartApp(int titleId, AgsGameStartupArgument args, AgsGameDetectionStatus info)
      {
         try
         {
            if (string.IsNullOrWhiteSpace(args.Arguments))
               return Exit(ReturnCode.InvalidArguments);

            var installPath = GetOriginPathFromRegistry();
            if (string.IsNullOrWhiteSpace(installPath))
               return Exit(ReturnCode.NoLauncherAppFound);
            
            installPath = Path.Combine(installPath, "Origin.exe");

            // This first start only brings the client up minimized; its result is not checked, and
            // only the second process decides the return code.
            Process.Start(installPath, "/StartClientMinimized");
            var psi = new ProcessStartInfo
            {
               CreateNoWindow = true,
               FileName = installPath,
                Arguments = "/StartClientMinimized origin://launchgame/" + args.Arguments
            };

            var proc = Process.Start(psi);

            return proc == null ? Exit(ReturnCode.ProcessExecutionError) : Exit(ReturnCode.Ok);
         }
         catch (Exception)
         {
            return Exit(ReturnCode.ProcessExecutionError);
         }
      }

      /// <summary>
      /// The registry's ClientPath is the full path to Origin.exe; its folder is returned only if
      /// both folder and file exist, else null leads to NoLauncherAppFound.
      /// </summary>
      private static string GetOriginPathFromRegistry()
      {
         var path = Common.GetOriginParameterFromRegistry("ClientPath");
         if (!string.IsNullOrWhiteSpace(path)
             && Directory.Exists(new FileInfo(path).DirectoryName)
             && File.Exists(path))
            return new FileInfo(path).DirectoryName;
         return null;
      }
   }
}
