/*
 * Checks for one executable at a fixed path taken straight from the argument string after
 * environment variables are expanded. Each Detect call adds the path once if the file exists and
 * reports whether the list holds anything.
 */
using TELVIRIX.CommonLib;
using Detection.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Detection.Detectors
{
	class DefaultInstallPathDetector : IDetector
	{
		public List<String> ExecutableLocations { get; set; }
		public String ExePath { get; set; }
		public String SpecialFolder { get; set; }

		public DefaultInstallPathDetector(String args)
		{
			Logger.Info("DefaultInstallPath detector initialized with args: " + args);
			ParseArgs(args);
			ExecutableLocations = new List<String>();
		}
		public Boolean Detect()
		{
			Logger.Info("Detection started");
			Logger.Info("Checking executable (" + ExePath + ")");
			// Entries are never removed, so a file deleted after an earlier success still leaves
			// Detect returning true.
			if (File.Exists(ExePath) && !ExecutableLocations.Contains(ExePath))
			{
				// ExePath is added once when it exists; repeated calls do not add it again.
				ExecutableLocations.Add(ExePath);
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
			if (!String.IsNullOrWhiteSpace(args) && !Common.HasInvalidPathCharacters(args))
			{
				// For example "%ProgramFiles%\App\app.exe" becomes the full Program Files path
				// with "\App\app.exe" appended.
				ExePath = Environment.ExpandEnvironmentVariables(args);
			}

			if (String.IsNullOrWhiteSpace(ExePath))
			{
				throw new InvalidArgsException("Invalid ExePath Value");
			}
			Logger.Info("Arguments parsed");
		}
	}
}
