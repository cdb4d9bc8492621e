/*
 * Finds a game's executable through the install folder recorded for it under the Uplay launcher's
 * registry key. The constructor parses "appId;exePath", then requires a launcher folder from the
 * registry that holds one of two launcher executables; otherwise it throws
 * MissingVendorApplicationException. Detect opens the Installs\<appId> subkey of the launcher's
 * main key, reads its InstallDir string, and adds InstallDir plus the relative exe path to
 * ExecutableLocations if that file exists. ConfirmDetection reruns Detect; the list persists
 * across calls and skips duplicates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AGS.CommonLib;
using Detection.Exceptions;
using Microsoft.Win32;

namespace Detection.Detectors
{
    internal class UplayDetector : IDetector
    {
        public List<string> ExecutableLocations { get; set; }
        private string RegistryAppId { get; set; }
        private string ExePath { get; set; }
        private string UplayPath { get; set; }
        /// <summary>
        /// Obtained once in the constructor and used by every Detect call as the parent of the
        /// Installs subkey.
        /// </summary>
        private RegistryKey UplayRegistryKey { get; set; }

        public UplayDetector(string args)
        {
            Logger.Info("Uplay detector initialized with args: " + args);
            ParseArgs(args);
            
            UplayPath = GetUplayPathFromRegistry();
            UplayRegistryKey = Common.GetUplayMainKey();
            
            if (string.IsNullOrWhiteSpace(UplayPath))
            {
                throw new MissingVendorApplicationException("Uplay is not installed");
            }
            Logger.Verbose("Uplay install location found in " + UplayPath);
            ExecutableLocations = new List<string>();
        }
        
        /// <summary>
        /// Detect game installation
        /// </summary>
        /// <returns>True if there is at least 1 detected executable in ExecutablesLocations, otherwise false</returns>
        public bool Detect()
        {
            Logger.Info("Detection started");
            string installDirFromRegistry;
            // Every step is null-conditional: a missing Installs key, app subkey or InstallDir
            // value all end as null. A non-string InstallDir, e.g. a DWORD, also gives null
            // through the as cast.
            using (var installsKey = UplayRegistryKey.OpenSubKey($"Installs"))
            using (var appKey = installsKey?.OpenSubKey(RegistryAppId))
                installDirFromRegistry = appKey?.GetValue("InstallDir") as string;
            Logger.Verbose($"Validating game installation path ({installDirFromRegistry})");
            if (string.IsNullOrWhiteSpace(installDirFromRegistry))
            {
                Logger.Warning("Unable to find game install location in registry");
                return false;
            }
            
            // Registry entries can outlive the folder, so the folder is checked before any path is
            // built.
            if (!Directory.Exists(installDirFromRegistry))
            {
                Logger.Warning("Game directory doesn't exist");
                return false;
            }
            
            // For example, D:\Games\X with bin\game.exe gives D:\Games\X\bin\game.exe.
            var fullExePath = Path.Combine(installDirFromRegistry, ExePath);
            Logger.Info($"Checking executable ({fullExePath})");
            // A missing exe adds nothing and logs no warning, so the return reflects only entries
            // from this or earlier calls.
            if (File.Exists(fullExePath) && !ExecutableLocations.Contains(fullExePath))
            {
                ExecutableLocations.Add(fullExePath);
                Logger.Info("Executable found and added (" + fullExePath + ")");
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
        /// Get parameters passed to the class and assigns them to variables
        /// </summary>
        /// <param name="args">Parameters to parse</param>
        /// <exception cref="InvalidArgsException">Exception raised when the argument is invalid</exception>
        private void ParseArgs(string args)
        {
            Logger.Info("Parsing arguments");
            if (!string.IsNullOrWhiteSpace(args) && args.Contains(";"))
            {
                // Contains(";") guarantees that a second field exists. Any later fields are
                // ignored, so "123;game.exe;extra" gives app id 123 and exe game.exe.
                RegistryAppId = args.Split(';')[0];
                if (!Common.HasInvalidPathCharacters(args.Split(';')[1]))
                    ExePath = args.Split(';')[1];
            }
            
            if (string.IsNullOrWhiteSpace(RegistryAppId))
                throw new InvalidArgsException("Invalid Key Value");
            if (string.IsNullOrWhiteSpace(ExePath))
                throw new InvalidArgsException("Invalid ExePath Value");
            Logger.Info("Arguments parsed");
        }
        
        /// <summary>
        /// Searches for an Uplay install directory in registry
        /// </summary>
        /// <returns>String with install location</returns>
        private string GetUplayPathFromRegistry()
        {
            var pathFromRegistry = Common.GetUplayParameterFromRegistry("InstallDir");
            Logger.Verbose("Looking for Uplay path in registry (" + pathFromRegistry + ")");
            // The folder must exist and contain either launcher executable name; anything else
            // returns null, and the constructor then throws.
            if (!string.IsNullOrWhiteSpace(pathFromRegistry) && Directory.Exists(pathFromRegistry) && (File.Exists(Path.Combine(pathFromRegistry, "Uplay.exe")) || File.Exists(Path.Combine(pathFromRegistry, "UbisoftConnect.exe"))))
            {
                Logger.Verbose("Uplay path found in registry (" + pathFromRegistry + ")");
                return pathFromRegistry;
            }
            Logger.Verbose("Uplay path not found in registry");
            return null;
        }
    }
}
