/*
 * Converts a log4net Level to LogLevel by a case-insensitive name match, returning the default
 * (Trace unless given) when no member matches.
 */
using System;
using System.Xml.Serialization;
using log4net.Core;

namespace TriPos.Shared.Logging
{
    public static class LogLevelExtensions
    {
        public static LogLevel ConvertToLogLevel(this Level level, LogLevel defaultLogLevel = LogLevel.Trace)
        {
            if (!Enum.TryParse(level.Name, true, out LogLevel logLevel))
                return defaultLogLevel;

            return logLevel;
        }
    }
}
