/*
 * Log entry for PIN pad communication that records the pad's IP and host port, with Action preset.
 */
namespace TriPos.Shared.Logging
{
    public class PinPadIdLoggingObject : LoggingObject
    {
        public PinPadIdLoggingObject() { Action = "PIN Pad Communication";  }

        public string PinPadIp { get; set; }

        public string PinPadHostPort { get; set; }
    }
}
