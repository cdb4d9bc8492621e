/*
 * Launches an Epic Games title by opening a launcher link through the shell.
 */
using System;
using System.Diagnostics;
using AGS.Core.Data.Database.Models;
using AGS.CommonLib;
using static Detection.Common;

namespace Detection.Starters
{
   class EpicGameStarter : GameStarter
   {
      public override IntPtr StartApp(int titleId, AgsGameStartupArgument args, AgsGameDetectionStatus info)
      {
         try
         {
            // A recorded executable location is required even though the link below uses only the
            // entry's arguments.
            if (string.IsNullOrWhiteSpace(info.ExecutableLocation))
               return Exit(ReturnCode.InvalidDetectionData);

            var startupLink = "com.epicgames.launcher://apps/" + args.Arguments + "?action=launch&silent=true";

            // The link is the FileName, so the shell's registered handler for it performs the
            // launch.
            var psi = new ProcessStartInfo {FileName = startupLink};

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
