/*
 * Finds a game's executable from the launcher's LauncherInstalled.dat file under the common
 * application data folder. The constructor parses "AppName;ExePath" and throws unless the
 * launcher's executable is found under the registry install directory. Detect pulls the first JSON
 * array out of the cache file and deserializes it into EpicStoreTitleDescription entries. For the
 * first entry whose AppName matches and whose InstallLocation plus ExePath exists, it stores the
 * normalised path in ExecutableLocations.
 */
using TELVIRIX.CommonLib;
using Detection.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace Detection.Detectors
{
	class EpicGamesDetector : IDetector
	{
		public List<String> ExecutableLocations { get; set; }
		String AppName { get; set; }
		String ExePath { get; set; }
		static Regex AlphanumericRegex { get; } = new Regex("[^a-zA-Z0-9 -]");
		static String LocationPattern { get; } = "dipinstallpath=";
		/// <summary>
		/// Derived from the common application data folder; the registry lookup only decides
		/// whether construction succeeds.
		/// </summary>
		String EpicPath { get; set; }

		/// <summary>
		/// Only the two fields named here are filled by JavaScriptSerializer; other JSON members
		/// are ignored.
		/// </summary>
		internal class EpicStoreTitleDescription
		{
			public String InstallLocation;
			public String AppName;
		}

		public EpicGamesDetector(String args)
		{
			Logger.Info("Epic Games Launcher detector initialized with args: " + args);
			ParseArgs(args);
			EpicPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Epic", "UnrealEngineLauncher");
			if (String.IsNullOrWhiteSpace(GetEpicPathFromRegistry()))
			{
				throw new MissingVendorApplicationException("Epic Games Launcher is not installed");
			}
			ExecutableLocations = new List<String>();
		}

		public Boolean Detect()
		{
			Logger.Info("Detection started");
			Logger.Verbose("Validating Epic Games Launcher cache directory (" + EpicPath + ")");
			if (String.IsNullOrWhiteSpace(EpicPath) || !Directory.Exists(EpicPath))
			{
				Logger.Warning("Epic Games Launcher cache directory doesn't exist (" + EpicPath + ")");
				return false;
			}
			String cacheFilePath = Path.Combine(EpicPath, "LauncherInstalled.dat");
			Logger.Verbose("Looking for Epic Games cache file (" + cacheFilePath + ")");
			if (!File.Exists(cacheFilePath))
			{
				Logger.Warning("Epic Games Launcher cache file doesn't exist");
				return false;
			}
			try
			{
				Logger.Verbose("Deserializing cache file");
				var fileText = File.ReadAllText(cacheFilePath);
				// Keeps the text up to and including the first ']', then starts at the first '[';
				// for example {"InstallationList": [ {...} ] } gives "[ {...} ]". A ']' inside an
				// entry would cut the array short.
				var fileTextTrim = fileText.Substring(0, fileText.IndexOf(']')+1);
				String json = fileTextTrim.Substring(fileText.IndexOf('[')).Trim();
				var serializer = new JavaScriptSerializer();
				// A file with no brackets makes the Substring calls or the deserializer throw,
				// which the catch below logs before returning false.
				var epicStoreTitles = serializer.Deserialize<EpicStoreTitleDescription[]>(json);
				foreach (var item in epicStoreTitles)
				{
					Logger.Verbose(item.AppName + " found in cache file");
					// Names are compared case-insensitively; an entry with a null AppName throws
					// here and ends the whole scan through the catch.
					if (item.AppName.ToLower().Equals(AppName.ToLower()))
					{
						Logger.Verbose(item.AppName + $" install directory found in {item.InstallLocation}");
						var exeLocation = Path.Combine(item.InstallLocation, ExePath);
						Logger.Info("Checking executable (" + exeLocation + ")");
						if (File.Exists(exeLocation) && !ExecutableLocations.Contains(Path.GetFullPath(exeLocation)))
						{
							// The stored path is normalised, and the Contains check above uses
							// the same normalised form.
							ExecutableLocations.Add(Path.GetFullPath(exeLocation));
							Logger.Info("Executable found and added (" + exeLocation + ")");
							// Stops after the first executable found for this AppName, so later
							// matching entries are not checked.
							break;
						}
						else
						{
							Logger.Warning("Executable not found (" + exeLocation + ")");
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and reported as false, though locations found by earlier
				// calls remain in the list.
				Logger.Error("Unknown error in EpicGamesDetector.Detect");
				Logger.Error(ex.Message);
				return false;
			}
			return ExecutableLocations.Any();
		}

		public bool ConfirmDetection()
		{
			Logger.Info("Confirming detection");
			return Detect();
		}

		void ParseArgs(String args)
		{
			Logger.Info("Parsing arguments");
			if (!String.IsNullOrWhiteSpace(args) && args.Contains(";"))
			{
				AppName = args.Split(';')[0];
				if (!Common.HasInvalidPathCharacters(args.Split(';')[1]))
				{
					ExePath = args.Split(';')[1];
				}
			}

			if (String.IsNullOrWhiteSpace(AppName))
			{
				throw new InvalidArgsException("Invalid Key Value");
			}
			if (String.IsNullOrWhiteSpace(ExePath))
			{
				throw new InvalidArgsException("Invalid ExePath Value");
			}
			Logger.Info("Arguments parsed");
		}

		/// <summary>
		/// Looks for EpicGamesLauncher.exe in the Win64 binaries folder first, then Win32, under
		/// the registry INSTALLDIR; returns null if neither has it.
		/// </summary>
		private static string GetEpicPathFromRegistry()
		{
			Logger.Verbose("Looking for Epic Games Launcher in registry");
			String installDir = Common.GetEpicParameterFromRegistry("INSTALLDIR");
			if (String.IsNullOrWhiteSpace(installDir))
			{
				Logger.Verbose("Epic Games Launcher not found in registry");
				return null;
			}
			String location = Path.Combine(new string[] { installDir, "Launcher", "Engine", "Binaries", "Win64" });
			Logger.Verbose("exeLocation combined");
			if (!String.IsNullOrWhiteSpace(location) && Directory.Exists(location) && File.Exists(Path.Combine(location, "EpicGamesLauncher.exe")))
			{
				Logger.Verbose("Epic Games Launcher path found in registry (" + location + ")");
				return location;
			}
			location = Path.Combine(new string[] { installDir, "Launcher", "Engine", "Binaries", "Win32" });
			if (!String.IsNullOrWhiteSpace(location) && Directory.Exists(location) && File.Exists(Path.Combine(location, "EpicGamesLauncher.exe")))
			{
				Logger.Verbose("Epic Games Launcher path found in registry (" + location + ")");
				return location;
			}
			Logger.Verbose("Epic Games Launcher not found in registry");
			return null;
		}
	}
}
