/*
 * Starts the executable recorded at detection directly, passing the startup entry's arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using AGS.Core.Data.Database.Models;
using AGS.CommonLib;
using static Detection.Common;

namespace Detection.Starters
{
   class DefaultGameStarter : GameStarter
   {
      /// <summary>
      /// Starting app from it's direct location
      /// </summary>
      /// <param name="args"></param>
      /// <returns></returns>
      public override IntPtr StartApp(int titleId, AgsGameStartupArgument args, AgsGameDetectionStatus info)
      {
         try
         {
            // The path comes from the stored detection status; an empty one means no executable
            // was recorded, so InvalidDetectionData is returned.
            if (string.IsNullOrWhiteSpace(info.ExecutableLocation))
               return Exit(ReturnCode.InvalidDetectionData);

            // The working directory is the executable's own folder, so relative files it opens
            // resolve there and not in the host's current directory.
            var psi = new ProcessStartInfo
            {
               FileName = info.ExecutableLocation,
               Arguments = args.Arguments,
               WorkingDirectory = Path.GetDirectoryName(info.ExecutableLocation)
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
