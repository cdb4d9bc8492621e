/*
 * Finds a game's executable by reading the launcher's product database under the common
 * application data folder. The constructor parses "AppName;ExePath" and throws unless the
 * launcher's registry install folder holds Battle.net.exe. Detect reads product.db as text.
 * GetTheGameInstallPath takes candidate folders from the line after each line naming AppName,
 * using FindGameInstallPath to cut each such line down to a printable run. Each folder joined with
 * ExePath is kept if that file exists, and ExecutableLocations keeps its entries across calls.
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
	class BattleNetDetector : IDetector
	{
		public List<String> ExecutableLocations { get; set; }
		String AppName { get; set; }
		String ExePath { get; set; }
		/// <summary>
		/// Built from the common application data folder, not from the registry lookup, which only
		/// gates construction.
		/// </summary>
		String BattlenetPath { get; set; }

		public BattleNetDetector(String args)
		{
			Logger.Info("BattleNet detector initialized with args: " + args);
			ParseArgs(args);
			BattlenetPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Battle.net", "Agent");
			// The registry location is used only as an installed check; its value is not stored.
			if (String.IsNullOrWhiteSpace(GetBattlenetPathFromRegistry()))
			{
				throw new MissingVendorApplicationException("BattleNet is not installed");
			}
			ExecutableLocations = new List<String>();
		}

		public Boolean Detect()
		{
			Logger.Info("Detection started");
			Logger.Verbose("Validating BattleNet directory (" + BattlenetPath + ")");
			if (String.IsNullOrWhiteSpace(BattlenetPath) || !Directory.Exists(BattlenetPath))
			{
				Logger.Warning("BattleNet directory doesn't exist");
				return false;
			}
			String battlenetDatabasePath = Path.Combine(BattlenetPath, "product.db");
			Logger.Verbose("Looking for BattleNet database (" + battlenetDatabasePath + ")");
			if (!File.Exists(battlenetDatabasePath))
			{
				Logger.Warning("BattleNet database doesn't exist");
				return false;
			}

			try
			{
				// BattleNet knows where it installed things
				var fileText = File.ReadAllText(battlenetDatabasePath);
				// The text is treated as lines even though it is read from a database file, so the
				// paths come from printable runs rather than parsed records.
				var gameInstallPaths = GetTheGameInstallPath(fileText);
				if (gameInstallPaths.Count < 1)
				{
					Logger.Warning("No potential game install paths found in BattleNet database");
					return false;
				}
				foreach (String gameInstallPath in gameInstallPaths)
				{
					try
					{
						// GetFullPath turns forward slashes into backslashes, for example
						// "C:/Games/App" plus "bin\app.exe" becomes "C:\Games\App\bin\app.exe", so
						// the Contains check below compares one form.
						String exeLocation = Path.GetFullPath(Path.Combine(gameInstallPath, ExePath));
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
					catch (ArgumentException)
					{ } // Will be thrown if value contains illegal path characters
					catch (NotSupportedException)
					{ }
				}
			}
			catch (Exception ex)
			{
				// Catches failures such as an unreadable file; whatever earlier calls added to
				// ExecutableLocations is kept, but this call reports false.
				Logger.Error("Unknown error in BattleNetDetector.Detect");
				Logger.Error(ex.Message);
				return false;
			}
			// Entries from earlier calls stay in the list, so this is true whenever any call has
			// added one.
			return ExecutableLocations.Any();
		}

		private List<String> GetTheGameInstallPath(string fileText)
		{
			Logger.Info("Extracting paths from BattleNet database");
			var list = new List<String>();
			var foundAppName = false;

			// On Windows the split is on both '\r' and '\n', so each CRLF pair yields an empty
			// entry between two lines of text.
			var lines = fileText.Split(Environment.NewLine.ToArray());
			for (int x = 0; x < lines.Length; x++)
			{
				var line = lines[x];
				// The match is case-insensitive and can be anywhere in the line; the path is
				// looked for only in the lines that follow.
				if (line.ToLower().Contains(AppName.ToLower()))
				{
					Logger.Verbose("Found " + AppName + " in line " + line);
					foundAppName = true;
					continue;
				}
				else if (foundAppName)
				{
					// The path we need should be in the rest of the line
					var gameInstallPath = FindGameInstallPath(line);

					// The path might be followed by other text, so find a match
					var match = Regex.Match(gameInstallPath, @"\w:\/.*");
					// On a match, the text from a drive letter and ":/" to the end of the run is
					// kept, so "xyz C:/Games/App" becomes "C:/Games/App"; with no match the whole
					// run is kept.
					if (match.Success)
					{
						gameInstallPath = match.Value;
					}

					if (!String.IsNullOrWhiteSpace(gameInstallPath))
					{
						list.Add(gameInstallPath);
						Logger.Verbose("Potential game install path found and added (" + gameInstallPath + ")");
					}
					else if (x + 1 < lines.Length)
					{
						// Some apps have the same thing twice, so check the next line if we didn't get anything from the current line
						line = lines[x + 1];
						// The fallback line gets no regex trimming; it also is the next loop line,
						// so it will be examined again.
						gameInstallPath = FindGameInstallPath(line);
						if (!String.IsNullOrWhiteSpace(gameInstallPath))
						{
							list.Add(gameInstallPath);
							Logger.Verbose("Potential game install path found and added (" + gameInstallPath + ")");
						}
					}
					// Only one following line is looked at per AppName hit, so a later path needs
					// another line containing AppName.
					foundAppName = false;
				}
			}
			return list;
		}

		/// <summary>
		/// Skips leading characters outside the accepted classes, then collects until the first
		/// rejected character after the run starts; control characters are the usual stop, so "
		/// C:/Games/App" followed by one and more text returns "C:/Games/App".
		/// </summary>
		private string FindGameInstallPath(String fileLine)
		{
			Logger.Verbose("Looking for game install path in line: " + fileLine);

			var line = fileLine.Trim();
			var charArray = new List<Char>();
			var foundChar = false;

			foreach (var character in line)
			{
				if (Char.IsLetterOrDigit(character) ||
				Char.IsPunctuation(character) ||
				Char.IsSeparator(character) ||
				Char.IsWhiteSpace(character) ||
				Char.IsSurrogate(character))
				{
					foundChar = true;
					charArray.Add(character);
				}
				else if (foundChar)
				{
					break;
				}
			}

			// Returns "" when no character qualifies, which the caller treats as no path.
			return charArray.Count > 0 ? new string(charArray.ToArray()).Trim() : "";
		}

		public bool ConfirmDetection()
		{ // a repeated check, to make sure nothing has changed between the two checks
			return Detect();
		}

		/// <summary>
		/// For "MyGame;bin\game.exe" AppName is "MyGame" and ExePath "bin\game.exe"; parts after a
		/// second ';' are ignored. If Common.HasInvalidPathCharacters returns true for the second
		/// part, ExePath stays unset and the check below throws.
		/// </summary>
		void ParseArgs(String args)
		{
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
		}

		/// <summary>
		/// Requires the registry InstallLocation to exist as a folder containing Battle.net.exe;
		/// anything else returns null.
		/// </summary>
		private static string GetBattlenetPathFromRegistry()
		{
			Logger.Verbose("Looking for BattleNet path in registry");
			String location = Common.GetUBattleNetParameterFromRegistry("InstallLocation");
			if (!String.IsNullOrWhiteSpace(location) && Directory.Exists(location) && File.Exists(Path.Combine(location, $@"Battle.net.exe")))
			{
				Logger.Verbose("BattleNet path found in registry (" + location + ")");
				return location;
			}
			else
			{
				Logger.Verbose("BattleNet path not found in registry");
			}
			return null;
		}
	}
}
