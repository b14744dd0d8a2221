/*
 * Lists the states of receiving a packet, from TCP/IP length and start through the check digit to
 * done.
 */
namespace TriPos.PinPads.Transport
{
    internal enum ReceivePacketState
    {
        TcpIpLength,
        Start,
        Packet,
        CheckDigit,
        Ok,
        Retry,
        Error,
        Stop,
        Done
    }
}
