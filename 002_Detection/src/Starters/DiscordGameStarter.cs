using System;
using System.Diagnostics;
using AGS.Core.Data.Database.Models;
using AGS.CommonLib;
using static Detection.Common;

namespace Detection.Starters
{
   class DiscordGameStarter : GameStarter
   {
      public override IntPtr StartApp(int titleId, AgsGameStartupArgument args, AgsGameDetectionStatus info)
      {
         try
         {
            var psi = new ProcessStartInfo
            {
               CreateNoWindow = true,
               FileName = "discord:///library/" + args.Arguments + "/launch",
               UseShellExecute = true
            };

            var proc = Process.Start(psi);

            // Reading ExitCode on a process that is still running throws, so it is only read
            // once the process has exited.
            return proc == null || (proc.HasExited && proc.ExitCode > 0) ? Exit(ReturnCode.ProcessExecutionError) : Exit(ReturnCode.Ok);
         }
         catch (Exception)
         {
            return Exit(ReturnCode.ProcessExecutionError);
         }
      }
   }
}
