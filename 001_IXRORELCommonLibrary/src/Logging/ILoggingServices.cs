/*
 * Declares a single generic WriteLine. Callers such as ConfigService pass their own type as T,
 * along with a level, an optional exception and LogFilters flags, which default to Verbose and
 * None.
 */
using System;

namespace IXROREL.CommonLibrary.Logging
{
    public interface ILoggingServices
    {
        void WriteLine<T>(string message, LogLevel logLevel = LogLevel.Verbose, Exception exception = null, LogFilters filters = LogFilters.None);
    }
}
