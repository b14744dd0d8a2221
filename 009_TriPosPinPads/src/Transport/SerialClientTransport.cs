/*
 * Carries pin pad traffic over a serial port. Connecting opens the port with the stored settings,
 * gives its stream to the base transport and starts a background read loop. Each chunk read goes
 * to the packet protocol, whose messages come back through HandleMessageArrived into a queue that
 * ReadPacketAsync drains. Writes go straight to the stream under the base stream lock. Reads and
 * writes first reopen a closed port, and a read error stops the connection.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Collections;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// A serial port transport that reads incoming data in the background, lets the packet protocol
    /// assemble complete messages and queues them, as SmartTcpClientTransport does over TCP.
    /// </summary>
    public class SerialClientTransport : PinPadTransport, IHasPacketProtocol
    {
        private const string WritePacketNotAbleToLockStream = "WritePacket - Cannot lock stream";

        private readonly string portName;
        private readonly int baudRate;
        private readonly Parity parity;
        private readonly int dataBits;
        private readonly StopBits stopBits;
        private readonly Handshake handshake;
        private IAsyncQueue<byte[]> receiveQueue;
        private SerialPort serialPort;
        private CancellationTokenSource readCancellationTokenSource;

        public SerialClientTransport(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits,
            Handshake handshake, int receivePacketDelay, IPacketProtocol packetProtocol)
            : base(receivePacketDelay)
        {
            this.portName = portName;
            this.baudRate = baudRate;
            this.parity = parity;
            this.dataBits = dataBits;
            this.stopBits = stopBits;
            this.handshake = handshake;
            receiveQueue = new AsyncQueue<byte[]>();
            PacketProtocol = packetProtocol;
            // Wired once here, so every message the protocol assembles, on any later connection,
            // lands in the receive queue.
            PacketProtocol.MessageArrived = HandleMessageArrived;
        }

        public IPacketProtocol PacketProtocol { get; set; }

        /// <summary>
        /// False before the first connect and after StopConnection, which drops the port reference.
        /// </summary>
        public override bool IsConnected => serialPort != null && serialPort.IsOpen;

        public override bool IsSameConnection(IPinPadTransport transport)
        {
            // Two transports share a connection when both are serial and name the same port
            // regardless of case, so COM3 and com3 match.
            return transport is SerialClientTransport serialTransport &&
                   string.Equals(portName, serialTransport.portName, StringComparison.OrdinalIgnoreCase);
        }

        public override void PurgeInBuffer()
        {
            // Takes the queue that Clear returns and also empties the protocol's partial data, so
            // leftover bytes cannot join the next message.
            receiveQueue = receiveQueue.Clear();
            PacketProtocol.ResetBuffer();
        }

        public override void PurgeOutBuffer()
        {
            if (IsConnected)
            {
                serialPort.DiscardOutBuffer();
            }
        }

        public override bool Connect()
        {
            var connected = ConnectInternal();
            if (connected)
            {
                OnPinPadConnected();
            }
            return connected;
        }

        public override void ReopenConnection()
        {
            // Unlike Connect, reopening raises no connected event, though StopConnection raises a
            // disconnected one when a port existed.
            StopConnection();
            ConnectInternal();
        }

        private bool ConnectInternal()
        {
            try
            {
                // Input left from an earlier connection is dropped before the new port opens.
                PurgeInBuffer();
                serialPort = new SerialPort(portName, baudRate, parity, dataBits, stopBits) { Handshake = handshake };
                serialPort.Open();
                Stream = serialPort.BaseStream;
                readCancellationTokenSource = new CancellationTokenSource();
                // Started without awaiting; the loop runs until the port closes or this token is
                // cancelled.
                ReadAsync(readCancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                // Any failure, such as a port that cannot be opened, is logged as a warning and
                // reported as false instead of thrown.
                Log.Warn(e.Message);
                return false;
            }
            return true;
        }

        public override void StopConnection()
        {
            if (serialPort != null)
            {
                // Cancelling before closing lets a pending read end with
                // OperationCanceledException, which the loop ignores before it sees the token and
                // exits.
                readCancellationTokenSource?.Cancel();
                serialPort.Close();
                serialPort = null;
                OnPinPadDisconnected();
            }
        }

        public override async Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true)
        {
            if (!IsConnected)
            {
                // One reconnect attempt; if the port still is not open the read fails with
                // DisconnectException.
                ReopenConnection();
            }

            if (!IsConnected)
            {
                throw new DisconnectException();
            }

            // Waits up to timeout for a queued message, using the current read loop's token, or
            // none when no connection was ever made.
            if (await receiveQueue.HasDataAsync(timeout, readCancellationTokenSource?.Token ?? CancellationToken.None).ConfigureAwait(false))
            {
                receiveQueue.TryDequeue(out var message);
                return message;
            }

            // A wait that found nothing counts as a disconnect if the port closed meanwhile,
            // otherwise as a timeout.
            if (!IsConnected)
            {
                throw new DisconnectException();
            }
            throw new TimeoutException();
        }

        public override async Task WritePacketAsync(byte[] data, bool waitForAck, CancellationToken cancellationToken)
        {
            if (!IsConnected)
            {
                ReopenConnection();
            }

            // Writes are serialized through the base stream lock; if it is not free within
            // StreamLockTimeout the write fails with a TimeoutException.
            if (!await StreamLock.WaitAsync(StreamLockTimeout).ConfigureAwait(false))
            {
                throw new TimeoutException(WritePacketNotAbleToLockStream);
            }

            try
            {
                await Stream.WriteAsync(data, 0, data.Length, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Any write failure, cancellation included, is rethrown as a PinPadException with
                // the generic error code.
                throw new PinPadException(PinPadErrorCode.Error, e);
            }
            finally
            {
                StreamLock.Release();
            }
        }

        public void HandleMessageArrived(byte[] bytes)
        {
            receiveQueue.Enqueue(bytes);
        }

        private async void ReadAsync(CancellationToken token)
        {
            var buffer = new byte[2048];
            while (IsConnected && !token.IsCancellationRequested)
            {
                try
                {
                    // Each read yields at most 2048 bytes, so a longer burst arrives over several
                    // reads and the packet protocol decides how chunks form messages.
                    var bytesRead = await Stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false);
                    if (bytesRead > 0)
                    {
                        // The buffer is reused, so the bytes are copied into an array of exactly
                        // bytesRead length, for example 5 bytes into a 5-byte array.
                        var data = new byte[bytesRead];
                        Array.Copy(buffer, data, bytesRead);
                        PacketProtocol.DataReceived(data);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    // Any other read error ends the connection; StopConnection clears the port, so
                    // IsConnected turns false and the loop stops.
                    Log.Error(e);
                    StopConnection();
                }
            }
        }
    }
}
