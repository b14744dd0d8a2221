/*
 * Sends and receives framed pin pad messages over a TCP connection. Outgoing data is wrapped in a
 * start byte, an end byte and an LRC check digit, and can be preceded by a two-byte length. It is
 * then written and, for acknowledged definitions, sent again until an ACK byte arrives or the
 * tries run out. Incoming bytes are read one at a time through a state machine that finds the
 * start byte, collects the body (including binary runs of a stated length), checks the LRC,
 * answers with ACK or NAK and strips the framing. Reads and writes each wait on a base-class
 * semaphore, and a socket and stream must exist, from the socket constructor or Connect, before
 * either is used.
 */
namespace TriPos.PinPads.Transport
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using Exceptions;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Wrappers;

    public class IpPinPadTransport : PinPadTransport
    {
        #region Fields

        private const string PacketDefinitionNotInitialized = "Packet definition is not initialized.";
        private const string LrcDoesNotMatchAndNoNakDefined = "LRC did not match and no NAK defined.";
        private const string DF90LengthTimeout = "DF90 length timeout";
        private const string DF90TagTimeout = "DF90 tag timeout";
        private const string TCPIPServerTransportNotImplemented = "TCP/IP server transport not implemented.";
        private const string UnknownByteReceivedFromPinPadAndWaitingForACK = "UNKNOWN received waiting for ACK";
        private const string EOTReceivedWaitingForAck = "EOT received waiting for ACK";
        private const string NAKReceivedWaitingForAck = "NAK received waiting for ACK";
        private const string NothingReceivedWaitingForAck = "NOTHING received waiting for ACK";

        /// <summary>
        /// Framing for acknowledged traffic: STX and ETX around the body, one LRC byte after ETX,
        /// an ACK/NAK handshake, and EOT recognised as a complete one-byte reply.
        /// </summary>
        private static readonly PacketDefinition StxEtxPacketDefinition = new PacketDefinition
        {
            StartByte = Control.Stx,
            EndByte = Control.Etx,
            AckByte = Control.Ack,
            NakByte = Control.Nak,
            CheckDigitMethod = CheckDigitMethod.Lrc,
            EotByte = Control.Eot
        };

        /// <summary>
        /// Same framing without the handshake: writes are sent once without waiting, reads send no
        /// reply, and an LRC mismatch throws because there is no NAK to send.
        /// </summary>
        private static readonly PacketDefinition StxEtxNoAckPacketDefinition = new PacketDefinition
        {
            StartByte = Control.Stx,
            EndByte = Control.Etx,
            AckByte = PacketDefinition.NotUsed,
            NakByte = PacketDefinition.NotUsed,
            CheckDigitMethod = CheckDigitMethod.Lrc,
            EotByte = Control.Eot
        };

        #endregion

        #region Properties

        protected TriPos.Shared.Interfaces.ISocket Socket { get; set; }

        protected IPAddress SocketAddress { get; set; }

        protected int SocketPort { get; set; }

        /// <summary>
        /// When true, every outgoing packet and ACK/NAK starts with a two-byte length, and
        /// ReadPacketAsync and ReadAckNakAsync consume and discard two such bytes before the framed
        /// data.
        /// </summary>
        public bool PacketLengthIncludedInPacket { get; set; } = false;

        #endregion

        #region Constructor

        public IpPinPadTransport(string address, int port) : this(address, port, 0) { }

        /// <summary>
        /// IPAddress.Parse throws on text that is not an IP address, so a bad address fails here
        /// rather than at Connect.
        /// </summary>
        public IpPinPadTransport(string address, int port, int receivePacketDelay) : base(receivePacketDelay)
        {
            this.SocketAddress = IPAddress.Parse(address);
            this.SocketPort = port;
        }

        public IpPinPadTransport(int port) : this(port, 0) { }

        /// <summary>
        /// No address is stored, so ConnectSocket throws NotImplementedException and Connect
        /// returns false for instances built this way.
        /// </summary>
        public IpPinPadTransport(int port, int receivePacketDelay) : base(receivePacketDelay)
        {
            this.SocketPort = port;
        }

        public IpPinPadTransport(TriPos.Shared.Interfaces.ISocket socket) : this(socket, 0) { }

        /// <summary>
        /// The supplied socket is used as is and the connected event is raised at once.
        /// SocketAddress stays null here, so ReopenConnection on such an instance drops the socket
        /// and then throws from ConnectSocket.
        /// </summary>
        public IpPinPadTransport(TriPos.Shared.Interfaces.ISocket socket, int receivePacketDelay) : base(receivePacketDelay)
        {
            this.Socket = socket;
            this.CreateStreamForSocket();

            this.OnPinPadConnected();
        }

        #endregion

        /// <summary>
        /// False when no socket has been set yet, or after StopConnection has cleared it.
        /// </summary>
        public override bool IsConnected => this.Socket?.Connected ?? false;

        /// <summary>
        /// Two IP transports match when their address text and port agree; a transport of any other
        /// type never matches.
        /// </summary>
        public override bool IsSameConnection(IPinPadTransport transport)
        {
            if ((transport is IpPinPadTransport ipTransport) && (this.SocketAddress.ToString() == ipTransport.SocketAddress.ToString()) && (this.SocketPort == ipTransport.SocketPort))
                return true;
            return false;
        }

        #region Read/Write Packets
        public override async Task WritePacketAsync(byte[] data, bool waitForAck)
        {
            await this.WritePacketAsync(data, waitForAck, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses three attempts; waitForAck picks the acknowledged definition over the one without
        /// ACK/NAK.
        /// </summary>
        public override async Task WritePacketAsync(byte[] data, bool waitForAck, CancellationToken cancellationToken)
        {
            await this.WritePacketAsync(data, waitForAck ? StxEtxPacketDefinition : StxEtxNoAckPacketDefinition, 3).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads one packet with up to three attempts; sendAck decides whether the reader answers
        /// with ACK/NAK. Returns the body without framing, or a single EOT byte.
        /// </summary>
        public override async Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true)
        {
            var packetDefinitions = new PacketDefinition[] { sendAck ? StxEtxPacketDefinition : StxEtxNoAckPacketDefinition };
            var rtnval = await ReadPacketAsync(packetDefinitions, false, 3, timeout).ConfigureAwait(false);
            return rtnval;
        }

        /// <summary>
        /// Holds the read lock, then on each attempt stores bytes in packetStream while
        /// receivePacketState moves from Start through Packet and CheckDigit to Ok and Done. A
        /// timeout of -1 waits without limit. Otherwise an attempt ends once timeout milliseconds
        /// have passed since the attempt began, or since the start byte arrived. An attempt ending
        /// in Retry (LRC mismatch, NAK sent) leaves returnValue null, so null is returned if no
        /// later attempt succeeds; any other unfinished state throws TimeoutException.
        /// </summary>
        internal async Task<byte[]> ReadPacketAsync(PacketDefinition[] packetDefinitions, bool allowOutOfPacket, int tryCount, int timeout)
        {
            // Waits up to 3000 ms for the read semaphore; the finally block below releases it on
            // every exit path after this point.
            var lockAvailable = await this.ReadStreamLock.WaitAsync(3000).ConfigureAwait(false);
            if (!lockAvailable)
            {
                throw new TimeoutException("ReadPacket - Cannot lock stream.");
            }

            // A zero or negative count still gives one attempt.
            if(tryCount <= 0)
            {
                tryCount = 1;
            }

            byte[] returnValue = null;

            try
            {
                var receivePacketState = ReceivePacketState.Start;
                // The loop also stops early once the state reaches Error or any later value in the
                // enum's order.
                for (var tries = 0; tries < tryCount && receivePacketState < ReceivePacketState.Error; tries++)
                {
                    using (var packetStream = new MemoryStream())
                    {
                        PacketDefinition packetDefinition = null;
                        var numberOfCheckDigits = 0;
                        var checkDigitCount = 0;
                        var receivingBinaryLength = 0;
                        // Each attempt restarts the state machine; with a length prefix the first
                        // state consumes those two bytes.
                        receivePacketState = this.PacketLengthIncludedInPacket ? ReceivePacketState.TcpIpLength : ReceivePacketState.Start;

                        // Reset again when a start byte is matched, so once a packet has begun the
                        // timeout is measured from its start.
                        DateTime packetStartTime = DateTime.Now;

                        while (true)
                        {
                            // A negative result means no byte arrived within ReadByteTimeout.
                            var packetByte = await this.ReadByteAsync(ReadByteTimeout).ConfigureAwait(false);
                            if (packetByte < 0)
                            { 
                                // The short pause keeps the loop from spinning while idle. With a
                                // timeout of 0 the attempt ends after the first read, whether or
                                // not a byte came.
                                if (timeout > 0)
                                {
                                    await Task.Delay(10).ConfigureAwait(false);
                                }
                                goto PacketProcessed;
                            }

                            // Past the Start state, a definition must already have been chosen.
                            if (receivePacketState > ReceivePacketState.Start)
                            {
                                if (packetDefinition == null)
                                {
                                    throw new PinPadException(TriPos.Shared.Common.TransactionFlowStatus.Unexpected,
                                        IpPinPadTransport.PacketDefinitionNotInitialized);
                                }
                            }

                            // Every received byte is stored before the switch, so packetStream
                            // holds the full frame, and the offsets in HandleCheckDigits and
                            // HandleOk count the start byte, end byte and check digit.
                            await this.WriteByteAsync(packetStream, (byte)packetByte).ConfigureAwait(false);
                            switch (receivePacketState)
                            {
                                // The first length byte was just stored and the second is read
                                // here without storing. Moving Position back to 0 lets the next
                                // byte overwrite the first, so the length prefix is dropped
                                // unchecked.
                                case ReceivePacketState.TcpIpLength:
                                    packetByte = await this.ReadByteAsync(ReadByteTimeout).ConfigureAwait(false);
                                    packetStream.Position = 0;
                                    receivePacketState = ReceivePacketState.Start;
                                    goto PacketProcessed;

                                case ReceivePacketState.Start:
                                    // Picks the first definition that has no start byte, or whose
                                    // start byte or EOT byte equals this byte; LRC sets one check
                                    // digit, other methods none.
                                    foreach (var defition in packetDefinitions)
                                    {
                                        if (defition.StartByte == PacketDefinition.NotUsed || packetByte == defition.StartByte || packetByte == defition.EotByte)
                                        {
                                            packetDefinition = defition;
                                            switch (packetDefinition.CheckDigitMethod)
                                            {
                                                case CheckDigitMethod.Binary:
                                                    break;

                                                case CheckDigitMethod.Lrc:
                                                    numberOfCheckDigits = 1;
                                                    break;

                                                case CheckDigitMethod.Crc:
                                                    break;
                                                
                                                default:
                                                    break;
                                            }
                                            packetStartTime = DateTime.Now;
                                            break;
                                        }
                                    }
                                    // Resetting Position overwrites a byte that starts no known
                                    // packet, so stray bytes before the start byte are skipped.
                                    if (packetDefinition == null)
                                    {
                                        // no packet definition, failure
                                        packetStream.Position = 0;
                                        goto PacketProcessed;
                                    }
                                    // An EOT alone is a complete reply and is returned as a
                                    // one-byte array, with no ACK sent.
                                    if (packetDefinition.EotByte != PacketDefinition.NotUsed && packetByte == packetDefinition.EotByte)
                                    {
                                        returnValue = new[] { Convert.ToByte(packetByte) };
                                        receivePacketState = ReceivePacketState.Done;
                                        goto PacketProcessed;
                                    }
                                    receivePacketState = ReceivePacketState.Packet;

                                    // When the definition has no start byte, this first byte is
                                    // already body data and is handled as such at once.
                                    if (packetDefinition.StartByte != PacketDefinition.NotUsed)
                                    {
                                        break;
                                    }
                                    goto case ReceivePacketState.Packet;

                                case ReceivePacketState.Packet:
                                    // The end byte closes the body only outside a binary run, so
                                    // binary data may contain that value.
                                    if ((receivingBinaryLength <= 0) && (packetByte == packetDefinition?.EndByte))
                                    {
                                        checkDigitCount = 0;
                                        receivePacketState = ReceivePacketState.CheckDigit;
                                        goto case ReceivePacketState.CheckDigit;
                                    }
                                    // check if we're already reading binary
                                    if (receivingBinaryLength > 0)
                                    {
                                        receivingBinaryLength--;
                                        break;
                                    }
                                    // check if we need to read some binary
                                    if (this.BinaryPackets != null)
                                    {
                                        // A binary run starts when the stored byte count equals a
                                        // packet's ReceiveLength and its identifier matches the
                                        // bytes so far; GetLength then gives how many following
                                        // bytes are taken as raw data.
                                        foreach (var packet in this.BinaryPackets)
                                        {
                                            if (packetStream.Position == packet.ReceiveLength)
                                            {
                                                if (packet.MatchesIdentifier(packetStream.ToArray()))
                                                {
                                                    receivingBinaryLength = packet.GetLength(packetStream.ToArray());
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // At least two stored bytes are needed for the tag check
                                    // below.
                                    if (receivingBinaryLength > 0 || packetStream.Position <= 1)
                                    {
                                        break;
                                    }
                                    // ID EMV Adjustment
                                    var packetArray = packetStream.GetBuffer();
                                    // Only 0xDF 0x90 as the last two stored bytes triggers the
                                    // extra reads. The next byte is stored, and the byte after it
                                    // is stored and used as the count of raw bytes that follow.
                                    if ((packetArray[packetStream.Position - 2] != 0xdf) || (packetArray[packetStream.Position - 1] != 0x90))
                                    {
                                        break;
                                    }
                                    // Here a missing byte throws TimeoutException at once instead
                                    // of ending the attempt by timeout.
                                    packetByte = await this.ReadByteAsync(ReadByteTimeout).ConfigureAwait(false);
                                    if (packetByte < 0)
                                    {
                                        throw new TimeoutException(IpPinPadTransport.DF90TagTimeout);
                                    }
                                    packetStream.WriteByte((byte)packetByte);

                                    packetByte = await this.ReadByteAsync(ReadByteTimeout).ConfigureAwait(false);
                                    if (packetByte < 0)
                                    {
                                        throw new TimeoutException(IpPinPadTransport.DF90LengthTimeout);
                                    }
                                    await this.WriteByteAsync(packetStream, (byte)packetByte).ConfigureAwait(false);
                                    receivingBinaryLength = packetByte;
                                    break;

                                case ReceivePacketState.CheckDigit:
                                    // The first pass comes straight from the end byte, so with LRC
                                    // the count rises to 1 and the next byte, the LRC itself, is
                                    // the one checked.
                                    if (checkDigitCount < numberOfCheckDigits)
                                    {
                                        checkDigitCount++;
                                        break;
                                    }
                                    if (packetDefinition?.CheckDigitMethod == CheckDigitMethod.Lrc)
                                    {
                                        // Returns Ok after sending ACK, or Retry after sending NAK
                                        // and purging input; throws when no NAK is defined.
                                        receivePacketState = await HandleCheckDigits(packetDefinition, packetStream, checkDigitCount, packetByte).ConfigureAwait(false);
                                    }
                                    else
                                    {
                                        // Without a check digit the packet is accepted and
                                        // acknowledged without checking.
                                        if (packetDefinition?.AckByte != PacketDefinition.NotUsed)
                                        {
                                            await this.WriteAckNakAsync(packetDefinition.AckByte).ConfigureAwait(false);
                                        }
                                        receivePacketState = ReceivePacketState.Ok;
                                    }
                                    if (receivePacketState != ReceivePacketState.Ok)
                                    {
                                        break;
                                    }
                                    goto case ReceivePacketState.Ok;

                                case ReceivePacketState.Ok:
                                    var packetData = HandleOk(packetDefinition, packetStream, checkDigitCount);
                                    returnValue = packetData.ReturnValue;
                                    receivePacketState = packetData.ReceivePacketState;
                                    break;

                                case ReceivePacketState.Done:
                                case ReceivePacketState.Error:
                                case ReceivePacketState.Stop:
                                case ReceivePacketState.Retry:
                                    goto PacketProcessed;
                            }
                            PacketProcessed:
                            if ((receivePacketState == ReceivePacketState.Done) || (receivePacketState == ReceivePacketState.Error) ||
                                (receivePacketState == ReceivePacketState.Stop) || (receivePacketState == ReceivePacketState.Retry))
                            {
                                break;
                            }
                            // A timeout of -1 turns this limit off.
                            if (timeout != -1 && (DateTime.Now - packetStartTime).TotalMilliseconds >= timeout)
                            {
                                break;
                            }
                            continue;
                        }
                        // Error and Stop also end here with TimeoutException.
                        if ((receivePacketState != ReceivePacketState.Done) && (receivePacketState != ReceivePacketState.Retry))
                        {
                            throw new TimeoutException();
                        }
                        packetDefinition = null;
                    }
                }
            }
            finally
            {
                this.ReadStreamLock.Release();
            }

            // The delay runs after the lock is released, and only when a packet is actually
            // returned.
            if (returnValue != null && ReceivePacketDelay > 0)
            {
                await Task.Delay(ReceivePacketDelay).ConfigureAwait(false);
            }

            return returnValue;
        }

        /// <summary>
        /// Computes the LRC over the stored bytes from after the start byte up to, but not
        /// including, the check digit, and compares it with packetByte. For STX 'A' 'B' ETX LRC,
        /// Position is 5, index 1 and length 5 - (1 + 1) = 3, covering 'A', 'B' and ETX.
        /// </summary>
        private async Task<ReceivePacketState> HandleCheckDigits(PacketDefinition packetDefinition, MemoryStream packetStream, int checkDigitCount, int packetByte)
        {
            var index = 0;
            if(packetDefinition.StartByte != PacketDefinition.NotUsed)
            {
                index = 1;
            }

            if (packetByte == PinPadTransport.CalculateLrc(packetStream.ToArray(), index, (int)(packetStream.Position - (index + checkDigitCount))))
            {
                if (packetDefinition.AckByte != PacketDefinition.NotUsed)
                {
                    await this.WriteAckNakAsync(packetDefinition.AckByte).ConfigureAwait(false);
                }
                return ReceivePacketState.Ok;
            }

            if (packetDefinition.NakByte == PacketDefinition.NotUsed)
            {
                throw new PinPadException(PinPadErrorCode.Error, IpPinPadTransport.LrcDoesNotMatchAndNoNakDefined);
            }
            // After the NAK, pending input is discarded before the caller's next attempt.
            await this.WriteAckNakAsync(packetDefinition.NakByte).ConfigureAwait(false);
            await this.Stream.FlushAsync().ConfigureAwait(false);
            this.PurgeInBuffer();
            this.PurgeOutBuffer();
            return ReceivePacketState.Retry;
        }

        /// <summary>
        /// Strips the framing: skips the start byte and drops the check digits and the end byte.
        /// For STX 'A' 'B' ETX LRC, Position 5 gives length 5 - (1 + 1) - 1 = 2, so the result is
        /// 'A' 'B'.
        /// </summary>
        private PacketData HandleOk(PacketDefinition packetDefinition, MemoryStream packetStream, int checkDigitCount)
        {
            var offset = 0;
            if (packetDefinition?.StartByte != PacketDefinition.NotUsed)
            {
                offset = 1;
            }
            var length = (int)packetStream.Position - (offset + checkDigitCount);
            if (packetDefinition?.EndByte != PacketDefinition.NotUsed)
            {
                length--;
            }

            var result = new byte[length];
            Array.Copy(packetStream.ToArray(), offset, result, 0, result.Length);

            var rtnval = new PacketData
            {
                ReturnValue = result,
                ReceivePacketState = ReceivePacketState.Done
            };

            return rtnval;
        }

        /// <summary>
        /// Builds the whole frame in memory, then sends it up to tryCount times, waiting for ACK
        /// after each send when the definition has one. The last failure reason (nothing, NAK, EOT
        /// or another byte) is thrown once every try has failed. A definition without ACK is sent
        /// once and never throws for lack of a reply.
        /// </summary>
        internal async Task WritePacketAsync(byte[] data, PacketDefinition packetDefinition, int tryCount)
        {
            // Waits up to 3000 ms for the write semaphore, which the finally block releases.
            var lockAvailable = await this.StreamLock.WaitAsync(3000).ConfigureAwait(false);
            if (!lockAvailable)
            {
                throw new TimeoutException("Cannot lock write stream.");
            }

            if (tryCount <= 0)
            {
                tryCount = 1;
            }
            
            try
            {
                using (var packetStream = new MemoryStream(data.Length))
                {
                    if (this.PacketLengthIncludedInPacket)
                    {
                        // Two placeholder bytes reserve room for the length, which is filled in
                        // once the frame size is known.
                        await packetStream.WriteAsync(ushort.MaxValue.GetBytes(true), 0, 2).ConfigureAwait(false);
                    }
                    if (packetDefinition.StartByte != PacketDefinition.NotUsed)
                    {
                        await this.WriteByteAsync(packetStream, (byte)packetDefinition.StartByte).ConfigureAwait(false);
                    }
                    await packetStream.WriteAsync(data, 0, data.Length);
                    if (packetDefinition.EndByte != PacketDefinition.NotUsed)
                    {
                        await this.WriteByteAsync(packetStream, (byte)packetDefinition.EndByte);
                    }
                    if (packetDefinition.CheckDigitMethod == CheckDigitMethod.Lrc)
                    {
                        // The LRC starts after the length prefix and the start byte and runs
                        // through the end byte. For 3 data bytes with both options, index is 3 and
                        // 2 + 1 + 3 + 1 = 7 bytes are stored, so the LRC covers 4 bytes.
                        var index = this.PacketLengthIncludedInPacket ? 2 : 0;
                        if (packetDefinition.StartByte != PacketDefinition.NotUsed)
                        {
                            index++;
                        }
                        await this.WriteByteAsync(packetStream, PinPadTransport.CalculateLrc(packetStream.ToArray(), index, (int)(packetStream.Position - index))).ConfigureAwait(false);
                    }
                    if (this.PacketLengthIncludedInPacket)
                    {
                        // The prefix counts everything after itself: in the example above the
                        // frame is 8 bytes and the prefix holds 6. Position is then restored,
                        // because the send below uses it as the frame length.
                        var length = (ushort)packetStream.Position;
                        packetStream.Position = 0;
                        await packetStream.WriteAsync(((ushort)(length - 2)).GetBytes(true), 0, 2).ConfigureAwait(false);
                        packetStream.Position = length;
                    }

                    Exception exception = null;
                    for (var tries = 0; tries < tryCount; tries++)
                    {
                        // Stale input is discarded before each send, so an old byte is not taken
                        // as this packet's reply.
                        this.PurgeInBuffer();
                        this.PurgeOutBuffer();
                        await this.Stream.WriteAsync(packetStream.ToArray(), 0, (int)packetStream.Position).ConfigureAwait(false);

                        if (packetDefinition.AckByte == PacketDefinition.NotUsed)
                        {
                            break;
                        }

                        // Only -1 counts as no reply. Every other value that is not ACK sets a
                        // failure reason, and the loop sends again while tries remain.
                        var ackNak = await ReadAckNakAsync(AckTimeout, new[] { packetDefinition.AckByte, packetDefinition.NakByte }).ConfigureAwait(false);
                        if (ackNak == -1)
                        {
                            exception = new PinPadException(PinPadErrorCode.Error, IpPinPadTransport.NothingReceivedWaitingForAck);
                            continue;
                        }
                        if (packetDefinition.AckByte != PacketDefinition.NotUsed && ackNak == packetDefinition.AckByte)
                        {
                            exception = null;
                            break;
                        }
                        if (packetDefinition.NakByte != PacketDefinition.NotUsed && ackNak == packetDefinition.NakByte)
                        {
                            exception = new PinPadException(PinPadErrorCode.Error, IpPinPadTransport.NAKReceivedWaitingForAck);
                        }
                        else if (packetDefinition.EotByte != PacketDefinition.NotUsed && ackNak == packetDefinition.EotByte)
                        {
                            exception = new PinPadException(PinPadErrorCode.Error, IpPinPadTransport.EOTReceivedWaitingForAck);
                        }
                        else
                        {
                            exception = new PinPadException(PinPadErrorCode.Error, IpPinPadTransport.UnknownByteReceivedFromPinPadAndWaitingForACK);
                        }
                    }
                    if (exception != null)
                    {
                        throw exception;
                    }
                }
            }
            finally
            {
                this.StreamLock.Release();
            }
        }

        /// <summary>
        /// With the length option, the byte is preceded by 0 and 1, a length of one when read high
        /// byte first.
        /// </summary>
        internal async Task WriteAckNakAsync(int ackNak)
        {
            var buffer = this.PacketLengthIncludedInPacket ? new byte[] { 0, 1, (byte)ackNak } : new[] { (byte)ackNak };
            await this.Stream.WriteAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
        }

        /// <summary>
        /// With the length option, two prefix bytes are read first: the first with the full
        /// timeout, later reads with 100 ms each. A negative result from any read is returned as
        /// is. The final read is limited to the allowed bytes through ReadByteAsync.
        /// </summary>
        internal async Task<int> ReadAckNakAsync(int timeout, int[] allowedAckNak)
        {
            var buffer = 0;
            if (this.PacketLengthIncludedInPacket)
            {
                buffer = await this.ReadByteAsync(timeout).ConfigureAwait(false);
                timeout = 100;
                if (buffer >= 0)
                {
                    buffer = await this.ReadByteAsync(timeout).ConfigureAwait(false);
                }
            }
            if (buffer >= 0)
            {
                buffer = await this.ReadByteAsync(timeout, allowedAckNak).ConfigureAwait(false);
            }
            return (buffer);
        }
        #endregion

        #region Buffer

        /// <summary>
        /// Reads and discards whatever the socket reports as available, after setting a 10 ms
        /// receive timeout.
        /// </summary>
        public override void PurgeInBuffer()
        {
            if (this.Socket.Available > 0)
            {
                this.Socket.ReceiveTimeout = 10;
                var buffer = new byte[this.Socket.Available];
                this.Socket.Receive(buffer);
            }
        }

        public override void PurgeOutBuffer()
        {
        }

        #endregion

        #region Open/Close

        /// <summary>
        /// Always drops the current socket and connects afresh with a 1000 ms timeout; unlike
        /// Connect, exceptions are not caught here.
        /// </summary>
        public override void ReopenConnection()
        {
            this.ClearSocket();
            this.ConnectSocket(1000);
        }

        /// <summary>
        /// Connects with a 30000 ms timeout. Any failure is logged as a warning and reported as
        /// false, and the connected event fires only on success.
        /// </summary>
        public override bool Connect()
        {
            try
            {
                this.ConnectSocket(30000);
            }
            catch(Exception ex)
            {
                Log.Warn(ex.Message);
                return false;
            }
            this.OnPinPadConnected();
            return true;
        }

        /// <summary>
        /// Reuses a connected socket, replaces a disconnected one, and creates a stream only when
        /// none exists; a socket replaced through ClearSocket also gets a new stream, because
        /// ClearSocket sets Stream to null.
        /// </summary>
        private void ConnectSocket(int connectionTimeout)
        {
            if (this.SocketAddress == null)
            {
                throw new NotImplementedException(TCPIPServerTransportNotImplemented);
            }

            // An existing socket is reused only while it is connected.
            if (this.Socket != null && !this.Socket.Connected)
            {
                this.ClearSocket();
            }
            if (this.Socket == null)
            {
                this.Socket = new SocketWrapper(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                this.Socket.Connect(new IPEndPoint(this.SocketAddress, this.SocketPort), connectionTimeout);
            }

            if (this.Stream == null)
            {
                // update the stream to be a network stream
                this.Stream = new NetworkStreamWrapper(Socket) { ReadTimeout = PinPadTransport.ReadByteTimeout, WriteTimeout = 3000 }.Instance;
            }
        }

        public override void StopConnection()
        {
            this.ClearSocket();
        }

        /// <summary>
        /// The stream is dropped first; shutdown and disconnect run only on a connected socket, and
        /// the reference is cleared in every case.
        /// </summary>
        private void ClearSocket()
        {
            this.Stream = null;
            if (this.Socket != null && this.Socket.Connected)
            {
                this.Socket.Shutdown(SocketShutdown.Both);
                this.Socket.Disconnect(false);
            }
            this.Socket = null;
        }

        /// <summary>
        /// Wraps the current Socket in a new network stream, replacing any existing Stream; reads
        /// time out after ReadByteTimeout and writes after 3000 ms.
        /// </summary>
        public void CreateStreamForSocket()
        {
            // update the stream to be a network stream
            this.Stream = new NetworkStreamWrapper(Socket) { ReadTimeout = PinPadTransport.ReadByteTimeout, WriteTimeout = 3000 }.Instance;
        }
        #endregion
    }

    /// <summary>
    /// Describes one framing: the bytes that start and end a packet, the bytes that acknowledge,
    /// reject or end the exchange, and how the check digit is computed.
    /// </summary>
    internal class PacketDefinition
    {
        #region Properties

        /// <summary>
        /// int.MinValue lies outside 0 to 255, so no received byte ever matches a field set to it,
        /// and that part of the framing counts as absent.
        /// </summary>
        internal const int NotUsed = int.MinValue;

        internal int StartByte { get; set; }

        internal int EndByte { get; set; }

        internal int AckByte { get; set; }

        internal int NakByte { get; set; }

        internal int EotByte { get; set; }

        internal CheckDigitMethod CheckDigitMethod { get; set; }
        #endregion
    }
}
