/*
 * Finds a game's executable from the launcher's LocalContent cache under the common application
 * data folder. The constructor parses "AppName;ExePath" and throws unless the registry ClientPath
 * names an existing file. Detect opens the folder named by AppName with unsafe characters removed
 * and reads each top-level .mfst file. From the first '&'-separated field holding
 * "dipinstallpath=" it takes a percent-encoded install folder. That folder joined with ExePath is
 * added to ExecutableLocations, compared without case, when the file exists.
 */
using TELVIRIX.CommonLib;
using Detection.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Detection.Detectors
{
	class OriginDetector : IDetector
	{
		public List<String> ExecutableLocations { get; set; }
		String AppName { get; set; }
		String ExePath { get; set; }
		static Regex AlphanumericRegex { get; } = new Regex("[^a-zA-Z0-9 -]");
		static String LocationPattern { get; } = "dipinstallpath=";
		String OriginPath { get; set; }

		public OriginDetector(String args)
		{
			Logger.Info("Origin detector initialized with args: " + args);
			ParseArgs(args);
			OriginPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Origin", "LocalContent");
			// The registry path only decides whether construction succeeds; OriginPath keeps the
			// fixed folder set above.
			if (String.IsNullOrWhiteSpace(GetOriginPathFromRegistry()))
			{
				throw new MissingVendorApplicationException("Origin is not installed");
			}
			ExecutableLocations = new List<String>();
		}

		public Boolean Detect()
		{
			Logger.Info("Detection started");
			Logger.Verbose("Validating Origin LocalContent directory (" + OriginPath + ")");
			if (String.IsNullOrWhiteSpace(OriginPath) || !Directory.Exists(OriginPath))
			{
				Logger.Warning("Origin LocalContent directory doesn't exist");
				return false;
			}
			// Removes every character that is not a letter, digit, space or hyphen, so "Foo: Bar!"
			// maps to folder "Foo Bar".
			String cacheDir = Path.Combine(OriginPath, AlphanumericRegex.Replace(AppName, ""));
			Logger.Verbose("Looking for Origin cache directory (" + cacheDir + ")");
			if (!Directory.Exists(cacheDir))
			{
				Logger.Warning("Origin cache doesn't exist");
				return false;
			}
			// GetFiles returns full paths, so the Path.Combine calls below return cacheFile
			// unchanged because it is rooted.
			String[] cacheFiles = Directory.GetFiles(cacheDir, "*.mfst", SearchOption.TopDirectoryOnly);
			if (cacheFiles.Length < 1)
			{
				Logger.Warning("Cache files not found");
				return false;
			}
			foreach (var cacheFile in cacheFiles) //"*.mfst" files are "language cache" files. For exemple: ulg_ulg-KO-KR.mfst for Korean
			{
				if (!File.Exists(Path.Combine(cacheDir, cacheFile)))
				{
					Logger.Warning("Cache file not found");
					continue;
				}
				// The file is read again below; this first read only skips files without the
				// pattern, compared in lower case.
				if (!File.ReadAllText(Path.Combine(cacheDir, cacheFile)).ToLower().Contains(LocationPattern))
				{
					continue;
				}
				Logger.Verbose("Validating cache files (" + cacheFile + ")");
				if (String.IsNullOrWhiteSpace(cacheFile))
				{
					Logger.Warning("Cache file not found");
					continue;
				}
				try
				{
					// Takes the first '&' field that contains the pattern in any case and is
					// longer than the pattern, so a bare "dipinstallpath=" with no value is not
					// picked.
					var dipinstallpath = File.ReadAllText(Path.Combine(cacheDir, cacheFile)).Split("&".ToCharArray()).FirstOrDefault(e => e.ToLower().Contains(LocationPattern.ToLower()) && e.ToLower().Length > LocationPattern.Length);
					if (String.IsNullOrWhiteSpace(dipinstallpath))
					{
						Logger.Verbose($"Location not found in file {cacheFile}");
						continue;
					}
					// Replace is case-sensitive, so only the exact lower-case pattern is removed
					// from the field.
					dipinstallpath = dipinstallpath.Replace(LocationPattern, "").Trim();
					// Percent-decoding turns a value such as "C%3a%5cGames%5cFoo" into
					// "C:\Games\Foo" before ExePath is appended.
					var exeLocation = Path.Combine(Uri.UnescapeDataString(dipinstallpath), ExePath);
					Logger.Info("Checking executable (" + exeLocation + ")");
					if (File.Exists(exeLocation))
					{
						// Paths differing only in case count as one entry, so several language
						// files pointing to the same folder add it once.
						if (!ExecutableLocations.Contains(exeLocation, StringComparer.OrdinalIgnoreCase))
						{
							ExecutableLocations.Add(exeLocation);
						}
						Logger.Info("Executable found and added (" + exeLocation + ")");
					}
					else
					{
						Logger.Warning("Executable not found (" + exeLocation + ")");
					}
				}
				catch (Exception ex)
				{
					// Errors are caught per file, so one bad cache file does not stop the scan of
					// the rest.
					Logger.Error("Unknown error in OriginDetector.Detect");
					Logger.Error(ex.Message);
				}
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

		private string GetOriginPathFromRegistry()
		{
			Logger.Verbose("Looking for Origin path in registry");
			String location = Common.GetOriginParameterFromRegistry("ClientPath");
			// ClientPath is a file path; its folder is returned only when both the folder and the
			// file exist.
			if (!String.IsNullOrWhiteSpace(location) && Directory.Exists((new FileInfo(location)).DirectoryName) && File.Exists(location))
			{
				Logger.Verbose("Origin path found in registry (" + location + ")");
				return (new FileInfo(location)).DirectoryName;
			}
			else
			{
				Logger.Verbose("Origin path not found in registry");
			}
			return null;
		}
	}
}
