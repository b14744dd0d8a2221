using System;
using System.Globalization;
using System.Net;
using System.Text;

namespace TriPos.PinPads.Transport
{
    /// <summary>
    /// Reassembles MUX frames from arbitrary chunks. A frame is FF 5A, a type byte, 2 channel
    /// bytes, then for data frames 4 ASCII-hex length characters and the payload, and finally a
    /// 2-byte CRC.
    /// </summary>
    public class MUXPacketProtocol : IPacketProtocol
    {
        private const int DEFAULTBUFFERSIZE = 4096;

        // Length of the channel number embedded in the Frame Data
        private const int CHANNELDATALENGTH = 2;

        // Length of the CRC embedded in the Frame Data
        private const int CRCLENGTH = 2;

        // Buffer size of the length bytes embedded in the Frame Data
        private const int LENGTHBUFFERSIZE = 4;

        private const int ACKBYTE = 0x61;

        private const int NAKBYTE = 0x6E;

        private const int DATASTREAMBYTE = 0x64;

        public Action<byte[]> MessageArrived { get; set; }

        private byte[] dataBuffer;

        private readonly byte[] lengthBuffer;

        private readonly byte[] FRAMEDATAPREFIX = { 0xFF, 0x5A };

        private int bytesReceived;

        private int framePrefixIdx;

        private bool frameDataPrefixReceived = false;

        private readonly ulong maxMessageSize;

        public MUXPacketProtocol(int maxMessageSize)
        {
            this.maxMessageSize = (ulong)maxMessageSize;

            lengthBuffer = new byte[LENGTHBUFFERSIZE];
            dataBuffer = new byte[DEFAULTBUFFERSIZE];
        }

        public void DataReceived(byte[] data)
        {
            // Handle the random packet we occasionally see containing just >&80
            int minDataLength = FRAMEDATAPREFIX.Length + CHANNELDATALENGTH + CRCLENGTH;
            int bytesToCopy = data.Length;
            int offset = 0;
            while (offset < data.Length)
            {
                // On the first pass this is the whole chunk; after a frame is published it is the
                // remainder computed below.
                bytesToCopy = Math.Min(bytesToCopy, data.Length - offset);
                if (bytesToCopy <= 0)
                {
                    ResetBuffer();
                    return;
                }

                // Throws and clears state if the accumulated data would exceed the larger of
                // maxMessageSize and 4096.
                EnsureBufferCapacity(bytesReceived + bytesToCopy);
                Array.Copy(data, offset, dataBuffer, bytesReceived, bytesToCopy);
                bytesReceived += bytesToCopy;

                // If we don't have enough data to process a full line, continue accepting new buffers
                if (bytesReceived < minDataLength)
                {
                    // Partial data is kept in dataBuffer and completed by the next DataReceived
                    // call.
                    return;
                }

                // If we haven't yet looked for the start of the line, do so
                if (!frameDataPrefixReceived)
                {
                    // The whole buffer is searched, including stale bytes past bytesReceived.
                    framePrefixIdx = GetFramePrefixIdx(dataBuffer);
                    frameDataPrefixReceived = (framePrefixIdx >= 0);

                    // If we haven't found it yet, start over
                    if (!frameDataPrefixReceived)
                    {
                        // No prefix was found, so everything buffered is discarded.
                        ResetBuffer();
                        return;
                    }

                    // If we've found the start of the line, but it's not at index 0 move the data to the front
                    if (framePrefixIdx > 0)
                    {
                        // Compacts the buffer so that the frame starts at index 0; after this,
                        // framePrefixIdx is 0 for every later index calculation.
                        var receivedData = dataBuffer;
                        dataBuffer = new byte[receivedData.Length];
                        Array.Copy(receivedData, framePrefixIdx, dataBuffer, 0, bytesReceived - framePrefixIdx);
                        bytesReceived -= framePrefixIdx;
                        framePrefixIdx = 0;
                    }
                }

                int packetEndIdx = 0;

                // The byte right after FF 5A selects the frame type.
                int packetDataType = dataBuffer[FRAMEDATAPREFIX.Length];
                switch (packetDataType)
                {
                    case ACKBYTE:
                    case NAKBYTE:
                        // For ACK and NAK frames the CRC covers bytes 0 to 3 and sits at indexes 4
                        // and 5.
                        packetEndIdx = framePrefixIdx + FRAMEDATAPREFIX.Length + CHANNELDATALENGTH;
                        // Waits until both CRC bytes have arrived.
                        if (packetEndIdx + 1 >= bytesReceived)
                        {
                            return;
                        }

                        var packetCRC = CalculateCRC16(dataBuffer, packetEndIdx);

                        if (dataBuffer[packetEndIdx] != ((packetCRC & 0xFF00) >> 8) ||
                            dataBuffer[packetEndIdx + 1] != (packetCRC & 0xFF))
                        {
                            // Continue processing if the CRC checksum didn't match our calculated value.
                            // We may have intercepted across a packet boundary
                            // The search for a frame start resumes one byte further within this chunk.
                            offset += Math.Max(0, bytesToCopy - bytesReceived + 1);
                            bytesToCopy = data.Length - offset;
                            ResetBuffer();
                            continue;
                        }

                        // packetEndIdx now points at the last CRC byte, and ReadCompleted
                        // publishes packetEndIdx + 1 bytes.
                        packetEndIdx++;

                        // Shift the buffer offset to the start of the second packet and adjust bytesToCopy
                        offset += bytesToCopy - (bytesReceived - packetEndIdx - 1);
                        // Only the bytes copied from this chunk are counted against the input chunk
                        // to find where the unread tail begins.
                        bytesToCopy = data.Length - offset;

                        // Publish the message and reset the buffers
                        ReadCompleted(packetEndIdx);

                        continue;
                    case DATASTREAMBYTE:
                        byte[] lengthData = new byte[LENGTHBUFFERSIZE];
                        packetEndIdx = framePrefixIdx + FRAMEDATAPREFIX.Length + CHANNELDATALENGTH;
                        // Waits until all 4 length characters are present.
                        if (packetEndIdx + LENGTHBUFFERSIZE > bytesReceived)
                        {
                            return;
                        }

                        Array.Copy(dataBuffer, packetEndIdx, lengthData, 0, LENGTHBUFFERSIZE);
                        int lenRemaining = 0;
                        // The length is ASCII hex: "001A" means 26 payload bytes.
                        if (!int.TryParse(Encoding.ASCII.GetString(lengthData), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out lenRemaining))
                        {
                            ResetBuffer();
                            throw new ProtocolViolationException("MUX Message length " + Encoding.ASCII.GetString(lengthData) + " is not convertible to integer.");
                        }

                        // Rejecting the length before indexing keeps oversized declared frames
                        // from growing the buffer.
                        if (lenRemaining < 0 || (ulong)lenRemaining > maxMessageSize)
                        {
                            ResetBuffer();
                            throw new ProtocolViolationException("MUX Message length " + lenRemaining + " exceeds the maximum message size of " + maxMessageSize + ".");
                        }

                        // Example: with a 26-byte payload the CRC starts at 2 + 2 + 4 + 26 = 34.
                        packetEndIdx = framePrefixIdx + FRAMEDATAPREFIX.Length + CHANNELDATALENGTH + LENGTHBUFFERSIZE + lenRemaining;
                        if (packetEndIdx + 1 >= bytesReceived)
                        {
                            return;
                        }

                        // The CRC covers everything from the prefix through the end of the
                        // payload.
                        var packetDataCRC = CalculateCRC16(dataBuffer, packetEndIdx);

                        if (dataBuffer[packetEndIdx] != ((packetDataCRC & 0xFF00) >> 8) ||
                            dataBuffer[packetEndIdx + 1] != (packetDataCRC & 0xFF))
                        {
                            // Continue processing if the CRC checksum didn't match our calculated value.
                            // We may have intercepted across a packet boundary
                            // The search for a frame start resumes one byte further within this chunk.
                            offset += Math.Max(0, bytesToCopy - bytesReceived + 1);
                            bytesToCopy = data.Length - offset;
                            ResetBuffer();
                            continue;
                        }

                        packetEndIdx++;

                        // Shift the buffer offset to the start of the second packet and adjust bytesToCopy
                        offset += bytesToCopy - (bytesReceived - packetEndIdx - 1);
                        bytesToCopy = data.Length - offset;

                        // Publish the message and reset the buffers
                        ReadCompleted(packetEndIdx);
                        continue;
                    default:
                        // An unknown type byte clears the buffered bytes and throws.
                        ResetBuffer();
                        throw new ProtocolViolationException("Unsupported MUX frame format " + packetDataType.ToString());
                }
            }
        }

