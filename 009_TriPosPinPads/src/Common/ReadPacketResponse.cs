/*
 * A received packet as raw bytes, as text and split into fields.
 */
namespace TriPos.PinPads.Common
{
    public class ReadPacketResponse
    {
        public byte[] ByteResponse { get; set; }
        public string StringResponse { get; set; }
        public string[] FieldsResponse { get; set; }
    }
}
