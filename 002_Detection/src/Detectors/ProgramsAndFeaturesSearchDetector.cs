using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AGS.CommonLib;
using Detection.Exceptions;
using Microsoft.Win32;

namespace Detection.Detectors
{
    /// <summary>
    /// Looks up the uninstall entries of installed programs by publisher and display name and joins
    /// the entry's InstallLocation with the given executable path.
    /// </summary>
    internal class ProgramsAndFeaturesSearchDetector : IDetector
    {
        public List<string> ExecutableLocations { get; set; }
        private string UninstallKey { get; } = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
        private string UninstallKeyMixMode { get; } = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
        private Regex AlphanumericRegex { get; } = new Regex(@"[^a-zA-Z0-9 -]");
        public string Publisher { get; set; }
        public string GameName { get; set; }
        private string PublisherKeyName { get; } = "Publisher";
        private string GameDisplayKeyName { get; } = "DisplayName";
        private string InstallLocationKeyName { get; } = "InstallLocation";
        public string ExePath { get; set; }
        
        /// <summary>
        /// All four hive and view pairs are opened so that 32-bit and 64-bit entries for both
        /// machine-wide and per-user installs are covered; each pair can add one install directory.
        /// </summary>
        private readonly List<RegistryKey> _listOfBaseKeys = new List<RegistryKey>
        {
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64),
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32),
            RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64),
            RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32)
        };

        /// <summary>
        /// Args take the form "publisher;game name;exe path"; only the first three fields are read
        /// and any further fields are ignored.
        /// </summary>
        public ProgramsAndFeaturesSearchDetector(string args)
        {
            Logger.Info("ProgramsAndFeaturesSearch detector initialized with args: " + args);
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
            var installDirList = new List<string>();
            foreach (var key in _listOfBaseKeys)
            {
                var location = LookForRightKey(key);
                Logger.Verbose($"Looking for game path in {key}");
                if (!string.IsNullOrWhiteSpace(location))
                {
                    installDirList.Add(location);
                    Logger.Verbose($"Game path found and added ({location})");
                }
            }

            foreach (var path in installDirList)
            {
                // Quotes are stripped because InstallLocation values may be stored wrapped in
                // double quotes, which Path.Combine would keep inside the path.
                var fullExePath = System.IO.Path.Combine(path.Replace("\"", string.Empty), ExePath);
                // Several hives or views can point to the same directory, so a path already
                // collected is neither checked nor added twice.
                if (!ExecutableLocations.Contains(fullExePath))
                {
                    Logger.Info("Checking executable (" + fullExePath + ")");
                    if (System.IO.File.Exists(fullExePath))
                    {
                        ExecutableLocations.Add(fullExePath);
                        Logger.Info("Executable found and added (" + fullExePath + ")");
                    }
                    else
                    {
                        Logger.Warning("Executable not found (" + fullExePath + ")");
                    }
                }
            }
            
            // Repeated calls keep adding to the same list, so an earlier result stays even if a
            // later run finds nothing new.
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
        /// Determines the correct key in registry and then searches for a game install location
        /// </summary>
        /// <param name="baseKey">Key to start search from</param>
        /// <returns>String with game install path</returns>
        private string LookForRightKey(RegistryKey baseKey)
        {
            Logger.Verbose($"Determining correct key in registry for {baseKey}");
            // The native uninstall key is tried first; the WOW6432Node key is read only when the
            // first yields no match or cannot be opened.
            using (var uninstallKey = baseKey.OpenSubKey(UninstallKey))
            {
                var location = SearchForInstallLocation(uninstallKey);
                if (location != null)
                    return location;
            }
            using (var uninstallKeyMixMode = baseKey.OpenSubKey(UninstallKeyMixMode))
                return SearchForInstallLocation(uninstallKeyMixMode);
        }
        
        /// <summary>
        /// Searches for a game install location
        /// </summary>
        /// <param name="parentKey">Key to start search from</param>
        /// <returns>String with game install path</returns>
        private string SearchForInstallLocation(RegistryKey parentKey)
        {
            if (parentKey == null)
                return null;
            Logger.Verbose($"Searching registry ({parentKey})");
            // The first subkey whose publisher and display name both match and that has an
            // InstallLocation wins; later matches in the same parent key are ignored.
            foreach (var subKeyName in parentKey.GetSubKeyNames())
            {
                using (var subKey = parentKey.OpenSubKey(subKeyName))
                // Both sides lose every character other than letters, digits, spaces and hyphens
                // before comparison, and the match is a case-insensitive prefix test, so "Acme"
                // also matches "Acme Games".
                if (CheckIfReqKeyContainsValue(
                        s => s.ToLower().StartsWith(AlphanumericRegex.Replace(Publisher.ToLower().Trim(), "")), subKey,
                        PublisherKeyName)
                    && CheckIfReqKeyContainsValue(
                        s => s.ToLower().StartsWith(AlphanumericRegex.Replace(GameName.ToLower().Trim(), "")), subKey,
                        GameDisplayKeyName) && subKey?.GetValue(InstallLocationKeyName) != null)
                {
                    // The cast throws if InstallLocation is stored with a non-string type, and
                    // nothing here catches it.
                    return (string) subKey.GetValue(InstallLocationKeyName);
                }
            }

            Logger.Warning($"Install location not found ({parentKey})");
            return null;
        }
        
        /// <summary>
        /// Check if registry key exists and whether it contains the required value
        /// </summary>
        /// <param name="compareMethod">Method to compare 2 values</param>
        /// <param name="key">Registry key to check</param>
        /// <param name="valueName">Name of the value to retrieve in registry</param>
        /// <returns>True if value exists in registry and it's equal to the parameter</returns>
        private bool CheckIfReqKeyContainsValue(Func<string, bool> compareMethod, RegistryKey key, string valueName)
        {
            try
            {
                // Missing keys, missing values and values that are not strings all count as no
                // match.
                if (!(key?.GetValue(valueName) is string val))
                    return false;
                var value = AlphanumericRegex.Replace(val, "").Trim();
                return compareMethod(value);
            }
            catch (Exception e)
            {
                Logger.Error("Unknown error in ProgramsAndFeaturesSearchDetector.CheckIfReqKeyContainsValue");
                Logger.Error(e.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Get parameters passed to the class and assignes them to variables
        /// </summary>
        /// <param name="args">Parameters to parse</param>
        /// <exception cref="InvalidArgsException">Exception raised when the argument is invalid</exception>
        private void ParseArg(string args)
        {
            Logger.Info("Parsing arguments");
            // Split by ';' must give at least three fields. A field with invalid path characters
            // is left unset, which then fails the checks below.
            if (!string.IsNullOrWhiteSpace(args) && args.Contains(";") && args.Split(';').Length > 2)
            {
                Publisher = args.Split(';')[0];
                if (!Common.HasInvalidPathCharacters(args.Split(';')[1]))
                    GameName = args.Split(';')[1];
                if(!Common.HasInvalidPathCharacters(args.Split(';')[2]))
                    ExePath = args.Split(';')[2];
            }

            if (string.IsNullOrWhiteSpace(Publisher))
                throw new InvalidArgsException("Invalid Publisher Value");
            if (string.IsNullOrWhiteSpace(GameName))
                throw new InvalidArgsException("Invalid GameName Value");
            if (string.IsNullOrWhiteSpace(ExePath))
                throw new InvalidArgsException("Invalid ExePath Value");
            Logger.Info("Arguments parsed");
        }
    }
}
