/*
 * Carries a log call's arguments and line number, with a subclass that adds a response object.
 */
namespace TriPos.Shared.Logging
{
    public class LogMessageObject
    {
        public object[] Arguments { get; set; }
        public int LineNumber { get; set; }
    }

    public class LogMessageWithResponseObject : LogMessageObject
    {
        public object Response { get; set; }
    }
}
