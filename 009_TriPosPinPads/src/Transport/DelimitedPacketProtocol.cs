using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Rebuilds STX..ETX+LRC packets from arbitrary chunks of incoming bytes. State carries across
    /// calls, so a packet may span several DataReceived calls.
    /// </summary>
    public class DelimitedPacketProtocol : IPacketProtocol
    {
        public const byte Stx = 0x02;
        public const byte Etx = 0x03;
        public const byte Eot = 0x04;
        public const byte Ack = 0x06;
        private const int LRCINDEX = -1;
        private const int UNWRAPPED_MESSAGE_LRC_START_INDEX = 1;

        public Action<byte[]> MessageArrived { get; set; }
        public PinPadBinaryPacket[] BinaryPackets { get; set; }
        public byte[] dataBuffer;
        private readonly int defaultBufferSize;
        private int bytesReceived;       
        private int remainingBinaryPacketBytes;
        private bool stxReceived;
        private bool checkedForBinaryPacket;
        private bool lastByteParsedIsEtx;
        public bool CompletePacketReceived;
        private readonly int maxMessageSize;
        private int receiveCompletePacketTimeoutMs = 5000;

        /// <summary>
        /// -1 means the value has not been computed yet. The largest ReceiveLength is cached on
        /// first use, so changing BinaryPackets later has no effect.
        /// </summary>
        private int maxBinaryPacketReceiveLength = -1;
        protected int MaxBinaryPacketReceiveLength
        {
            get
            {
                if (maxBinaryPacketReceiveLength == -1 && BinaryPackets != null && BinaryPackets.Length > 0)
                {
                    maxBinaryPacketReceiveLength = BinaryPackets.OrderByDescending(p => p.ReceiveLength).First().ReceiveLength;
                }
                return maxBinaryPacketReceiveLength;
            }
        }

        /// <summary>
        /// Protocol for delimited messages.  Message format example: STX|DATA|ETX|LRC 
        /// </summary>
        /// <param name="maxMessageSize"></param>
        /// <param name="binaryPackets">specifies if any packets can be emedded into messages.</param>
        public DelimitedPacketProtocol(int maxMessageSize, PinPadBinaryPacket[] binaryPackets, int receiveCompletePacketTimeoutMs = 5000)
        {
            this.maxMessageSize = maxMessageSize;
            BinaryPackets = binaryPackets;
            defaultBufferSize = 4096;
            dataBuffer = new byte[defaultBufferSize];
            this.receiveCompletePacketTimeoutMs = receiveCompletePacketTimeoutMs;
        }

        private object dataReceivedLock = new object();
        Stopwatch waitForEtxStopWatch = new Stopwatch();
        public void DataReceived(IList<byte> dataList)
        {
            if (!dataList.IsEmptyOrNull())
            {
                DataReceived(dataList.ToArray());
            }
        }

        /// <summary>
        /// Parses incoming bytes searching for complete packets delimited by STX (start of message) and ETX (end of message).
        /// Incoming bytes are accumumulated in a buffer until a complete packet is found bounded by an STX/ETX dilimiters.  
        /// Only then will the MessageArrived event trigger to process the complete unwrapped bytes.
        /// </summary>
        /// <param name="data"></param>
        public void DataReceived(byte[] data)
        {
            lock (dataReceivedLock)
            {
                // Used to suppress an immediately repeated identical packet within a single call.
                // It starts as a one-byte zero so the first packet never matches.
                byte[] lastPacket = new byte[1]; //init to a single zero byte, start/end with nonSTX 

                //Points to start of array to start searching
                int searchStartingIndex = 0;

                // Walk through the data array ...
                for (int i = 0; i < data.Length; i++)
                {
                    //1) If between packets search for ACK.
                    //If packet ACK is present, process that message immediately. 
                    //Continue search/building incoming byte buffer.
                    if (data[i].Equals(Ack) && !stxReceived)
                    {
                        var singleByteAck = new byte[] { Ack };
                        lastPacket = ProcessReceivedPacket(singleByteAck, 1, lastPacket);
                        searchStartingIndex = i + 1;
                        continue;
                    }

                    //2) Search for an STX if between packets.
                    if (!stxReceived)
                    {
                        // Bytes before the STX are discarded. The STX itself is copied later,
                        // because searchStartingIndex is not moved.
                        int indexOfStx = Array.IndexOf(data, Stx, i);

                        //No STX found.  Cannot start building bytes until we find the next STX char in this or subsequent DataReceived bytes.
                        if (indexOfStx < 0)
                        {
                            return;
                        }

                        //STX found, we start building in the next CopyDataToBuffer
                        waitForEtxStopWatch.Reset();
                        waitForEtxStopWatch.Start();
                        CompletePacketReceived = false;
                        stxReceived = true;
                        checkedForBinaryPacket = false;
                        remainingBinaryPacketBytes = 0;
                        i = indexOfStx;
                        continue;
                    }

                    //If the wait for ETX has taken longer than the timeout, not gonna see one, and search never ends.
                    if (waitForEtxStopWatch.IsRunning && waitForEtxStopWatch.ElapsedMilliseconds > receiveCompletePacketTimeoutMs)
                    {
                        waitForEtxStopWatch.Stop();
                        int firstBytesLength = bytesReceived >= 32 ? 32 : bytesReceived;
                        string msg = $"Timeout waiting for Complete Packet ({receiveCompletePacketTimeoutMs} ms).  Clearing the buffer.  " +
                                     $"bytesReceived = {bytesReceived}, first {firstBytesLength} bytes dataBuffer = {dataBuffer.ToHexString(0, firstBytesLength, true)}, {dataBuffer.ToAsciiString(0, firstBytesLength)}";
                        Log.Debug($"{msg}");

                        ResetBuffer();
                        continue;
                    }

                    // Skips over an embedded binary block so that ETX bytes inside its payload are
                    // not taken as the packet end.
                    i = CheckForBinaryPacket(data, i);

                    int indexOfEtx = 0;
                    if (!lastByteParsedIsEtx)
                    {
                        indexOfEtx = Array.IndexOf(data, Etx, i);
                        //Found an ETX - Copy from STX up to and including the ETX from this packet and after LRC for multimessage ACK packets.
                        //Found an ETX but did not LRC, lastbyteparsedIsEtx.  Copy up through ETX.  Process in next DataReceived.
                        if (indexOfEtx >= 0)
                        {
                            lastByteParsedIsEtx = true;
                            // The +2 covers the ETX and the LRC byte that follows it. If the LRC
                            // has not arrived yet, everything up to the end is buffered and the
                            // flag makes the next call take its first byte as the LRC.
                            int bytesReceivedThisRun = (indexOfEtx + 2) - searchStartingIndex;
                            if (bytesReceivedThisRun + searchStartingIndex > data.Length)
                            {
                                CopyToBuffer(data, searchStartingIndex, data.Length - searchStartingIndex);
                                return;
                            }
                            CopyToBuffer(data, searchStartingIndex, bytesReceivedThisRun);
                            //advance to the ETX to start the next search for the end part of a packet, or the start of the next packet in a multi-message packet.
                            searchStartingIndex = indexOfEtx + 2;
                        }
                    }
                    else //prev iteration found Etx but not Lrc
                    {
                        // The first byte of this chunk is the LRC that belongs to the ETX seen in
                        // the previous chunk.
                        CopyToBuffer(data, searchStartingIndex, 1); //copy lrc
                        searchStartingIndex++;
                    }

                    if (lastByteParsedIsEtx)
                    {
                        lastByteParsedIsEtx = false;
                        bool lrcValid = ValidateLRC(dataBuffer, bytesReceived);
                        //Check the packet is valid LRC.  If not, continue search.
                        if (lrcValid)
                        {
                            //Do not send this to consuming logic until the last chunk is complete.  STX is set again in next CopyToBuffer.
                            if (searchStartingIndex == 0 || data.Length == searchStartingIndex || (data.Length > searchStartingIndex && data[searchStartingIndex] == Stx))
                            {
                                waitForEtxStopWatch.Stop();
                                lastPacket = ProcessReceivedPacket(dataBuffer, bytesReceived, lastPacket);
                                ResetBuffer();
                                CompletePacketReceived = true;
                                // stxReceived is false after ResetBuffer, so the next loop pass
                                // searches for the next STX.
                                i = searchStartingIndex - 1; //advance to the ETX to start the next search for the end part of a packet, or the start of the next packet in a multi-message packet.
                            }
                        }
                        else
                        {
                            int firstBytesLength = bytesReceived >= 32 ? 32 : bytesReceived;
                            string msg = $"Found ETX but not a complete packet.  Will continue search after ETX.  bytesReceived = {bytesReceived}, first {firstBytesLength} bytes dataBuffer = {dataBuffer.ToHexString(0, firstBytesLength, true)}, {dataBuffer.ToAsciiString(0, firstBytesLength)}";
                            Log.Debug($"{msg}");

                            // A failed LRC keeps the buffered bytes, and the search continues
                            // after this ETX as if it were part of the data.
                            i = indexOfEtx;
                        }
                    }
                    else
                    {
                        CopyToBuffer(data, searchStartingIndex, data.Length - searchStartingIndex);
                        return;
                    }
                }
                CopyToBuffer(data, searchStartingIndex, data.Length - searchStartingIndex);
            }
        }

        private bool HasEmptyBinaryPacket(byte[] data, PinPadBinaryPacket binaryPacket)
        {
            // A block counts as empty when only ETX and LRC follow its length index and the LRC
            // over the lookahead is valid.
            return data.Length - binaryPacket.LengthIndex == 2 && ValidateLRC(data, data.Length);
        }

        /// <summary>
        /// checks for BinaryPackets that may be embedded in the message, and makes sure they are complete and not busted up by other messages coming in
        /// Handles the following situation: STX|BINARYPACKET_0NULLS|ETX|LRC gets sent, with  STX|FULLMESSAGE|ETX|BINARYPACKET with actual data in the next message.  
        /// To get around this, we keep track if the binary packet was complete, so we don't toss the next packet away
        /// 
        /// Handles the following situation: BINARYPACKETEmpty:   02 5A AA BF 07 00 00 00 00 07 00 00 00 00 07 BB 01 10 38 failed on a 7 0 INT.  Ack came with 11 bytes left to get, searched past the ETX and got garbage.
        /// Got an invalid/incomplete packet, then a second packet, qualified as a complete packet, but was actually not complete.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        private int CheckForBinaryPacket(byte[] data, int i)
        {
            if (BinaryPackets != null && BinaryPackets.Length > 0)
            {
                if (!checkedForBinaryPacket)
                {
                    //Look at the first n number of bytes to check for a match to PinpadBinaryPackets.  n = max of Receive Lengths set on any of the packets
                    byte[] packetData = new byte[MaxBinaryPacketReceiveLength];
                    // The lookahead is only attempted when the chunk holds enough bytes. Otherwise
                    // the packet is marked as checked without a match.
                    if (data.Length - i >= packetData.Length - 1)
                    {
                        packetData[0] = Stx;
                        Array.Copy(data, i, packetData, 1, packetData.Length - 1);
                        //We found a match to a PinpadBinaryPacket!
                        PinPadBinaryPacket binaryPacket = BinaryPackets.FirstOrDefault(p => p.MatchesIdentifier(packetData));
                        if (binaryPacket != null)
                        {
                            //If this packet is empty, continue on like nobody's business
                            if (!HasEmptyBinaryPacket(packetData, binaryPacket))
                            {
                                //1)  Add 1 to the length, to account for the ETX not found in the Identifier
                                int packetLength = binaryPacket.ReceiveLength + binaryPacket.GetLength(packetData) - 1;
                                //2) Advance the ReceiveLength minus 2! to account for the Lookahead Index (one less than Receive Length) and ETX Index
                                if ((packetLength + i) < data.Length)
                                {
                                    //Move the array position forward the rest of the packet received
                                    i = i + packetLength;
                                }
                                else
                                {
                                    //No more bytes to walk through.  Keep track of how many bytes are left to go.
                                    remainingBinaryPacketBytes = packetLength + i - data.Length;
                                    i = data.Length;
                                }
                            }
                        }
                        //Did not find a match to a PinpadBinaryPacket
                    }
                    checkedForBinaryPacket = true;
                }
                //Check if we're in the middle of a BinaryPacket
                else if (remainingBinaryPacketBytes > 0)
                {
                    //If the remaining bytes to walk through are more than the data size, then only increment one data bytes length
                    if (remainingBinaryPacketBytes < data.Length)
                    {
                        //Move through what's left of the BinaryPacket and reset remaining bytes to zero
                        i = i + remainingBinaryPacketBytes;
                        remainingBinaryPacketBytes = 0;
                    }
                    else
                    {
                        //Still more bytes left to process.  Decrement the remaining bytes left and jump to the end because we're still in the BinaryPacket
                        remainingBinaryPacketBytes -= data.Length;
                        i = data.Length;
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Copies the packet out of the shared buffer before raising MessageArrived, because the
        /// buffer is reset and reused afterwards.
        /// </summary>
        private byte[] ProcessReceivedPacket(byte[] source, int messageLength, byte[] lastPacket)
        {
            byte[] messageData = new byte[messageLength];
            Array.Copy(source, messageData, messageLength);

            //If this packet is the same as the last one, then don't send the event.
            if (!lastPacket.SequenceEqual(messageData))
            {
                MessageArrived?.Invoke(messageData);
            }
            
            return messageData;
        }

        private void CopyToBuffer(byte[] data, int index, int length)
        {
            // Out-of-range or zero-length copies are silently ignored.
            if (index >= 0 && index + length <= data.Length && length > 0)
            {
                //Append the data onto the end of the buffer.  May have to grow the buffer to accomdate message length.
                while (length + bytesReceived > dataBuffer.Length )
                {
                    DoubleBufferSize();
                }
                Array.Copy(data, index, dataBuffer, bytesReceived, length);
                bytesReceived += length;
            }
        }

        /// <summary>
        /// Checks the xor lrc of the packet received from the response type.
        /// </summary>
        /// <param name="length">Total length of the message packet from STX to ETX</param>
        /// <param name="message">Entire message buffer to check.  length is where the ETX is, which is where the lrc is.</param>
        private bool ValidateLRC(byte[] message, int length)
        {            
            byte calculatedLRC = CalculateLrc(message, UNWRAPPED_MESSAGE_LRC_START_INDEX, length);
 
            //Make sure packet received contains has the same LRC
            if (calculatedLRC != message[length + LRCINDEX])
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calculates the XOR LRC for the message specified.
        /// </summary>
        private byte CalculateLrc(byte[] message, int startIndex, int endIndex)
        {
            byte lrc = 0x00;

            //Calculate LRC on packet minus LRC check char
            //Start at 1st byte after <STX>
            for (int i = startIndex; i < endIndex - 1; i++)
            {
                lrc ^= message[i];
            }
            return lrc;
        }

        public void ResetBuffer()
        {
            // Allocates a fresh default-size buffer so that an earlier growth does not persist.
            // The binary-block flags are reset only when an STX is found.
            dataBuffer = new byte[defaultBufferSize];
            bytesReceived = 0;
            waitForEtxStopWatch.Reset();
            stxReceived = false;
            CompletePacketReceived = false;
        }

        private void DoubleBufferSize()
        {
            int newBufferSize = dataBuffer.Length * 2;

            if ((maxMessageSize > 0) && (dataBuffer.Length >= maxMessageSize) )
            {
                // The buffer is cleared before throwing, so the oversized partial packet is lost
                // and parsing starts over.
                ResetBuffer();
                throw new ProtocolViolationException("Data Buffer Message length " + bytesReceived.ToString(System.Globalization.CultureInfo.InvariantCulture) + " is larger than maximum message size " + maxMessageSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if ((maxMessageSize > 0) && (newBufferSize > maxMessageSize))
            {
                newBufferSize = maxMessageSize;
            }
            byte[] temp = new byte[newBufferSize];
            Array.Copy(dataBuffer,temp, dataBuffer.Length);
            dataBuffer = temp;
        }

    }
}
