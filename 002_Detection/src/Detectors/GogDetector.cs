/*
 * Finds a game's executable from its product entry in the 32-bit software branch of the local
 * machine registry. The argument is the product ID as given. Detect reads the entry's "exe" value,
 * which is a full path, and adds it to ExecutableLocations if the file exists.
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
	class GogDetector : IDetector
	{
		public List<String> ExecutableLocations { get; set; }
		String ProductID { get; set; }

		public GogDetector(String args)
		{
			Logger.Info("GOG detector initialized with args: " + args);
			ParseArgs(args);
			ExecutableLocations = new List<String>();
		}

		public Boolean Detect()
		{
			Logger.Info("Detection started");
			Logger.Verbose("Checking entry " + ProductID);
			// The if is the body of the second using, so both keys are disposed after it. There is
			// no try block, so exceptions from the registry reads reach the caller.
			using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
			using (var key = baseKey.OpenSubKey($@"SOFTWARE\WOW6432Node\GOG.com\Games\{ProductID}"))
			if (key != null)
			{
				Logger.Verbose("Game with ProductID " + ProductID + " found, getting exe path");
				// The value is used as a complete path; no ExePath is joined to it.
				var exeLocation = key.GetValue("exe").ToString();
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

		void ParseArgs(String args)
		{
			Logger.Info("Parsing arguments");
			if (!String.IsNullOrWhiteSpace(args))
			{
				// Any non-blank argument is taken whole, with no splitting on ';'.
				ProductID = args;
			}

			if (String.IsNullOrWhiteSpace(ProductID))
			{
				throw new InvalidArgsException("Invalid ProductID Value");
			}
			Logger.Info("Arguments parsed");
		}
	}
}
