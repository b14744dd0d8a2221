/*
 * Log entry that adds a PIN pad's serial number, model number and id.
 */
namespace TriPos.Shared.Logging
{
    public class PinPadLoggingObject : LoggingObject
    {
        public string SerialNumber { get; set; }

        public string ModelNumber { get; set; }

        public int PinPadId { get; set; }
    }
}
