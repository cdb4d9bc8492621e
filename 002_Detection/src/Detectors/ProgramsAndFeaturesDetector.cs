/*
 * Finds an executable from a machine-wide uninstall entry in the registry. The constructor parses
 * "Key;ExePath". Detect asks GetInstallLocation for the entry in the 64-bit view and then the
 * 32-bit view. Within each view GetInstallLocation tries the plain Uninstall key first and then
 * the WOW6432Node one, returning the entry's InstallLocation or null. Each returned folder joined
 * with ExePath is added to ExecutableLocations if the file exists.
 */
using TELVIRIX.CommonLib;
using Detection.Exceptions;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Detection.Detectors
{
	class ProgramsAndFeaturesDetector : IDetector
	{
		public List<String> ExecutableLocations { get; set; }
		String UninstallKey { get; } = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		String UninstallKeyWow6432Node { get; } = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
		String Key { get; set; }
		String ExePath { get; set; }

		public ProgramsAndFeaturesDetector(String args)
		{
			Logger.Info("ProgramsAndFeatures detector initialized with args: " + args);
			ParseArg(args);
			ExecutableLocations = new List<String>();
		}

		public Boolean Detect()
		{
			Logger.Info("Detection started");
			var installLocations = new List<String>();

			// Each view can find the entry under either Uninstall key, so both calls may return
			// the same folder.
			var installLocation = GetInstallLocation(Key, RegistryView.Registry64);
			if (!String.IsNullOrWhiteSpace(installLocation))
			{
				installLocations.Add(installLocation);
				Logger.Info($"Install location {installLocation} found and added");
			}

			installLocation = GetInstallLocation(Key, RegistryView.Registry32);
			if (!String.IsNullOrWhiteSpace(installLocation))
			{
				installLocations.Add(installLocation);
				Logger.Info($"Install location found and added ({installLocation})");
			}

			// No Distinct here; a folder returned by both views is checked twice, but the Contains
			// check below keeps a single entry.
			foreach (var installLoc in installLocations)
			{
				var exeLocation = Path.Combine(installLoc, ExePath);
				Logger.Info("Checking executable (" + exeLocation + ")");
				if (File.Exists(exeLocation) && !ExecutableLocations.Contains(exeLocation))
				{
					ExecutableLocations.Add(exeLocation);
					Logger.Info("Executable found and added (" + exeLocation + ")");
				}
				else
				{
					Logger.Warning("Executable not found (" + exeLocation + ")");
				}
			}
			return ExecutableLocations.Any();
		}

		public bool ConfirmDetection()
		{
			Logger.Info("Confirming detection");
			return Detect();
		}

		private String GetInstallLocation(String keyToFind, RegistryView registryView)
		{
			Logger.Verbose($"Getting install location for {keyToFind} in {registryView}");
			// Declared outside the try so the finally block can dispose whichever keys were
			// opened, including on early return or exception.
			RegistryKey foundKey = null, uninstallKey = null, subKey = null;
			try
			{
				foundKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);
				uninstallKey = foundKey.OpenSubKey(UninstallKey);
				Logger.Verbose($"Looking in: {uninstallKey}");
				subKey = uninstallKey?.OpenSubKey(keyToFind);
				if (subKey == null)
				{
					// The first Uninstall key is disposed before the variable is reused, because
					// finally only sees the last key assigned.
					uninstallKey?.Dispose();
					uninstallKey = foundKey.OpenSubKey(UninstallKeyWow6432Node);
					Logger.Verbose($"Key not found, looking in: {uninstallKey}");
					subKey = uninstallKey?.OpenSubKey(keyToFind);
					if (subKey == null)
					{
						Logger.Warning($"Unable to find key in {registryView}");
						return null;
					}
				}
				// A missing InstallLocation value makes ToString throw; the catch logs it and
				// returns null.
				return subKey.GetValue("InstallLocation").ToString();
			}
			catch (Exception ex)
			{
				Logger.Error("Unknown error in ProgramsAndFeaturesDetector.GetInstallLocation");
				Logger.Error(ex.Message);
				return null;
			}
			finally
			{
				// Disposes in reverse order of opening; the null-conditional handles keys that
				// were never opened.
				subKey?.Dispose();
				uninstallKey?.Dispose();
				foundKey?.Dispose();
			}
		}

		void ParseArg(String args)
		{
			Logger.Info("Parsing arguments");
			if (!String.IsNullOrWhiteSpace(args) && args.Contains(";"))
			{
				// For "AppKey;bin\app.exe" Key is "AppKey" and ExePath "bin\app.exe". ExePath
				// stays unset, so the check below throws, when the second part has invalid path
				// characters or is empty.
				Key = args.Split(';')[0];
				if (!Common.HasInvalidPathCharacters(args.Split(';')[1]))
				{
					ExePath = args.Split(';')[1];
				}
			}

			if (String.IsNullOrWhiteSpace(Key))
			{
				throw new InvalidArgsException("Invalid Key Value");
			}
			if (String.IsNullOrWhiteSpace(ExePath))
			{
				throw new InvalidArgsException("Invalid ExePath Value");
			}
			Logger.Info("Arguments parsed");
		}
	}
}
