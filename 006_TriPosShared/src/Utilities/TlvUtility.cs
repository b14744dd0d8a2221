using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using TriPos.Shared.Common;

namespace TriPos.Shared.Utilities
{
    /// <summary>
    /// Provides utilities for parsing and merging Tag-Length-Value (TLV) encoded data.
    /// </summary>
    public class TlvUtility
    {
        /// <summary>
        /// A bit mask for determining the length portion of the length header byte in a TLV data structure.
        /// The length mask isolates the lower seven bits of the length header byte. A set most-significant bit indicates
        /// that this is a long-form length header, and that the length of the value is expressed in subsequent length bytes.
        /// </summary>
        protected const byte TlvLengthMask = 0x7F;

        /// <summary>
        /// A bit mask for determining the tag portion of the tag header byte in a TLV data structure.
        /// The tag mask isolates the lower five bits of the tag header byte.
        /// </summary>
        private const byte TlvTagLowerBitsMask = 0x1F;

        /// <summary>
        /// A bit mask for determining if the next byte in a TLV data structure contains a subsequent part of a multi-byte tag.
        /// The mask checks specifically for the MSB of the byte, which indicates whether the next byte of the tag follows.
        /// </summary>
        private const byte TlvTagContinuationMask = 0x80;

        /// <summary>
        /// A bit mask for determining whether the length is expressed in long-form in a TLV data structure.
        /// The mask isolates the MSB of the length header byte, which like the tag mask, indicates whether a length field
        /// spans more than one byte.
        /// </summary>
        private const byte TlvLongFormLengthIndicatorMask = 0x80;

        /// <summary>
        /// Enumeration for making the parsing of TLV data more legible.
        /// </summary>
        private enum ParseState
        {
            /// <summary>
            /// Reading the first byte of the tag of a TLV structure.
            /// </summary>
            FirstTagByte,

            /// <summary>
            /// Reading the tags second and subsequent bytes.
            /// </summary>
            SubsequentTagBytes,

            /// <summary>
            /// Reading the first byte of the length of a TLV structure.
            /// </summary>
            FirstLengthByte,

            /// <summary>
            /// Reading the second and subsequent bytes of the length of a TLV structure.
            /// </summary>
            SubsequentLengthBytes,

            /// <summary>
            /// Reading the TLV structure's payload.
            /// </summary>
            Value
        }

        /// <summary>
        /// Parses the TLV encoded data into the container TlvCollection.
        /// </summary>
        /// <param name="tlvData">The TLV encoded data.</param>
        /// <returns>A TlvCollection.</returns>
        public static TlvCollection ParseTlvData(byte[] tlvData)
        {
            // Parses the whole array. A null array throws NullReferenceException here, before
            // parsing starts.
            return ParseTlvData(tlvData, offset: 0, length: tlvData.Length);
        }

        /// <summary>
        /// Parses TLV encoded data with an offset into the container TlvCollection.
        /// </summary>
        /// <param name="tlvData">The TLV encoded data.</param>
        /// <param name="offset">The offset to begin parsing at.</param>
        /// <returns>A TlvCollection.</returns>
        public static TlvCollection ParseTlvData(byte[] tlvData, int offset)
        {
            // Parses from offset to the end of the array, so length is whatever remains after
            // offset.
            return ParseTlvData(tlvData, offset, length: tlvData.Length - offset);
        }

