namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Interface for classes equipped with packet protocol. Packet protocols
    /// read packets (messages) from a stream of bytes
    /// </summary>
    public interface IHasPacketProtocol
    {
        /// <summary>
        /// Set by the host; arriving packets are passed to HandleMessageArrived.
        /// </summary>
        IPacketProtocol PacketProtocol { get; set; }
        void HandleMessageArrived(byte[] bytes);
    }
}
