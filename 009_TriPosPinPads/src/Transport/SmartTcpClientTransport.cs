using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Collections;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    ///  A TCP client transport that reads incoming data in the background and queues the complete messages
    /// </summary>
    public class SmartTcpClientTransport : PinPadTransport, IHasPacketProtocol, IDisposable
    {
        /// <summary>
        /// Replaced wholesale by ClearQueue, so callers must not hold on to a reference across a
        /// purge.
        /// </summary>
        private IAsyncQueue<byte[]> _receiveQueue;

        private const string RetryMessage = "Retrying WriteReadPacketAsync.  Retry count = ";
        private const string WritePacketNotAbleToLockStream = "WritePacket - Cannot lock stream";
        private const string EmptyResponseOnReadStream = "Empty response on read";

        private TcpClient _tcpClient;
        private bool _disposed = false;
        public Stream _stream = null;
        private CancellationTokenSource clientCancellationTokenSource;
        /// <summary>
        /// IP Address to connect to.
        /// </summary>
        protected IPAddress SocketAddress { get; set; }
        /// <summary>
        /// Port to connect to.
        /// </summary>
        protected int SocketPort { get; set; }

        public IPacketProtocol PacketProtocol { get; set; }

        private const string TcpIpServerTransportNotImplemented = "TCP/IP server transport not implemented";

        /// <summary>
        /// The finalizer passes false, and Dispose(false) releases nothing, so an undisposed
        /// transport leaves its socket to the TcpClient's own finalization.
        /// </summary>
        ~SmartTcpClientTransport()
        {
            Dispose(false);
        }

        public override bool IsConnected {
            get
            {
                if (_tcpClient != null)
                    return _tcpClient.Connected;
                return false;
            }
        }

        /// <summary>
        /// Create the TCP client transport for the given address and port.
        /// </summary>
        /// <param name="address">The IP address to connect to.</param>
        /// <param name="port">The port to connect to.</param>
        /// <param name="receivePacketDelay">The number of milliseconds to delay after sleeping while checking for incoming packets</param>
        /// <param name="packetProtocol">The protocol that assembles complete messages from the received data.</param>
        public SmartTcpClientTransport(string address, int port, int receivePacketDelay, IPacketProtocol packetProtocol)
            : base(receivePacketDelay)
        {
            // IPAddress.Parse accepts only a literal address; a host name throws FormatException
            // here, at construction.
            SocketAddress = IPAddress.Parse(address);
            SocketPort = port;
            _receiveQueue = new AsyncQueue<byte[]>();
            this.PacketProtocol = packetProtocol;
            // The protocol calls back into this transport, so one protocol instance must not be
            // shared between transports.
            this.PacketProtocol.MessageArrived = HandleMessageArrived;
        }

        public override bool IsSameConnection(IPinPadTransport transport)
        {
            // Addresses are compared by their string form, so two transports to the same address
            // and port count as one connection.
            if (transport is SmartTcpClientTransport ipTransport)
                if (SocketAddress.ToString() == ipTransport.SocketAddress.ToString() &&
                    SocketPort == ipTransport.SocketPort)
                    return true;

            return false;
        }

        /// <summary>
        /// Purge the input buffer
        /// </summary>
        public override void PurgeInBuffer()
        {
            ClearQueue().GetAwaiter().GetResult();
        }

        private Task ClearQueue()
        {
            // Clear returns the queue to use from now on, which is why the field is reassigned
            // rather than cleared in place.
            _receiveQueue = _receiveQueue.Clear();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Purge the output buffer
        /// </summary>
        public override void PurgeOutBuffer()
        {
            // Not implemented for IP
        }

        /// <summary>
        /// Clear the input buffer, write data and then read response
        /// </summary>
        /// <param name="writeData">Data to write</param>
        /// <param name="readTimeout">Time to wait for response</param>
        /// <returns>The response packet</returns>
        public async override Task<byte[]> WriteReadPacketAsync(byte[] writeData, int readTimeout)
        {
            byte[] returnValue = null;
            bool tryAgain = true;
            int retries = 0;

            while (tryAgain)
            {
                tryAgain = false;
                // Purging before each attempt drops any late reply from a failed attempt, so it is
                // never taken as the answer to the resend.
                PurgeInBuffer();
                try
                {
                    // Write the data
                    await WritePacketAsync(writeData).ConfigureAwait(false);

                    // Read the response
                    returnValue = await ReadPacketAsync(readTimeout).ConfigureAwait(false);
                }
                catch (DisconnectException)
                {
                    // Up to 11 attempts in all: the first plus ten retries after a
                    // DisconnectException; the eleventh failure is rethrown. Timeouts and other
                    // errors are not retried.
                    if (retries == 10)
                    {
                        throw;
                    }
                    tryAgain = true;
                    retries++;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Read a packet from the PIN Pad
        /// </summary>
        /// <param name="timeout">The amount of time to wait for the input packet</param>
        /// <returns>A read packet</returns>
        public override async Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true)
        {
            // Reconnects lazily, so a read after the device dropped the link restarts the
            // background reader.
            if (IsDisconnected)
                ReopenConnection();
            if (IsDisconnected)
                throw new DisconnectException();

            // Waits on the client token, so StopConnection cancels a pending read instead of
            // letting it run out the timeout.
            if ( await _receiveQueue.HasDataAsync(timeout, clientCancellationTokenSource.Token).ConfigureAwait(false))
            {
                _receiveQueue.TryDequeue(out var message);
                return message;
            }
            else
            {
                // When the wait fails, a dropped connection is reported as DisconnectException so
                // WriteReadPacketAsync retries; a live connection with no data is a plain timeout.
                if (IsDisconnected)
                    throw new DisconnectException();

                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Write data to the stream
        /// </summary>
        /// <param name="data">The data to be sent</param>
        public override async Task WritePacketAsync(byte[] data, bool waitForAck)
        {
            await WritePacketAsync(data, waitForAck, CancellationToken.None).ConfigureAwait(false);
        }

        public override async Task WritePacketAsync(byte[] data, bool waitForAck, CancellationToken cancellationToken)
        {
            if (IsDisconnected)
                ReopenConnection();

            // The wait is capped at 3 seconds so a writer stuck holding the lock cannot block
            // every later write forever.
            bool success = await StreamLock.WaitAsync(3000);

            if (!success)
                throw new TimeoutException(WritePacketNotAbleToLockStream);

            try
            {
                // Any write failure, cancellation included, surfaces as PinPadException and is not
                // retried by WriteReadPacketAsync.
                await Stream.WriteAsync(data, 0, data.Length, clientCancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                throw new PinPadException(PinPadErrorCode.Error, e);
            }
            finally
            {
                // Released in finally so a failed write cannot leave the lock held.
                StreamLock.Release();
            }
        }

        /// <summary>
        /// ReOpen the streams as part of error recovery
        /// </summary>
        public override void ReopenConnection()
        {
            // Stop first so the old reader is cancelled and the client dropped; ConnectClient then
            // builds a fresh TcpClient.
            StopConnection();
            ConnectInternal();
        }

        /// <summary>
        /// Connect a stream
        /// </summary>
        public override bool Connect()
        {
            // The connected event is raised only here, not on ReopenConnection.
            var returnValue = ConnectInternal();
            if (returnValue)
                OnPinPadConnected();

            return returnValue;
        }

        private bool IsDisconnected
        {
            get { return _tcpClient is null || !_tcpClient.Connected; }
        }

        /// <summary>
        /// Returns false instead of throwing, so the caller learns of a failed connect only through
        /// the return value and the warning log.
        /// </summary>
        private bool ConnectInternal()
        {
            try
            {
                PurgeInBuffer();

                // Blocks on the async connect; ConfigureAwait(false) inside ConnectClient keeps
                // this from deadlocking on a UI synchronization context.
                ConnectClient().GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Log.Warn(e.Message);
                return false;
            }
            return true;
        }

        private async Task ConnectClient()
        {
            if (SocketAddress == null)
            {
                throw new NotImplementedException(TcpIpServerTransportNotImplemented);
            }
            else
            {
                // Keep-alive is set only when the client is created, because StopConnection nulls
                // the client and every reconnect builds a new one.
                if (_tcpClient == null)
                {
                    _tcpClient = new TcpClient();
                    var sizeOfUint = 4;
                    uint on = 1;
                    uint keepAliveTimeOutInMillisecs = 30000;
                    uint keepAliveDetectionIntervalInMillisecs = 10000;
                    // Three 4-byte values in the order on/off, idle time, probe interval: 12
                    // bytes, with a first probe after 30 s idle and then every 10 s.
                    byte[] keepAlive = new byte[sizeOfUint * 3];
                    Array.Copy(BitConverter.GetBytes(on), 0, keepAlive, 0, sizeOfUint);
                    Array.Copy(BitConverter.GetBytes(keepAliveTimeOutInMillisecs), 0, keepAlive, sizeOfUint, sizeOfUint);
                    Array.Copy(BitConverter.GetBytes(keepAliveDetectionIntervalInMillisecs), 0, keepAlive, sizeOfUint * 2, sizeOfUint);
                    _tcpClient.Client.IOControl(IOControlCode.KeepAliveValues, keepAlive, null);
                }

                if (!_tcpClient.Connected)
                {
                    await _tcpClient.ConnectAsync(SocketAddress, SocketPort).ConfigureAwait(false);
                    Stream = _tcpClient.GetStream();
                    // Set after the stream exists; it applies to synchronous receives only, not to
                    // the ReadAsync loop.
                    _tcpClient.Client.ReceiveTimeout = 20;

                    // A new token per connection, so cancelling the old one stops only the old
                    // reader loop.
                    clientCancellationTokenSource = new CancellationTokenSource();
                    // Fire-and-forget on purpose: the loop runs until disconnect and reports
                    // errors by logging and stopping.
                    ReadAsync(clientCancellationTokenSource.Token);
                }
            }
        }

        /// <summary>
        /// Stop managing the connection as part of a stop
        /// </summary>
        public override void StopConnection()
        {
            if (_tcpClient != null)
            {
                // Cancel before closing the stream so the reader loop sees cancellation instead of
                // an I/O error.
                clientCancellationTokenSource?.Cancel();
                Stream?.Close();
                if (_tcpClient.Client.Connected)
                {
                    _tcpClient.Client.Disconnect(true);
                }
                // Nulling the client makes IsDisconnected true, which ends the reader loop and
                // forces the next connect to build a new client.
                _tcpClient = null;
                OnPinPadDisconnected();
            }
        }

        /// <summary>
        /// async void: exceptions must never escape, so every path inside the loop catches its own.
        /// </summary>
        private async void ReadAsync(CancellationToken token)
        {
            while (!IsDisconnected && !token.IsCancellationRequested)
            {
                try
                {
                    var data = await ReadStreamAsync(token).ConfigureAwait(false);
                    if (data == null)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, EmptyResponseOnReadStream);
                    }
                    // A zero-byte read means the remote side closed the socket. After
                    // StopConnection the loop condition is false and the loop ends.
                    if (data.Length == 0)
                    {
                        Log.Info("data length is 0, which indicates the device closed the connection.  Stopping TCP connection.");
                        // Called on the reader's own thread; it cancels this loop's token and
                        // nulls the client.
                        StopConnection();
                        continue;
                    }
                    // Send to packet protocol for parsing and callback of complete messages
                    PacketProtocol.DataReceived(data);
                }
                catch (OperationCanceledException)
                {
                    // Exception thrown by CancellationTokenSource.Cancel when we stop the connection.
                    // This is normal
                }
                catch (Exception e)
                {
                    Log.Error(e);
                    StopConnection();
                }
            }

        }

        /// <summary>
        /// This method receives a complete message from the packet protocol
        /// </summary>
        /// <param name="bytes"></param>
        public void HandleMessageArrived(byte[] bytes)
        {
            // Called by the packet protocol on the reader thread once per complete message.
            _receiveQueue.Enqueue(bytes);
        }

        public async Task<byte[]> ReadStreamAsync(CancellationToken token)
        {
            int bytesRead = 0;

            // A read returns at most 2048 bytes; longer messages come in pieces and the packet
            // protocol joins them.
            byte[] buffer = new byte[2048];

            bytesRead = await Stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false);
            // Copied to exact length so an empty array can mark end of stream to the caller.
            var returnBytes = new byte[bytesRead];
            Array.Copy(buffer, returnBytes, returnBytes.Length);

            return returnBytes;
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases anything; calls made after the first disposing one do
        /// nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {

                // If disposing equals true, dispose all managed resources.
                if (disposing)
                {
                    // Dispose the stream if we own it
                    if (_stream != null)
                    {
                        _stream.Dispose();
                        _stream = null;
                    }

                    // Dispose the stream lock
                    if (StreamLock != null)
                    {
                        StreamLock.Dispose();
                        StreamLock = null;
                    }

                    if (_tcpClient != null)
                    {
                        _tcpClient.Close();
                        _tcpClient?.Dispose();
                        _tcpClient = null;
                    }
                    // Set only when disposing, so a finalizer run never marks the object disposed.
                    _disposed = true;
                }
            }
        }

        #endregion
    }
}