        private int GetFramePrefixIdx(byte[] data)
        {
            var prefixIdx = Array.IndexOf(data, FRAMEDATAPREFIX[0]);
            while (prefixIdx >= 0)
            {
                // The bounds check prevents reading past the end when 0xFF is the last byte.
                if (prefixIdx + 1 < data.Length && data[prefixIdx + 1] == FRAMEDATAPREFIX[1])
                {
                    return prefixIdx;
                }

                prefixIdx = Array.IndexOf(data, FRAMEDATAPREFIX[0], prefixIdx + 1);
            }

            return -1;
        }

        private void EnsureBufferCapacity(int requiredSize)
        {
            // Buffer growth is capped at the larger of the configured maximum and the default
            // size.
            ulong limit = Math.Max(maxMessageSize, (ulong)DEFAULTBUFFERSIZE);
            if ((ulong)requiredSize > limit)
            {
                ResetBuffer();
                throw new ProtocolViolationException("MUX Message size " + requiredSize + " exceeds the maximum message size of " + limit + ".");
            }

            if (requiredSize > dataBuffer.Length)
            {
                // Grows by doubling, but never beyond the limit.
                var newSize = (int)Math.Min((ulong)Math.Max(requiredSize, dataBuffer.Length * 2), limit);
                Array.Resize(ref dataBuffer, newSize);
            }
        }

        /// <summary>
        /// CRC-16 with the reflected 0x8408 polynomial and an initial value of 0xFFFF, with no
        /// final XOR. The result is compared high byte first.
        /// </summary>
        private ushort CalculateCRC16(byte[] data, int size, int initCRC = 0xFFFF)
        {
            int crc95Poly = 0x8408;
            int crc = initCRC;
            int j;

            for (int i = 0; i < size; i++)
            {
                ushort crc95 = (ushort)((crc & 0xFF) ^ data[i]);
                for (j = 0; j < 8; j++)
                {
                    crc95 = ((crc95 & 0x01) != 0 ? (ushort)((crc95 >> 1) ^ crc95Poly) : (ushort)(crc95 >> 1));
                }

                crc = (crc >> 8) ^ crc95;
            }

            return (ushort)crc;
        }

        private void ReadCompleted(int packetEndIdx)
        {
            var resultLength = packetEndIdx + 1;
            var result = new byte[resultLength];
            // The published copy includes the prefix, the header and both CRC bytes.
            Array.Copy(dataBuffer, 0, result, 0, resultLength);
            MessageArrived?.Invoke(result);

            ResetBuffer();
        }

        public void ResetBuffer()
        {
            // A fresh array is allocated instead of cleared, so any grown buffer is released.
            dataBuffer = new byte[DEFAULTBUFFERSIZE];
            frameDataPrefixReceived = false;
            bytesReceived = 0;
        }
    }
}
