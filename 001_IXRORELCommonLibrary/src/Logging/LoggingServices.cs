/*
 * Configures process-wide logging through Serilog and writes tagged lines to it. The static
 * constructor runs once before first use: it gives Filters a startup value, creates Instance,
 * points the global Log.Logger at two daily files under the local application data folder, and
 * then takes Filters from ConfigService. Each WriteLine overload ends in the generic one, which
 * prefixes the type name, always passes Error and Fatal, and passes other levels only when Filters
 * covers the filters given.
 */
using System;
using System.Diagnostics;
using System.IO;
using IXROREL.CommonLibrary.Config;
using IXROREL.CommonLibrary.Constants;
using Serilog;
using Serilog.Events;

namespace IXROREL.CommonLibrary.Logging
{
    public class LoggingServices : ILoggingServices
    {
        public static int DebugRetainDays { get; } = 14;

        /// <summary>
        /// Serilog takes this as the retained file count per sink, so it counts files, not days;
        /// size rollovers within a day use up the same allowance.
        /// </summary>
        public static int ReleaseRetainDays { get; } = 7;

        public static bool Enabled { get; set; } = true;

        static LoggingServices()
        {
            // Set before the try, so Filters keeps this value if anything below throws and the
            // empty catch swallows it.
            Filters = LogFilters.ErrorsAndStartup;
            Instance = Instance ?? new LoggingServices();
            var logFileNameError = string.Empty;
            var logFileNameInfo = string.Empty;
            try
            {
                string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                logFileNameError = Path.Combine(folderPath, "Intel", "GCC", "gcc_log_error_.txt");
                logFileNameInfo = Path.Combine(folderPath, "Intel", "GCC", "gcc_log_information_.txt");
                // Log.Logger is replaced only here. Each file sink is its own sub-logger with its
                // own level filter, so warning, error and fatal events go to one daily file and
                // debug and information events to another.
                if (Instance != null && Log.Logger != null)
                {
                    // Arguments by position: a 1 GiB limit per file, no buffering, no shared
                    // access, a new file each day and on reaching the limit, and at most
                    // ReleaseRetainDays files kept.
                    var logger = new LoggerConfiguration()
                        .MinimumLevel.Debug()

                        .WriteTo.Logger((x) => x
                            .Filter.ByIncludingOnly((y) => y.Level >= LogEventLevel.Warning)
                            .WriteTo.File(logFileNameError, LogEventLevel.Verbose, "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", null, 1073741824L, null, false, false, null, RollingInterval.Day, true, ReleaseRetainDays, null, null))
                        .WriteTo.Logger((x) => x
                            .Filter.ByIncludingOnly((y) => y.Level == LogEventLevel.Information || y.Level == LogEventLevel.Debug)
                            .WriteTo.File(logFileNameInfo, LogEventLevel.Verbose, "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", null, 1073741824L, null, false, false, null, RollingInterval.Day, true, ReleaseRetainDays, null, null))

                        .CreateLogger();

                    // Verbose events are below the minimum, so they reach no file; Warning goes
                    // with the errors and Debug with the information.
                    Log.Logger = logger;
                }
                // Runs only once the logger has been set up; if the config read throws, Filters
                // stays ErrorsAndStartup.
                Filters = ConfigService.GetLogFiltersFromConfigFile();
            }
            catch (Exception)
            {
            }
        }

        public static LoggingServices Instance
        {
            get;
        }

        public static LogFilters Filters
        {
            get;
        }

        public void WriteLine<T>(string methodName, string message, LogLevel logLevel, LogFilters filters = LogFilters.None)
        {
            // Example: Load and done become "Load. done", which the next overload prefixes with a
            // tab and the type name.
            WriteLine<T>(methodName + ". " + message, logLevel, null, filters);
        }

        public void WriteLine<T>(string message, LogLevel logLevel = LogLevel.Verbose, Exception exception = null, LogFilters filters = LogFilters.None)
        {
            message = "\t" + typeof(T).Name + ". " + message;
            if (logLevel != LogLevel.Error && logLevel != LogLevel.Fatal && !LoggingEnabledForFilters(filters))
            {
                return;
            }
            // Levels are matched by their enums' underlying numbers, Serilog's being Verbose 0 to
            // Fatal 5. With the Debug minimum set above, Verbose, the default level, writes
            // nothing.
            if (logLevel.GetHashCode() == LogEventLevel.Verbose.GetHashCode() && Log.Logger.IsEnabled(LogEventLevel.Verbose))
            {
                Log.Logger.Verbose(exception, message);
            }
            if (logLevel.GetHashCode() == LogEventLevel.Debug.GetHashCode() && Log.Logger.IsEnabled(LogEventLevel.Debug))
            {
                Log.Logger.Debug(exception, message);
            }
            if (logLevel.GetHashCode() == LogEventLevel.Error.GetHashCode() && Log.Logger.IsEnabled(LogEventLevel.Error))
            {
                Log.Logger.Error(exception, message);
            }
            if (logLevel.GetHashCode() == LogEventLevel.Fatal.GetHashCode() && Log.Logger.IsEnabled(LogEventLevel.Fatal))
            {
                Log.Logger.Fatal(exception, message);
            }
            if (logLevel.GetHashCode() == LogEventLevel.Information.GetHashCode() && Log.Logger.IsEnabled(LogEventLevel.Information))
            {
                Log.Logger.Information(exception, message);
            }
            if (logLevel.GetHashCode() == LogEventLevel.Warning.GetHashCode() && Log.Logger.IsEnabled(LogEventLevel.Warning))
            {
                Log.Logger.Warning(exception, message);
            }
        }

        /// <summary>
        /// For callers that name no type: the line is prefixed with this class's name.
        /// </summary>
        public void WriteLine(string message, LogLevel logLevel = LogLevel.Verbose, Exception exception = null, LogFilters filters = LogFilters.None)
        {
            WriteLine<LoggingServices>(message, logLevel, exception, filters);
        }

        private bool LoggingEnabledForFilters(LogFilters logFilters)
        {
            // True only when every bit set in logFilters is also set in Filters.
            return Filters.HasFlag(logFilters);
        }
    }
}
