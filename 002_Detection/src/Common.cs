/*
 * Turns detection action identifiers and starter options into concrete detector and game-starter
 * objects. Each factory reports its outcome as a return code packed into an IntPtr and hands the
 * created object back through an out parameter, which stays null whenever the code is not success,
 * so callers must check the code first. The registry helpers find a launcher's key under
 * HKEY_LOCAL_MACHINE by probing up to four locations in a fixed order, then read one named value
 * as a string. Two small helpers check a path for invalid characters and join a list of paths into
 * one string.
 */
using AGS.CommonLib;
using System;
using Microsoft.Win32;
using AGS.Core.AGS.Startup;
using System.Collections.Generic;
using Detection.Exceptions;
using Detection.Starters;
using System.IO;

namespace Detection
{
    internal static class Common
    {
        /// <summary>
        /// Casts the row's numeric ActionId to the action enum and forwards it with the row's
        /// Arguments. The cast does not validate, so a number with no matching enum member reaches
        /// the default branch of the overload. ActionId is nullable, and .Value throws
        /// InvalidOperationException when it is empty; that happens here, outside the overload's
        /// catch blocks.
        /// </summary>
        internal static IntPtr DetermineDetectorType(AGS.Core.Data.Database.Models.AgsGameDetection detectionAction, out IDetector detector)
        {
            return DetermineDetectorType((AGS.Core.AGS.Detection.ActionNames)detectionAction.ActionId.Value, detectionAction.Arguments, out detector);
        }

        /// <summary>
        /// Only InvalidArgsException and MissingVendorApplicationException from a detector
        /// constructor are turned into return codes. Any other exception propagates to the caller.
        /// </summary>
        internal static IntPtr DetermineDetectorType(AGS.Core.AGS.Detection.ActionNames action, string detectionActionArgs, out IDetector detector)
        {
            // Cleared first so that every failure path leaves the out parameter null. In the
            // default branch nothing is assigned, and in the catch paths the constructor threw
            // before the assignment.
            detector = null;
            try
            {
                switch (action)
                {
                    case AGS.Core.AGS.Detection.ActionNames.TAddRemProg:
                        detector = new Detectors.ProgramsAndFeaturesDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TSteamPath:
                        detector = new Detectors.SteamDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TOriginPath:
                        detector = new Detectors.OriginDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TRegKeyPath:
                        detector = new Detectors.RegkeyPathDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TAddRemSearch:
                        detector = new Detectors.ProgramsAndFeaturesSearchDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TUplayPath:
                        detector = new Detectors.UplayDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TBattleNetPath:
                        detector = new Detectors.BattleNetDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TEpicGamesPath:
                        detector = new Detectors.EpicGamesDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TWarGamingPath:
                        detector = new Detectors.WargamingDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TAppXPackage:
                        detector = new Detectors.WindowsGameModeDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TDefaultInstallPath:
                        detector = new Detectors.DefaultInstallPathDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TDiscordPath:
                        detector = new Detectors.DiscordDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TGOGPath:
                        detector = new Detectors.GogDetector(detectionActionArgs);
                        break;
                    case AGS.Core.AGS.Detection.ActionNames.TAppXPackageSearch:
                        detector = new Detectors.AppxPackageDetector(detectionActionArgs);
                        break;
                    // Covers any action without a case, including out-of-range numbers cast from
                    // the database. It returns ERR_DETECTOR_UNKOWN with a null detector.
                    default:
                        Logger.Error($"Unknown detection action: {action}");
                        return Exit(ReturnCode.ERR_DETECTOR_UNKOWN);
                }
            }
            catch (InvalidArgsException e)
            {
                // Bad arguments are logged as an error that includes the code being returned.
                Logger.Error($"Exception {e.Message}, return code: {ReturnCode.ERR_DETECTOR_INVALID_ARGUMENTS}");
                return Exit(ReturnCode.ERR_DETECTOR_INVALID_ARGUMENTS);
            }
            catch (MissingVendorApplicationException e)
            {
                // A missing vendor application is only a warning and maps to its own code,
                // ERR_DETECTOR_DP_MISSING, so callers can tell it apart from bad arguments.
                Logger.Warning(e.Message);
                return Exit(ReturnCode.ERR_DETECTOR_DP_MISSING);
            }

            // Reached only after a detector was constructed without throwing.
            Logger.Info($"Trying {action} detector");
            return Exit(ReturnCode.SUCCESS);
        }

