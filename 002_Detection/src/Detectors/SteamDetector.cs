using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AGS.CommonLib;
using Detection.Exceptions;

namespace Detection.Detectors
{
    /// <summary>
    /// Finds a game through the Steam library folders by reading its app manifest and the
    /// manifest's installdir field.
    /// </summary>
    internal class SteamDetector : IDetector
    {
        public List<string> ExecutableLocations { get; set; }
        private int? Appid { get; set; }
        private string ExePath { get; set; }
        private string SteamPath { get; }
        private List<string> SteamLibraries { get; }

        public SteamDetector(string args)
        {
            Logger.Info("Steam detector initialized with args: " + args);
            ParseArgs(args);
            
            SteamPath = GetSteamPathFromRegistry();
            if (string.IsNullOrWhiteSpace(SteamPath))
            {
                SteamPath = GetSteamPathFromDefaultInstallPath();
            }

            if (string.IsNullOrWhiteSpace(SteamPath))
            {
                // Construction fails when Steam is found neither through the registry nor at the
                // default location, so callers must handle this exception as well as invalid args.
                throw new MissingVendorApplicationException("Steam is not installed");
            }
            Logger.Verbose("Steam install location found in " + SteamPath);
            
            SteamLibraries = new List<string>
            {
                SteamPath
            };
            ExecutableLocations = new List<string>();
        }
        
        /// <summary>
        /// Detect game installation
        /// </summary>
        /// <returns>True if there is at least 1 detected executable in ExecutablesLocations, otherwise false</returns>
        public bool Detect()
        {
            Logger.Info("Detection started");
            if (!Directory.Exists(Path.Combine(SteamPath, "steamapps")))
            {
                Logger.Warning("No steamapps directory in Steam install location");
                return false;
            }
            
            // Library paths are appended on every call, so repeated Detect calls check the same
            // libraries again; the Contains check below keeps the results free of duplicates.
            SteamLibraries.AddRange(ReadLibraryFoldersFile(Path.Combine(SteamPath, "steamapps")));

            foreach (var lib in SteamLibraries)
            {
                Logger.Verbose("Checking " + lib);
                if (Directory.Exists(Path.Combine(lib, "steamapps")))
                {
                    var appManifestFile = Path.Combine(lib, "steamapps", $"appmanifest_{Appid}.acf");
                    Logger.Verbose("Checking app manifest file " + appManifestFile);
                    if (!File.Exists(appManifestFile))
                    {
                        Logger.Warning("Unable to find app manifest file (" + appManifestFile + ")");
                        continue;
                    }
                    
                    // A manifest without an installdir entry gives null, which is passed on as an
                    // empty name that Path.Combine skips, so the steamapps\common folder itself is
                    // checked for the executable.
                    var installFolderName = ReadAppManifestFile(appManifestFile);

                    var installDirPath = Path.Combine(lib, "steamapps", "common", installFolderName ?? string.Empty);
                    Logger.Verbose("Checking game install path " + installDirPath);
                    if (!Directory.Exists(installDirPath))
                    {
                        Logger.Warning("Unable to find install directory (" + installDirPath + ")");
                        continue;
                    }
                    
                    var exeFilePath = Path.Combine(installDirPath, ExePath);
                    Logger.Info("Checking executable (" + exeFilePath + ")");
                    if (File.Exists(exeFilePath) && !ExecutableLocations.Contains(exeFilePath))
                    {
                        ExecutableLocations.Add(exeFilePath);
                        Logger.Info("Executable found and added (" + exeFilePath + ")");
                    }
                    else
                    {
                        Logger.Warning("Executable not found (" + exeFilePath + ")");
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
            if (!string.IsNullOrWhiteSpace(args) && args.Contains(";"))
            {
                // Args take the form "appid;exe path". A non-numeric or zero app id is rejected
                // below.
                if (int.TryParse(args.Split(';')[0], out var id))
                {
                    Appid = id;
                }

                // With no text after the ';' this field is empty, leaving ExePath unset so the
                // check below throws.
                if (!Common.HasInvalidPathCharacters(args.Split(';')[1]))
                {
                    ExePath = args.Split(';')[1];
                }
            }
            
            if (Appid == null || Appid == 0)
                throw new InvalidArgsException("Invalid Appid Value");
            if (string.IsNullOrWhiteSpace(ExePath))
                throw new InvalidArgsException("Invalid ExePath Value");
            Logger.Info("Arguments parsed");
        }
        
        /// <summary>
        /// Searches for a Steam install directory in registry
        /// </summary>
        /// <returns>String with install location</returns>
        private string GetSteamPathFromRegistry()
        {
            var pathFromRegistry = Common.GetSteamParameterFromRegistry("InstallPath");
            Logger.Verbose("Looking for steam path in registry (" + pathFromRegistry + ")");
            if (!string.IsNullOrWhiteSpace(pathFromRegistry) && Directory.Exists(pathFromRegistry) && File.Exists(Path.Combine(pathFromRegistry, "Steam.exe")))
            {
                Logger.Verbose("Steam path found in registry (" + pathFromRegistry + ")");
                return pathFromRegistry;
            }
            Logger.Verbose("Steam path not found in registry");
            return null;
        }
        
        /// <summary>
        /// Check whether Steam is installed in default 32 bit location
        /// </summary>
        /// <returns>String with game install path</returns>
        private string GetSteamPathFromDefaultInstallPath()
        {
            var defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam");
            Logger.Verbose("Looking for steam directory in default location (" + defaultPath + ")");
            if (Directory.Exists(defaultPath) && File.Exists(Path.Combine(defaultPath, "Steam.exe")))
            {
                return defaultPath;
            }
            
            Logger.Warning("Unable to find Steam install directory in default location");
            return null;
        }
        
        /// <summary>
        /// Parses the libraryfolders.vdf to find all install locations of Steam games
        /// </summary>
        /// <param name="steamappsPath">Path to Steam's steamapps directory</param>
        /// <returns>List of strings with all Steam game install locations</returns>
        private List<string> ReadLibraryFoldersFile(string steamappsPath)
        {
            // Only single-digit keys are matched, so library entries numbered 10 and above are not
            // picked up. Matched paths keep their VDF escaping, such as doubled backslashes.
            var pathRegex = new Regex("\"\\d\"\\s+\"(.*?)\"");
            
            // Throws if libraryfolders.vdf is missing; Detect does not catch it.
            var fileText = File.ReadAllText(Path.Combine(steamappsPath, "libraryfolders.vdf"));
            var libraryList = new List<string>();
            foreach (Match match in pathRegex.Matches(fileText))
            {
                libraryList.Add(match.Groups[1].Value);
            }

            return libraryList;
        }
        
        /// <summary>
        /// Parses the appmanifest_<appid>.acf to find the name of the directory where the game is installed
        /// </summary>
        /// <param name="appManifestFilePath">Path to the app manifest file</param>
        /// <returns>The name of Steam game install directory</returns>
        private string ReadAppManifestFile(string appManifestFilePath)
        {
            var installDirRegex = new Regex("\"installdir\"\\s+\"(.*?)\"");
            
            var fileText = File.ReadAllText(appManifestFilePath);
            var m = installDirRegex.Match(fileText);
            
            return !m.Success ? null : m.Groups[1].Value;
        }
    }
}
