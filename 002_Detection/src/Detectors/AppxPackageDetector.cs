using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AGS.CommonLib;
using Detection.Exceptions;

namespace Detection.Detectors
{
   /// <summary>
   /// Detects a Store (AppX) package by querying Get-AppxPackage in PowerShell. Arguments take the
   /// form "&lt;packageName&gt;;&lt;relative exe path&gt;".
   /// </summary>
   public class AppxPackageDetector : IDetector
   {
      public List<string> ExecutableLocations { get; set; }
      /// <summary>
      /// This name is used to identify executable captured in AppX Package in which case multiple applications can be included, but we want only default application. 
      /// Sometimes the game name doesn't match the app name. e.g. "Sea of Thieves: Anniversary Edition" app name is "SoT_NoESP".
      /// Therefore we need a way to capture AppName so we can use it against Get-AppxPackage to find out the proper launch location or the game.
      /// </summary>
      private string AppxPackageName { get; set; }
      private string ExePath { get; set; }

      public AppxPackageDetector(string args)
      {
         Logger.Info("Appx Package detector initialized with args: " + args);

         ParseArgs(args);
         ExecutableLocations = new List<string>();
      }

      public bool Detect()
      {
         Logger.Info("Detection started");

         using (var p = new Process
         {
            StartInfo = {
               UseShellExecute = false,
               RedirectStandardOutput = true,
               FileName = "powershell.exe",
               Arguments = "-noprofile Get-AppxPackage " + AppxPackageName,
               WindowStyle = ProcessWindowStyle.Hidden,
               CreateNoWindow = true
            }
         })
         {
            p.Start();

            // Output is read before WaitForExit, which avoids a block on a full output pipe.
            var psOut = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            if (string.IsNullOrWhiteSpace(psOut))
            {
               Logger.Warning($"No Appx packages found with name {AppxPackageName}");
               return false;
            }

            // Takes the first InstallLocation line that begins with a drive letter.
            var reg = new Regex(@"InstallLocation\s*?:\s*?(\w:.*?)\s*$", RegexOptions.Multiline);
            var location = reg.Match(psOut);
            if (!location.Success)
            {
               Logger.Warning("Either there is no InstallLocation or other error occurred.");
               Logger.Verbose($"Powershell output:\n{psOut}");

               return false;
            }

            // Success does not depend on the file existing: the path is added either way, so
            // Detect returns true whenever an install location is found.
            var exePath = Path.Combine(location.Groups[1].Value, ExePath);

            Logger.Info($"Checking executable ({exePath})");
            if (File.Exists(exePath))
            {
               if (!ExecutableLocations.Contains(exePath))
                  ExecutableLocations.Add(exePath);
               Logger.Info($"Executable found and added ({exePath})");
            }
            else
            {
                Logger.Warning($"Executable not found ({exePath})");

                //not sure exe by default is copied to the root of install location, so we add it to the list to provide some info.
                if (!ExecutableLocations.Contains(exePath))
                    ExecutableLocations.Add(exePath);
            }

            return ExecutableLocations.Any();
         }
      }

      public bool ConfirmDetection()
      {
         Logger.Info("Confirming detection");
         // Confirmation simply reruns the full detection.
         return Detect();
      }

      void ParseArgs(string args)
      {
         Logger.Info("Parsing arguments");

         if (!string.IsNullOrWhiteSpace(args) && args.Contains(";"))
         {
            // Only the first two parts are used, and any beyond them are ignored.
            var pars = args.Split(';');
            // Only letters, digits, underscore, dot, hyphen and * are accepted in the name.
            if (Regex.IsMatch(pars[0], @"^[\w.\-*]+$"))
            {
               AppxPackageName = pars[0];
            }
            if (!Common.HasInvalidPathCharacters(pars[1]))
            {
               ExePath = pars[1];
            }
         }

         // Failing either check throws, so the detector cannot be built from bad arguments.
         if (string.IsNullOrWhiteSpace(AppxPackageName))
            throw new InvalidArgsException("Invalid AppxPackageName Value");

         if (string.IsNullOrWhiteSpace(ExePath))
            throw new InvalidArgsException("Invalid ExePath Value");

         Logger.Info("Arguments parsed");
      }
   }
}
