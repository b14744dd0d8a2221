/*
 * Logging record that adds a serial number and a pin pad event type to LoggingObject.
 */
namespace TriPos.Shared.Logging
{
    public class ConnectionLoggingObject : LoggingObject
    {
        public string SerialNumber { get; set; }
        public PinPadEventType PinPadEventType { get; set; }
    }
}
