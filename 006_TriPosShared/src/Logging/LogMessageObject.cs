/*
 * Pairs message arguments with a line number for logging.
 */
namespace TriPos.Shared.Logging
{
    public class LogMessageObject
    {
        public object[] Arguments { get; set; }

        public int LineNumber { get; set; }
    }
}
