/*
 * PIN pad log entry for a PinPadEventType, with Action preset.
 */
namespace TriPos.Shared.Logging
{
    public class PinPadEventLoggingObject : PinPadLoggingObject
    {
        public PinPadEventLoggingObject(){
            Action = "PIN Pad Event";
        }

        public PinPadEventType PinPadEvent { get; set; }
    }
}