        /// <summary>
        /// Parses TLV encoded data with an offset and length into the container TlvCollection.
        /// </summary>
        /// <param name="tlvData">The TLV encoded data.</param>
        /// <param name="offset">The offset to begin parsing at.</param>
        /// <param name="length">The length to parse up to and including.</param>
        /// <returns>A TlvCollection.</returns>
        public static TlvCollection ParseTlvData(byte[] tlvData, int offset, int length)
        {
            // Zero length returns an empty collection. If the range ends partway through a tag or
            // length, that element is dropped without error; only a value longer than the
            // remaining data throws.
            var tlvCollection = new TlvCollection();

            // Initial parse state:
            var state = ParseState.FirstTagByte;

            // Placeholders for data:
            var tempTagData = new List<byte>();
            // These carry state from byte to byte, because one structure spans several loop
            // iterations.
            var numberOfLengthBytesLeftToParse = 0;
            uint tlvStructureLength = 0;

            // Count from offset, up to the total specified length:
            for (int count = offset; count - offset < length; count++)
            {
                switch (state)
                {
                    // Begin parsing the tag and intialize the tag buffer:
                    case ParseState.FirstTagByte:
                        // The tag buffer is replaced for each new structure, so bytes from the
                        // previous tag never carry over.
                        tempTagData = new List<byte> { tlvData[count] };
                        {
                            // Low five bits all set means more tag bytes follow. For example, 0x9F
                            // has them set and 0x5A does not.
                            state = (tlvData[count] & TlvTagLowerBitsMask) == TlvTagLowerBitsMask ? ParseState.SubsequentTagBytes : ParseState.FirstLengthByte;
                            break;
                        }

                    // Read the next byte for the tag structure, and append that data to the previous:
                    case ParseState.SubsequentTagBytes:
                        // A set MSB on this byte means yet another tag byte follows. For example,
                        // 0x9F 0x02 ends at 0x02, giving tag 0x9F02.
                        tempTagData.Add(tlvData[count]);

                        // Determine if the next byte also belongs as part of the tag:
                        state = (tlvData[count] & TlvTagContinuationMask) == TlvTagContinuationMask ? ParseState.SubsequentTagBytes : ParseState.FirstLengthByte;
                        break;

                    // Begin parsing the length, and decide whether it is a short or long form length:
                    case ParseState.FirstLengthByte:
                        // Long form gives the count of following length bytes. For example, 0x82
                        // 0x01 0x2C means two length bytes and a value length of 0x012C, which is
                        // 300.
                        if ((tlvData[count] & TlvLongFormLengthIndicatorMask) == TlvLongFormLengthIndicatorMask)
                        {
                            // Long form length:
                            tlvStructureLength = 0;

                            // Isolate the length of the length byte:
                            numberOfLengthBytesLeftToParse = tlvData[count] & TlvLengthMask;

                            // If set to 0x00, the length does not exist and this indicates that:
                            // The DataElement is present but of unspecified length (0 octets).
                            if (numberOfLengthBytesLeftToParse == 0)
                            {
                                // 0x80 would give zero length bytes and leave the length
                                // undefined.
                                throw new InvalidDataException("Long form length is 0.");
                            }

                            // More than four length bytes would shift data out of the uint
                            // accumulator, since Marshal.SizeOf(uint) is 4.
                            if (numberOfLengthBytesLeftToParse > Marshal.SizeOf(tlvStructureLength))
                            {
                                throw new InvalidDataException($"Long form length exceeds {Marshal.SizeOf(tlvStructureLength)} bytes.");
                            }

                            // Begin parsing the subsequent length bytes:
                            state = ParseState.SubsequentLengthBytes;
                            break;
                        }

                        // Short form length:
                        tlvStructureLength = (uint)(tlvData[count] & TlvLengthMask);

                        // Set the parse state to the value:
                        state = ParseState.Value;

                        // Zero length:
                        if (tlvStructureLength == 0x00)
                        {
                            // Value parse state is handled below.
                            goto case ParseState.Value;
                        }

                        // A zero length jumps to Value in this same iteration because no value
                        // byte follows. Waiting for the next byte would treat the next tag byte as
                        // value and skip it.
                        break;

                    // Parse next length byte:
                    case ParseState.SubsequentLengthBytes:
                        // Bump the total so far by 1 byte:
                        tlvStructureLength <<= 8;

                        // Add the new count:
                        tlvStructureLength |= tlvData[count];

                        // Length bytes are big-endian. After 0x01 and then 0x2C, the accumulator
                        // holds 0x012C.
                        numberOfLengthBytesLeftToParse--;

                        // Finished parsing the long form length, go to the value:
                        if (numberOfLengthBytesLeftToParse <= 0)
                        {
                            // Set the parse state to the value:
                            state = ParseState.Value;

                            // Zero length:
                            if (tlvStructureLength == 0x00)
                            {
                                // Value parse state is handled below.
                                goto case ParseState.Value;
                            }
                        }

                        break;

                    // Begin parsing the tag structure's payload/value:
                    case ParseState.Value:
                        // Check if the remaining data underflows the length of the value:
                        if (tlvStructureLength > (length - (count - offset)))
                        {
                            // count points at the first value byte, and the remaining bytes
                            // include it. With offset 0, length 10 and count 8, two bytes remain,
                            // so a value length of 3 throws.
                            throw new InvalidDataException("Not enough data for value length.");
                        }

                        // Initialize the buffer length based on the structure length:
                        var tempValueData = new byte[tlvStructureLength];

                        // Copy data into the buffer upto the specified length:
                        if (tlvStructureLength != 0)
                        {
                            Array.Copy(tlvData, count, tempValueData, 0, tlvStructureLength);
                            // Leaves count on the last value byte, so the loop's count++ lands on
                            // the next tag byte. For example, count 5 with length 3 copies bytes 5
                            // to 7 and leaves count at 7.
                            count += (int)tlvStructureLength - 1;
                        }

                        // The tag size is checked only once its value is reached. More than four
                        // bytes cannot fit the uint built below.
                        if (tempTagData.Count > 4)
                        {
                            throw new InvalidDataException("Tag length exceeds 4 bytes.");
                        }

                        // Build the tag from its parse parts:
                        uint tag = 0;
                        // Tag bytes form a big-endian number, so 0x9F 0x02 becomes 0x00009F02.
                        foreach (byte value in tempTagData)
                        {
                            tag <<= 8;
                            tag |= value;
                        }

                        // Add the completed parsed structure to the collection:
                        tlvCollection.Add((EmvTag)tag, tempValueData);

                        // Begin parsing the next structure
                        state = ParseState.FirstTagByte;
                        break;
                }
            }

            return tlvCollection;
        }