        /// <summary>
        /// Follows the same pattern as the detector factory, but starters take no arguments and
        /// nothing is logged. An InvalidArgsException maps to ERR_DETECTION_STARTER_UNKNOWN, the
        /// same code as an unrecognised option, while a missing vendor application maps to
        /// ERR_DETECTOR_DP_MISSING.
        /// </summary>
        internal static IntPtr DetermineStarterType(StarterNames starterOption, out GameStarter gameStarter)
        {
            gameStarter = null;
            try
            {
                switch (starterOption)
                {
                    case AGS.Core.AGS.Startup.StarterNames.SDefault:
                        gameStarter = new DefaultGameStarter();
                        break;
                    case AGS.Core.AGS.Startup.StarterNames.SSteam:
                        gameStarter = new SteamGameStarter();
                        break;
                    case AGS.Core.AGS.Startup.StarterNames.SOrigin:
                        gameStarter = new OriginGameStarter();
                        break;
                    case AGS.Core.AGS.Startup.StarterNames.SUplay:
                        gameStarter = new UplayGameStarter();
                        break;
                    case AGS.Core.AGS.Startup.StarterNames.SBattleNet:
                        gameStarter = new BattleNetStarter();
                        break;
                    case AGS.Core.AGS.Startup.StarterNames.SEpicGame:
                        gameStarter = new EpicGameStarter();
                        break;
                    case AGS.Core.AGS.Startup.StarterNames.SDiscord:
                        gameStarter = new DiscordGameStarter();
                        break;
                    default:
                        return Exit(ReturnCode.ERR_DETECTION_STARTER_UNKNOWN);
                }
            }
            catch (InvalidArgsException)
            {
                return Exit(ReturnCode.ERR_DETECTION_STARTER_UNKNOWN);
            }
            catch (MissingVendorApplicationException)
            {
                return Exit(ReturnCode.ERR_DETECTOR_DP_MISSING);
            }

            return Exit(ReturnCode.SUCCESS);
        }

        /// <summary>
        /// Extension method that returns true only when the string has non-whitespace content and
        /// contains at least one character from Path.GetInvalidPathChars. A null, empty or
        /// whitespace-only string gives false, so this is not an emptiness check. For example, a
        /// path containing a NUL character returns true.
        /// </summary>
        internal static bool HasInvalidPathCharacters(this string path)
        {
            return (!String.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) >= 0);
        }

        /// <summary>
        /// Return codes travel as IntPtr values: the enum is cast to int and wrapped, and callers
        /// recover it by converting back.
        /// </summary>
        internal static IntPtr Exit(ReturnCode code)
        {
            return new IntPtr((int)code);
        }

        /// <summary>
        /// Wraps a raw integer code that has no ReturnCode member.
        /// </summary>
        internal static IntPtr Exit(int code)
        {
            return new IntPtr(code);
        }

