namespace TriPos.Shared.Logging
{
    /// <summary>
    /// Log levels by the names of the log4net levels, so a level name parses to its member.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Off
    }
}
