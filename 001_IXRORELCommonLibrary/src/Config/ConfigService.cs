/*
 * Builds the logging LogFilters mask from config.json in the app's local data folder, under
 * settings.logging_filters. GetLogFiltersFromConfigFile drives the search and passes one mask by
 * ref through the private helpers, and each helper returns whether it set anything. Primary
 * filters replace the mask and stop the search. Otherwise component filters, and then the
 * internal_filters section, are applied in that order. Helper failures are rethrown as
 * ArgumentException, and the public method catches them and falls back to AllComponents.
 */
using IXROREL.CommonLibrary.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using Windows.Storage;

namespace IXROREL.CommonLibrary.Config
{
    public class ConfigService
    {
        /// <summary>
        /// The outcome depends on what the file holds. No file, no section, an empty section or any
        /// caught exception gives AllComponents. An enabled primary entry gives that entry's value.
        /// Enabled component or internal entries give ErrorsAndStartup ORed with them.
        /// </summary>
        public static LogFilters GetLogFiltersFromConfigFile()
        {
            bool isComponentFilterSet = false;
            bool isInternalFilterSet = false;
            // This starting value is returned when the file or the logging_filters section is
            // absent. AllComponents has every bit except EntryExit and Variables: 0xFFFFFFFF ^ 0x6
            // = 0xFFFFFFF9.
            LogFilters filter = LogFilters.AllComponents;

            try
            {
                // Get ApplicationData path
                string localFolderPath = ApplicationData.Current.LocalFolder.Path;
                string configFile = Path.Combine(localFolderPath, "config.json");
                // A missing file falls through to return AllComponents without writing any log
                // line.
                if (File.Exists(configFile))
                {
                    // Get the contents of the config file
                    JObject objlogConfigJson = JObject.Parse(File.ReadAllText(configFile));

                    if (objlogConfigJson == null)
                    {
                        LoggingServices.Instance.WriteLine<ConfigService>("Config file does not exist. Using default filter.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                        return filter;
                    }

                    //// the file exists, so lets read the logging_filters attribute
                    JToken objRootFilters = objlogConfigJson.SelectToken("settings.logging_filters");
                    // HasValues is false for an empty object or array, so "logging_filters": {} is
                    // treated like a missing section.
                    if (objRootFilters == null || !objRootFilters.HasValues)
                    {
                        LoggingServices.Instance.WriteLine<ConfigService>("Config file does not contain logging_filters attribute. Using default filter.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                        return filter;
                    }

                    // Set the default log filter to minimal: errors and essential components at Startup.
                    filter = LogFilters.ErrorsAndStartup;

                    // The mask has just been reset to ErrorsAndStartup. A primary entry replaces
                    // the whole mask, so an enabled primary Home returns 0x0008 alone.
                    if (GetPrimaryFiltersSet(objRootFilters, ref filter))
                    {
                        LoggingServices.Instance.WriteLine<ConfigService>($"Primary filter '{filter}' was set in config file. Stopping search for additional flags.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                        //// Primary filters not only overrides all other filters, but overrides everything except minimum filter: errors and essential components at Startup.
                        return filter;
                    }
                    else
                    {
                        // we did not find a primary filter, so lets look for component filters
                        isComponentFilterSet = GetComponentFiltersSet(objRootFilters, ref filter);

                        // now lets look for internal filters
                        isInternalFilterSet = GetInternalFilterSet(objRootFilters, ref filter);

                        // The section may hold only false entries, or names that are not
                        // LogFilters members. Then neither flag is set and the result is
                        // AllComponents rather than the ErrorsAndStartup base.
                        if (!isComponentFilterSet && !isInternalFilterSet)
                        {
                            // nothing in the config file was set, so defaults back to allComponents
                            LoggingServices.Instance.WriteLine<ConfigService>("No filters found. Using AllComponents filter for logging.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                            filter = LogFilters.AllComponents;
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<ConfigService>($"Current active filters are {filter}.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches the ArgumentException rethrown by the helpers. Concatenating
                // InnerException appends its ToString text, or nothing when it is null.
                LoggingServices.Instance.WriteLine<ConfigService>("Error parsing config file: " + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.ErrorsAndStartup);
                LoggingServices.Instance.WriteLine<ConfigService>("Using AllComponents filter for logging.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                filter = LogFilters.AllComponents;
            }

            return filter;
        }

        /// <summary>
        /// Scans primary_filters.filters under the given token, expecting an array of objects with
        /// name and value. Every enabled entry overwrites the mask, so the last one wins: Home then
        /// GPU, both true, leaves 0x0800. Returns true if any entry was applied.
        /// </summary>
        private static bool GetPrimaryFiltersSet(JToken rootFilters, ref LogFilters filter)
        {
            bool retVal = false;

            // Any failure while reading entries is rethrown as ArgumentException carrying the
            // message, for GetLogFiltersFromConfigFile to catch.
            try
            {
                JToken objFilters = rootFilters.SelectToken("primary_filters.filters");
                if (objFilters != null && objFilters.HasValues)
                {
                    foreach (JToken fil in objFilters.Children())
                    {
                        string filterName = fil.Value<string>("name");
                        bool filterValue = fil.Value<bool>("value");
                        // Enum.TryParse is case-sensitive here. It also accepts comma-separated
                        // names such as "Home, GPU", or a numeric string, so one entry can set
                        // several bits.
                        if (!string.IsNullOrEmpty(filterName) && Enum.TryParse(filterName, out LogFilters tempFilter) && filterValue == true)
                        {
                            retVal = true;
                            filter = tempFilter;
                            LoggingServices.Instance.WriteLine<ConfigService>($"Primary filter '{filter}' was set in config file. Subsequent primary flags will override this filter.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // throw it back up to the main function.
                throw new ArgumentException("GetPrimaryFiltersSet. Error parsing config file: " + ex.Message + ex.InnerException);
            }

            return retVal;
        }

        /// <summary>
        /// Uses the same layout as the primary scan, under component_filters.filters, but ORs
        /// enabled entries into the mask instead of replacing it. Returns true if any entry was
        /// added.
        /// </summary>
        private static bool GetComponentFiltersSet(JToken rootFilters, ref LogFilters filter)
        {
            bool retVal = false;

            try
            {
                JToken objFilters = rootFilters.SelectToken("component_filters.filters");

                if (objFilters != null && objFilters.HasValues)
                {
                    foreach (JToken fil in objFilters.Children())
                    {
                        string filterName = fil.Value<string>("name");
                        bool filterValue = fil.Value<bool>("value");
                        if (!string.IsNullOrEmpty(filterName) && Enum.TryParse(filterName, out LogFilters tempFilter) && filterValue == true)
                        {
                            retVal = true;
                            // Flags accumulate: base 0x0001 with Home and GPU enabled gives 0x0001
                            // | 0x0008 | 0x0800 = 0x0809. Duplicate entries change nothing.
                            filter = filter | tempFilter;
                            LoggingServices.Instance.WriteLine<ConfigService>($"Component filter '{filterName}' was set in config file and was added successfully.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // throw it back up to the main function.
                throw new ArgumentException("GetComponentFiltersSet. Error parsing config file: " + ex.Message + ex.InnerException);
            }

            return retVal;
        }

        /// <summary>
        /// Reads internal_filters, which repeats the primary_filters and component_filters layout.
        /// When that section is absent or empty it returns false and leaves the mask untouched.
        /// </summary>
        private static bool GetInternalFilterSet(JToken rootFilters, ref LogFilters filter)
        {
            bool retVal = false;

            try
            {
                JToken objInternalFilters = rootFilters.SelectToken("internal_filters");

                if (objInternalFilters == null || !objInternalFilters.HasValues)
                {
                    return retVal;
                }

                // An internal primary entry replaces the mask and discards component flags added
                // earlier: component Home plus internal primary GPU ends as 0x0800.
                if (GetPrimaryFiltersSet(objInternalFilters, ref filter))
                {
                    //// Primary filters not only overrides all other filters, but overrides everything except minimum filter: errors and essential components at Startup.
                    LoggingServices.Instance.WriteLine<ConfigService>($"Internal primary filter '{filter}' was set in config file. Stopping search for additional flags.", LogLevel.Debug, null, LogFilters.ErrorsAndStartup);
                    return true;
                }

                // With no internal primary, internal component entries are ORed on top of the
                // outer component flags.
                retVal = GetComponentFiltersSet(objInternalFilters, ref filter);
            }
            catch (Exception ex)
            {
                // throw it back up to the main function.
                throw new ArgumentException("GetComponentFiltersSet. Error parsing config file: " + ex.Message + ex.InnerException);
            }

            return retVal;
        }
    }
}
