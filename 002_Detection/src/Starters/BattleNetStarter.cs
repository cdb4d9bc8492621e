/*
 * Launches a title through the Battle.net client: the install folder comes from the registry, and
 * the entry's arguments go into an --exec launch command for Battle.net.exe.
 */
using System;
using System.Diagnostics;
using System.IO;
using AGS.Core.Data.Database.Models;
using AGS.CommonLib;
using static Detection.Common;

namespace Detection.Starters
{
   class BattleNetStarter : GameStarter
   {
      /// <summary>
      /// Starting app from Blizzard Battle.net launcher
      /// </summary>
      /// <param name="args"></param>
      /// <returns></returns>
      public override IntPtr StartApp(int titleId, AgsGameStartupArgument args, AgsGameDetectionStatus info)
      {
         try
         {
            // Empty arguments are rejected because they form the launch target, e.g. "ABC" becomes
            // --exec="launch ABC".
            if (string.IsNullOrWhiteSpace(args.Arguments))
               return Exit(ReturnCode.InvalidArguments);

            var installPath = GetBattlenetPathFromRegistry();
            if (string.IsNullOrWhiteSpace(installPath))
               return Exit(ReturnCode.NoLauncherAppFound);

            installPath = Path.Combine(installPath, "Battle.net.exe");

            var psi = new ProcessStartInfo
            {
               CreateNoWindow = true,
               FileName = installPath,
               Arguments = "--exec=\"launch " + args.Arguments + "\""
            };
            // Useful for testing purposes
            Logger.Verbose($"Starting game {titleId} using: {psi.FileName} {psi.Arguments}");
            var proc = Process.Start(psi);

            // Ok means only that Battle.net.exe was started; the game's own start is not checked,
            // and titleId serves only the log line above.
            return proc == null ? Exit(ReturnCode.ProcessExecutionError) : Exit(ReturnCode.Ok);
         }
         catch (Exception e)
         {
            // Any exception, such as one from Process.Start, is logged and returned as
            // ProcessExecutionError.
            Logger.Error($"{nameof(BattleNetStarter)} raised exception");
            Logger.Error(e.Message);
            return Exit(ReturnCode.ProcessExecutionError);
         }
      }

      private static string GetBattlenetPathFromRegistry()
      {
         var path = Common.GetUBattleNetParameterFromRegistry("InstallLocation");
         // The registry value counts only when it names an existing folder that holds
         // Battle.net.exe; otherwise null makes StartApp return NoLauncherAppFound.
         if (!string.IsNullOrWhiteSpace(path)
             && Directory.Exists(path)
             && File.Exists(Path.Combine(path, "Battle.net.exe")))
            return path;
         return null;
      }
   }
}
