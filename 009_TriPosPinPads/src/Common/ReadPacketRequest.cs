/*
 * A packet read: its timeout and optional validation settings.
 */
namespace TriPos.PinPads.Common
{
    public class ReadPacketRequest
    {
        public int ReadTimeout { get; set; }
        public PacketValidationSettings ValidationSettings { get; set; }
    }
}
