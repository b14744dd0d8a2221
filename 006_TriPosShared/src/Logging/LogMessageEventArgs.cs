/*
 * Event payload that bundles a log message, an exception and a LogLevel, each settable after
 * construction.
 */
using System;

namespace TriPos.Shared.Logging
{
    public class LogMessageEventArgs : EventArgs
    {
        public LogMessageEventArgs(string message, Exception ex, LogLevel level)
        {
            Message = message;
            Exception = ex;
            LogLevel = level;
        }

        public Exception Exception { get; set; }

        public LogLevel LogLevel { get; set; }

        public string Message { get; set; }
    }
}
