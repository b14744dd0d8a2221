using System;
using System.Threading;
using System.Threading.Tasks;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Transport layer interface.
    /// </summary>
    public interface IPinPadTransport
    {
        /// <summary>
        /// SuppressConnectDisconnectEvents lets reconnection happen without raising these events.
        /// </summary>
        event EventHandler<EventArgs> PinPadConnected;
        event EventHandler<EventArgs> PinPadDisconnected;
        /// <summary>
        /// Raised for packets that arrive without a pending request.
        /// </summary>
        event EventHandler<byte[]> AsynchronousPacketReceived;
        bool SuppressConnectDisconnectEvents { get; set; }


        /// <summary>
        /// Parsing configuration of binary data in a response when dealing with binary data
        /// </summary>
        PinPadBinaryPacket[] BinaryPackets { get; set; }

        /// <summary>
        /// Gets the type of this implementation of transport
        /// </summary>
        Type TransportType { get; }
        bool IsConnected { get; }
        Guid RequestId { get; }
        /// <summary>
        /// Compares two transports to see whether they use the same underlying connection.
        /// </summary>
        bool IsSameConnection(IPinPadTransport transport);

        /// <summary>
        /// Immediately purge input buffer - performed before writing in ReadWrite methods
        /// </summary>
        void PurgeInBuffer();

        /// <summary>
        /// Immediately purge output buffer - performed before writing in ReadWrite methods
        /// </summary>
        void PurgeOutBuffer();

        /// <summary>
        /// Read a byte with a timeout.
        /// If timeout is exceeded, PaymentException is thrown with PinPadResult.PosTimeout
        /// code.
        /// Read a byte is guarenteed to use the parameter it is passed for its timeout.
        /// If you are expecting multiple messages, this method will be ok, because the client
        /// has control over when to call anothe read byte method.
        /// </summary>
        /// <param name="timeout">Milliseconds to wait for byte to arrive</param>
        /// <returns>First byte that is read or payment exception with timeout code</returns>
        Task<int> ReadByteAsync(int timeout);

        /// <summary>
        /// Read the first non-zero value from the message.
        /// If a zero byte is read, a PaymentException with timeout code will be thrown 
        /// In all other cases, Read Byte will behave as described above.
        /// </summary>
        /// <param name="timeout">Milliseconds to wait for byte to arrive</param>
        /// <returns>First byte that is read or payment exception with timeout code</returns>
        Task<int> ReadByteAsync(int timeout, int waitFor);

        /// <summary>
        /// Variant that waits for any one of several byte values.
        /// </summary>
        Task<int> ReadByteAsync(int timeout, int[] waitFor);

        /// <summary>
        /// By default an acknowledgement is sent once the packet is received.
        /// </summary>
        Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true);

        /// <summary>
        /// Write a packet and wait for response.
        /// </summary>
        Task<byte[]> WriteReadPacketAsync(string writeData, int readTimeout);
        /// <summary>
        /// The token allows the wait for a response to be cancelled.
        /// </summary>
        Task<byte[]> WriteReadPacketAsync(string writeData, int readTimeout, CancellationToken cancellationToken);

        /// <summary>
        /// Write a packet and wait for reponse.
        /// </summary>
        Task<byte[]> WriteReadPacketAsync(byte[] writeData, int readTimeout);
        Task<byte[]> WriteReadPacketAsync(byte[] writeData, int readTimeout, CancellationToken cancellationToken);

        /// <summary>
        /// Write a packet without noFrame (no TCP frame length, no start character at end) but WITH packet protocol.
        /// Do not wait for response
        /// </summary>
        Task WritePacketAsync(string data);
        Task WritePacketAsync(string data, CancellationToken cancellationToken);

        /// <summary>
        /// Write packet in a message frame, without noFrame option.
        /// </summary>
        Task WritePacketAsync(string data, bool waitForAck);

        /// <summary>
        /// Send data, but do not wait for response
        /// </summary>
        Task WritePacketAsync(byte[] data);
        /// <summary>
        /// When waitForAck is true, the call waits for the device to acknowledge.
        /// </summary>
        Task WritePacketAsync(byte[] data, bool waitForAck);
        Task WritePacketAsync(byte[] data, bool waitForAck, CancellationToken cancellationToken);

        /// <summary>
        /// Get a string array of the response message fields fir the specific PinPad/Transport combination.
        /// </summary>
        /// <param name="response"> the response array from a write ready packed call</param>
        string[] GetResponseFields(byte[] response);
        /// <summary>
        /// Closes and opens the connection again.
        /// </summary>
        void ReopenConnection();

        bool Connect();
        void StopConnection();
    }
}
