/*
 * Finds a game's executable from a per-app cache file kept by the Wargaming launcher under the
 * common application data folder. The constructor parses "appName;exePath" and throws
 * MissingVendorApplicationException unless the Wargaming.net\GameCenter\apps folder exists there.
 * Detect reads the first file in apps\<appName>, treats its trimmed text as the install directory,
 * appends the exe path and records the normalised full path if that file exists. Any exception
 * along the way is logged and reported as false; ConfirmDetection reruns Detect, and the list
 * keeps results across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AGS.CommonLib;
using Detection.Exceptions;

namespace Detection.Detectors
{
    internal class WargamingDetector : IDetector
    {
        public List<string> ExecutableLocations { get; set; }
        private string AppName { get; set; }
        private string ExePath { get; set; }
        private string WargamingPath { get; set; }
        
        public WargamingDetector(string args)
        {
            Logger.Info("Wargaming detector initialized with args: " + args);
            ParseArgs(args);

            // The existence of this apps folder is the only sign taken that the launcher is
            // installed.
            WargamingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Wargaming.net", "GameCenter", "apps");
            if (string.IsNullOrWhiteSpace(WargamingPath) || !Directory.Exists(WargamingPath))
            {
                throw new MissingVendorApplicationException("Wargaming is not installed");
            }
            Logger.Verbose("Wargaming install location found in " + WargamingPath);
            ExecutableLocations = new List<string>();
        }
        
        /// <summary>
        /// Detect game installation
        /// </summary>
        /// <returns>True if there is at least 1 detected executable in ExecutablesLocations, otherwise false</returns>
        public bool Detect()
        {
            Logger.Info("Detection started");
            try
            {
            
                // AppName is used directly as a folder name, e.g. apps\mygame.
                var cacheDir = Path.Combine(WargamingPath, AppName);
                Logger.Verbose("Validating Wargaming cache file directory (" + cacheDir + ")");
                if (!Directory.Exists(cacheDir))
                {
                    Logger.Warning("Wargaming cache directory for " + AppName + " doesn't exist");
                    return false;
                }
                
                var cacheFiles = Directory.GetFiles(cacheDir);
                if (cacheFiles.Length < 1)
                {
                    Logger.Warning("Couldn't find Wargaming cache files for " + AppName);
                    return false;
                }

                // Only the first file returned is read; any other files in the folder are ignored.
                var cacheFile = cacheFiles[0];
                // The file can disappear between the listing and this check.
                if (!File.Exists(cacheFile))
                {
                    Logger.Warning("Cache file for " + AppName + " doesn't exist (" + cacheFile + ")");
                    return false;
                }

                Logger.Verbose("Reading cache file (" + cacheFile + ")");
                // The whole file text is the install path. Trim strips a trailing newline or
                // spaces, so a file holding "D:\Games\X" followed by CRLF yields D:\Games\X.
                var installDir = File.ReadAllText(cacheFile).Trim();
                if (string.IsNullOrWhiteSpace(installDir))
                {
                    Logger.Warning("Cache file is empty");
                    return false;
                }

                var fullExePath = Path.Combine(installDir, ExePath);
                Logger.Info("Checking executable (" + fullExePath + ")");
                if (File.Exists(fullExePath))
                {
                    // GetFullPath resolves segments such as "." and "..", so D:\Games\X\.\game.exe
                    // and D:\Games\X\game.exe become one entry, and the duplicate check compares
                    // resolved paths.
                    var fullPath = Path.GetFullPath(fullExePath);
                    if (!ExecutableLocations.Contains(fullPath))
                        ExecutableLocations.Add(fullPath);
                    Logger.Info("Executable found and added (" + fullExePath + ")");
                }
                else
                {
                    Logger.Warning("Executable not found (" + fullExePath + ")");
                }
            }
            catch (Exception e)
            {
                // Listing or reading the cache can throw, e.g. on denied access. Every such error
                // ends in false, even if earlier calls filled the list.
                Logger.Error("Unknown error in WargamingDetector.Detect");
                Logger.Error(e.Message);
                return false;
            }
            
            return ExecutableLocations.Any();
        }
        
        /// <summary>
        /// Get parameters passed to the class and assignes them to variables
        /// </summary>
        /// <param name="args">Parameters to parse</param>
        /// <exception cref="InvalidArgsException">Exception raised when the argument is invalid</exception>
        private void ParseArgs(string args)
        {
            Logger.Info("Parsing arguments");
            if (!string.IsNullOrWhiteSpace(args) && args.Contains(";"))
            {
                // The second field is guaranteed by the semicolon check; any fields after it are
                // ignored.
                AppName = args.Split(';')[0];
                if (!Common.HasInvalidPathCharacters(args.Split(';')[1]))
                    ExePath = args.Split(';')[1];
            }

            if (string.IsNullOrWhiteSpace(AppName))
                throw new InvalidArgsException("Invalid Key Value");
            if (string.IsNullOrWhiteSpace(ExePath))
                throw new InvalidArgsException("Invalid ExePath Value");
            Logger.Info("Arguments parsed");
        }
        
        /// <summary>
        /// Confirm game installation
        /// </summary>
        /// <returns>True if there is at least 1 detected executable in ExecutablesLocations, otherwise false</returns>
        public bool ConfirmDetection()
        {
            Logger.Info("Confirming detection");
            return Detect();
        }
    }
}