        /// <summary>
        /// If the Steam key is missing or the value is absent, the null-conditional operators yield
        /// null instead of throwing. Any registry exception is logged and also gives null.
        /// </summary>
        internal static string GetSteamParameterFromRegistry(string key)
        {
            try
            {
                return GetSteamMainKey()?.GetValue(key)?.ToString();
            }
            catch (Exception e)
            {
                Logger.Error("Unknown error in GetSteamParameterFromRegistry");
                Logger.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// There is no null-conditional operator after GetValue, so an absent value makes ToString
        /// throw. The catch turns that, and any other error, into null without logging. A missing
        /// Origin key gives null directly.
        /// </summary>
        internal static string GetOriginParameterFromRegistry(string key)
        {
            try
            {
                return GetOriginMainKey()?.GetValue(key).ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Behaves like the Origin reader: an absent value or any error silently gives null.
        /// </summary>
        internal static string GetUplayParameterFromRegistry(string key)
        {
            try
            {
                return GetUplayMainKey()?.GetValue(key).ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// An absent value throws inside the try block. That case and any other error are logged
        /// and return null.
        /// </summary>
        internal static string GetUBattleNetParameterFromRegistry(string key)
        {
            try
            {
                return GetBattleNetMainKey()?.GetValue(key).ToString();
            }
            catch (Exception e)
            {
                Logger.Error($"Unknown error in GetUBattleNetParameterFromRegistry");
                Logger.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Behaves like the Battle.net reader: an absent value or any error is logged and returns
        /// null.
        /// </summary>
        internal static string GetEpicParameterFromRegistry(string key)
        {
            try
            {
                return GetEpicMainKey()?.GetValue(key).ToString();
            }
            catch (Exception e)
            {
                Logger.Error($"Unknown error in GetEpicParameterFromRegistry");
                Logger.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Probes four locations in order: the 64-bit view with WOW6432Node, the 64-bit view with
        /// the plain SOFTWARE path, then the same two paths in the 32-bit view. The first hit is
        /// returned, opened read-only by the single-argument OpenSubKey. WOW6432Node in the 64-bit
        /// view is where entries written by 32-bit installers land, so it is tried first. Returns
        /// null when no location exists.
        /// </summary>
        internal static RegistryKey GetEpicMainKey()
        {
            RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            RegistryKey mainKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\EpicGames\Unreal Engine");
            if (mainKey != null)
            {
                return mainKey;
            }

            mainKey = baseKey.OpenSubKey(@"SOFTWARE\EpicGames\Unreal Engine");
            if (mainKey != null)
            {
                return mainKey;
            }

            baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            mainKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\EpicGames\Unreal Engine");
            if (mainKey != null)
            {
                return mainKey;
            }

            mainKey = baseKey.OpenSubKey(@"SOFTWARE\EpicGames\Unreal Engine");
            if (mainKey != null)
            {
                return mainKey;
            }

            return null;
        }

        /// <summary>
        /// Uses the same four-location probe as the Epic reader, applied to the Battle.net entry
        /// under the Windows Uninstall list.
        /// </summary>
        internal static RegistryKey GetBattleNetMainKey()
        {
            RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            RegistryKey mainKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Battle.net");
            if (mainKey != null)
            {
                return mainKey;
            }

            mainKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Battle.net");
            if (mainKey != null)
            {
                return mainKey;
            }

            baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            mainKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Battle.net");
            if (mainKey != null)
            {
                return mainKey;
            }

            mainKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Battle.net");
            if (mainKey != null)
            {
                return mainKey;
            }

            return null;
        }

        /// <summary>
        /// Uses the same four-location probe for the Valve Steam key. The result feeds
        /// GetSteamParameterFromRegistry.
        /// </summary>
        internal static RegistryKey GetSteamMainKey()
        {
            RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            RegistryKey steamKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Valve\Steam");
            if (steamKey != null)
            {
                return steamKey;
            }

            steamKey = baseKey.OpenSubKey(@"SOFTWARE\Valve\Steam");
            if (steamKey != null)
            {
                return steamKey;
            }

            baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            steamKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Valve\Steam");
            if (steamKey != null)
            {
                return steamKey;
            }

            steamKey = baseKey.OpenSubKey(@"SOFTWARE\Valve\Steam");
            if (steamKey != null)
            {
                return steamKey;
            }

            return null;
        }

        /// <summary>
        /// Uses the same four-location probe for the Origin key. The result feeds
        /// GetOriginParameterFromRegistry.
        /// </summary>
        internal static RegistryKey GetOriginMainKey()
        {
            RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            RegistryKey mainKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Origin");
            if (mainKey != null)
            {
                return mainKey;
            }

            mainKey = baseKey.OpenSubKey(@"SOFTWARE\Origin");
            if (mainKey != null)
            {
                return mainKey;
            }
            baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            mainKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Origin");
            if (mainKey != null)
            {
                return mainKey;
            }

            mainKey = baseKey.OpenSubKey(@"SOFTWARE\Origin");
            if (mainKey != null)
            {
                return mainKey;
            }

            return null;
        }

        /// <summary>
        /// Uses the same four-location probe for the Ubisoft Launcher key. The result feeds
        /// GetUplayParameterFromRegistry.
        /// </summary>
        internal static RegistryKey GetUplayMainKey()
        {
            RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            RegistryKey mainKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Ubisoft\Launcher");
            if (mainKey != null)
            {
                return mainKey;
            }

            mainKey = baseKey.OpenSubKey(@"SOFTWARE\Ubisoft\Launcher");
            if (mainKey != null)
            {
                return mainKey;
            }
            baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
            mainKey = baseKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Ubisoft\Launcher");
            if (mainKey != null)
            {
                return mainKey;
            }

            mainKey = baseKey.OpenSubKey(@"SOFTWARE\Ubisoft\Launcher");
            if (mainKey != null)
            {
                return mainKey;
            }

            return null;
        }

        /// <summary>
        /// Resolves each entry with Path.GetFullPath, relative to the current directory for
        /// relative paths, and joins the results with Path.PathSeparator. With current directory
        /// C:\w, the list ["a", "C:\b"] builds "C:\w\a;C:\b;" and then returns "C:\w\a;C:\b". A
        /// null list throws, and GetFullPath throws on malformed entries.
        /// </summary>
        internal static string PathListToString(List<string> pathList)
        {
            string combinedString = "";
            foreach (string path in pathList)
            {
                combinedString += Path.GetFullPath(path) + Path.PathSeparator;
            }

            // Every non-empty result ends with one separator, which this trims. An empty list
            // leaves "" and is returned unchanged.
            if (combinedString.Length > 1)
            {
                return combinedString.Substring(0, combinedString.Length - 1);
            }

            return combinedString;
        }


    }
}
