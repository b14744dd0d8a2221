/*
 * Extends LogMessageObject with an untyped response object for logging.
 */
namespace TriPos.Shared.Logging
{
    public class LogMessageWithResponseObject : LogMessageObject
    {
        public object Response { get; set; }
    }
}
