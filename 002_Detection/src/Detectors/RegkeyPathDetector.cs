/*
 * Finds a game's executable from one registry value that holds its install location. The
 * constructor parses "key;valueName;exePath" and throws InvalidArgsException before any list
 * exists if a field is unusable. Detect reads the value, accepts either a folder or a file (a file
 * is reduced to its folder), appends the relative exe path, and records the result in
 * ExecutableLocations when that file exists. ConfirmDetection simply reruns Detect; the list is
 * kept between calls and duplicates are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AGS.CommonLib;
using Detection.Exceptions;
using Microsoft.Win32;

namespace Detection.Detectors
{
    internal class RegkeyPathDetector : IDetector
    {
        /// <summary>
        /// Filled only by Detect and never cleared, so it holds every executable found across all
        /// Detect and ConfirmDetection calls on this instance.
        /// </summary>
        public List<string> ExecutableLocations { get; set; }
        private string Key { get; set; }
        private string ValueName { get; set; }
        private string ExePath { get; set; }
        
        public RegkeyPathDetector(string args)
        {
            Logger.Info("RegkeyPath detector initialized with args: " + args);
            ParseArg(args);
            ExecutableLocations = new List<string>();
        }
        
        /// <summary>
        /// Detect game installation
        /// </summary>
        /// <returns>True if there is at least 1 detected executable in ExecutablesLocations, otherwise false</returns>
        public bool Detect()
        {
            Logger.Info("Detection started");
            string path;
            try
            {
                // Registry.GetValue needs Key to start with a full hive name such as
                // HKEY_LOCAL_MACHINE. It returns the null default both when the key is missing and
                // when the value is missing. A bad hive name throws, and the catch below turns
                // that into false.
                var gameInstallLocation = Registry.GetValue(Key, ValueName, null);
                if (gameInstallLocation == null)
                {
                    Logger.Warning(ValueName + " not found in " + Key);
                    return false;
                }

                path = gameInstallLocation.ToString();
                if (path is null)
                    return false;
                
                Logger.Verbose(ValueName + " found in " + Key);
            }
            catch (Exception e)
            {
                Logger.Error("Unknown error in RegkeyPathDetector.Detect");
                Logger.Error(e.Message);
                return false;
            }
                
            // The value may name either a file or a folder. This early return, like those above,
            // gives false even if an earlier call already added entries.
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                Logger.Warning("File or directory doesn't exist (" + path + ")");
                return false;
            }
            
            // A value naming a file, e.g. C:\Games\X\launcher.exe, becomes C:\Games\X, so ExePath
            // is always resolved against a folder.
            if (!File.GetAttributes(path).HasFlag(FileAttributes.Directory))
            {
                Logger.Verbose(path + " is a directory");
                path = new FileInfo(path).DirectoryName;
            }
            
            // DirectoryName is null for a root such as C:\, which leaves the list unchanged.
            if (path != null)
            {
                // If ExePath is rooted, Path.Combine returns ExePath alone and the registry folder
                // is ignored.
                var fullExePath = Path.Combine(path, ExePath);
                Logger.Info("Checking executable (" + fullExePath + ")");
                if (!File.Exists(fullExePath))
                {
                    Logger.Warning("Executable not found (" + fullExePath + ")");
                }
                else if (!ExecutableLocations.Contains(fullExePath))
                {
                    ExecutableLocations.Add(fullExePath);
                    Logger.Info("Executable found and added (" + fullExePath + ")");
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
        private void ParseArg(string args)
        {
            Logger.Info("Parsing arguments");
            // Exactly two semicolons, so three fields, are required. For example,
            // \HKEY_LOCAL_MACHINE\SOFTWARE\Game;Path;bin\game.exe gives Key
            // HKEY_LOCAL_MACHINE\SOFTWARE\Game once the leading backslashes are trimmed.
            if (!string.IsNullOrWhiteSpace(args) && Regex.Matches(args, ";").Count == 2)
            {
                Key = args.Split(';')[0].TrimStart('\\');
                ValueName = args.Split(';')[1];
                // An exe path with invalid path characters stays null, so it fails the check below
                // just like an empty one.
                if(!Common.HasInvalidPathCharacters(args.Split(';')[2]))
                    ExePath = args.Split(';')[2];
            }

            if (string.IsNullOrWhiteSpace(Key))
                throw new InvalidArgsException("Invalid Key Value");
            if (string.IsNullOrWhiteSpace(ValueName))
                throw new InvalidArgsException("Invalid ValueName Value");
            if (string.IsNullOrWhiteSpace(ExePath))
                throw new InvalidArgsException("Invalid ExePath Value");
            Logger.Info("Arguments parsed");
        }
    }
}
