/*
 * Finds a game's executable from the per-game entries under
 * HKEY_CURRENT_USER\System\GameConfigStore\Children. The constructor takes the whole argument
 * string as the game GUID. Detect walks every child subkey; for each one whose GameDVR_GameGUID
 * value equals that GUID, it reads MatchedExeFullPath and records it in ExecutableLocations if the
 * file exists. Several children can match, so more than one executable can be found.
 * ConfirmDetection reruns Detect, and results persist across calls.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AGS.CommonLib;
using Detection.Exceptions;
using Microsoft.Win32;

namespace Detection.Detectors
{
    internal class WindowsGameModeDetector : IDetector
    {
        public List<string> ExecutableLocations { get; set; }
        private string GameGUID { get; set; }
        
        public WindowsGameModeDetector(string args)
        {
            Logger.Info("WindowsGameMode detector initialized with args: " + args);
            ParseArgs(args);
            ExecutableLocations = new List<string>();
        }
        
        /// <summary>
        /// Detect game installation
        /// </summary>
        /// <returns>True if there is at least 1 detected executable in ExecutablesLocations, otherwise false</returns>
        public bool Detect()
        {
            Logger.Info("Detection started");
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
            using (RegistryKey gameModeChildren = baseKey.OpenSubKey("System\\GameConfigStore\\Children\\"))
            {
                // A missing Children key means there are no entries, so this returns false
                // whatever earlier calls found.
                if (gameModeChildren == null)
                    return false;
                foreach (var child in gameModeChildren.GetSubKeyNames())
                {
                    Logger.Verbose("Checking entry " + child);
                    using (var subKey = gameModeChildren.OpenSubKey(child))
                    {
                        var guidVal = subKey?.GetValue("GameDVR_GameGUID");
                        // string.Equals(object) is true only for a string value with identical
                        // characters. A GUID differing in case or braces, a missing value, or a
                        // non-string value all fail to match.
                        if (GameGUID.Equals(guidVal))
                        {
                            Logger.Verbose("Game with GUID " + GameGUID + " found in " + child + ", getting exe path");
                            // The stored value is already a full path, so it is used as is, with
                            // nothing combined onto it.
                            var fullPath = subKey?.GetValue("MatchedExeFullPath")?.ToString();
                            if (fullPath != null)
                            {
                                // A path already recorded by an earlier match or call is neither
                                // checked nor added again.
                                if (!ExecutableLocations.Contains(fullPath))
                                {
                                    Logger.Info("Checking executable (" + fullPath + ")");
                                    if (File.Exists(fullPath))
                                    {
                                        ExecutableLocations.Add(fullPath);
                                        Logger.Info("Executable found and added (" + fullPath + ")");
                                    }
                                    else
                                    {
                                        Logger.Warning("Executable not found (" + fullPath + ")");
                                    }
                                }
                                else
                                {
                                    Logger.Warning("No executable in registry key " + child + " for GUID: " + GameGUID);
                                }
                            }
                        }
                    }
                }
            }

            return ExecutableLocations.Any();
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
        
        /// <summary>
        /// Get parameters passed to the class and assignes them to variables
        /// </summary>
        /// <param name="args">Parameters to parse</param>
        /// <exception cref="InvalidArgsException">Exception raised when the argument is invalid</exception>
        private void ParseArgs(string args)
        {
            Logger.Info("Parsing arguments");
            if (!string.IsNullOrWhiteSpace(args))
            {
                // The argument is taken whole and untrimmed: no separators are parsed, and
                // surrounding spaces become part of the GUID compared in Detect.
                GameGUID = args;
            }
            if (string.IsNullOrWhiteSpace(GameGUID))
                throw new InvalidArgsException("Invalid GameGUID Value");
            Logger.Info("Arguments parsed");
        }
    }
}