        /// <summary>
        /// Gets the byte representation of the tag.
        /// Outputs the smallest number of bytes: one byte for a one byte tag, two byte for a two byte tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>Returns a byte representation of the tag.</returns>
        public static byte[] GetTlvTagBytes(EmvTag tag)
        {
            List<byte> bytes = new List<byte>();

            uint number = (uint)tag;

            // Starts at the top byte (shift 3) and drops leading zero bytes. For example, 0x9F02
            // gives 0x9F 0x02, and tag 0 still gives one 0x00 byte because the loop stops at shift
            // 0.
            int shiftCount = Marshal.SizeOf(number) - 1;

            // Gets the smallest number of bytes for the tag
            while (shiftCount > 0 && ((number & ((uint)byte.MaxValue << shiftCount * 8)) == 0))
            {
                shiftCount--;
            }

            // Reads the specified number of bytes from the tag and puts them in a byte list
            while (shiftCount >= 0)
            {
                // The cast keeps the low eight bits of the shifted value, so bytes come out most
                // significant first. Zero bytes after the first non-zero byte are kept.
                bytes.Add((byte)(number >> shiftCount * 8));
                shiftCount--;
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Convert a tag and value into a byte array TLV structure.
        /// </summary>
        /// <param name="tag">EMV tag.</param>
        /// <param name="value">Tag value.</param>
        /// <returns>The byte contents of a tlv structure.</returns>
        public static byte[] GetTlvBytes(EmvTag tag, byte value)
        {
            // Wraps the byte so the element is encoded with length 1.
            return GetTlvBytes(tag, new byte[] { value });
        }

        /// <summary>
        /// Convert a tag and value into a byte array TLV structure.
        /// </summary>
        /// <param name="tag">EMV tag.</param>
        /// <param name="value">Tag value.</param>
        /// <returns>The byte contents of a tlv structure.</returns>
        public static byte[] GetTlvBytes(EmvTag tag, byte[] value)
        {
            // A null value is encoded as an empty element: the tag bytes followed by length 0x00.
            value = value ?? new byte[0];
            List<byte> tlvStructure = new List<byte>();

            // Get the tag bytes and add them to the tlv list
            byte[] bytesOfTag = GetTlvTagBytes(tag);
            tlvStructure.AddRange(bytesOfTag);

            // Get the length of the value and store it as uint in case it is longer than max byte length
            uint bytesOfValueLength = (uint)value.Length;

            // If length is short form, just add it to the tlv list
            if (bytesOfValueLength <= TlvLengthMask)
            {
                // Lengths 0 to 127 fit in one byte with the MSB clear.
                tlvStructure.Add((byte)bytesOfValueLength);
            }
            else // Else length is long form, break it apart and add it to the tlv list 1 byte at a time
            {
                // Every insert goes at the position right after the tag, so taking the low byte
                // first still yields big-endian order. For example, 300 inserts 0x2C, then 0x01 in
                // front of it.
                int numberOfLengthBytes = tlvStructure.Count;
                byte count = 0;
                while (bytesOfValueLength > 0)
                {
                    tlvStructure.Insert(numberOfLengthBytes, (byte)(bytesOfValueLength & 0xFF));
                    count++;

                    // Shift 8 bits right to prepare for the next byte to be taken off
                    bytesOfValueLength = bytesOfValueLength >> 8;
                }

                // The prefix holds the MSB plus the number of length bytes, so 300 is encoded as
                // 0x82 0x01 0x2C. An int length needs at most four bytes.
                tlvStructure.Insert(numberOfLengthBytes, (byte)(TlvLongFormLengthIndicatorMask | count));
            }

            // The value follows the length bytes unchanged.
            tlvStructure.AddRange(value);

            return tlvStructure.ToArray();
        }
    }
}
