/*
 * Finds an executable from an uninstall entry under the current user's registry hive. The
 * constructor parses "Key;ExePath". Detect reads the entry's InstallLocation from both the 64-bit
 * and 32-bit registry views and joins each distinct folder with ExePath. It keeps the files that
 * exist in ExecutableLocations, which grows across calls.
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
	class DiscordDetector : IDetector
	{
		public List<String> ExecutableLocations { get; set; }
		String RegBaseKey { get; } = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		String Key { get; set; }
		String ExePath { get; set; }

		public DiscordDetector(String args)
		{
			Logger.Info("Discord detector initialized with args: " + args);
			ParseArg(args);
			ExecutableLocations = new List<String>();
		}

		public Boolean Detect()
		{
			Logger.Info("Detection started");
			var installLocations = new List<String>();

			// Both views are read because the same subkey name can sit in either one; a null or
			// blank result is simply skipped.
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

			// Distinct drops the case where both views return the same folder string, so it is
			// checked once.
			foreach (var installLoc in installLocations.Distinct())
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
			try
			{
				// Uses HKEY_CURRENT_USER, unlike the machine-wide lookup in
				// ProgramsAndFeaturesDetector.
				using (var foundKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, registryView))
				using (var baseKey = foundKey.OpenSubKey(RegBaseKey))
				{
					Logger.Verbose($"Looking in: {baseKey}");
					// The null-conditional lets a missing Uninstall key fall through to the subKey
					// null check instead of throwing.
					using (var subKey = baseKey?.OpenSubKey(keyToFind))
					{
						if (subKey == null)
						{
							Logger.Warning($"Unable to find key in {registryView}");
							return null;
						}
						// A missing InstallLocation value makes ToString throw, which the catch
						// below turns into null.
						return subKey.GetValue("InstallLocation").ToString();
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error("Unknown error in ProgramsAndFeaturesDetector.GetInstallLocation");
				Logger.Error(ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Same "Key;ExePath" format as the other detectors, for example "AppKey;app.exe" gives Key
		/// "AppKey" and ExePath "app.exe".
		/// </summary>
		void ParseArg(String args)
		{
			Logger.Info("Parsing arguments");
			if (!String.IsNullOrWhiteSpace(args) && args.Contains(";"))
			{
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
