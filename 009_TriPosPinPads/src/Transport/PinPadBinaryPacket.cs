/*
 * Describes one binary packet layout in a received buffer. MatchesIdentifier checks an ASCII tag
 * at a fixed offset, and GetLength decodes a length field at another offset, either as ASCII
 * decimal digits or as big-endian binary.
 */
using System;
using System.Text;
using TriPos.PinPads.VeriFone;

namespace TriPos.PinPads.Transport
{
    public class PinPadBinaryPacket
    {
        internal Int32 ReceiveLength { get; set; }
        internal string Identifier { get; set; }
        internal Int32 IdentifierIndex { get; set; }
        internal VeriFonePinPadBinaryPacketLengthType LengthType { get; set; }
        internal int LengthIndex { get; set; }
        internal int LengthCount { get; set; }

        internal Int32 MinimumPacketLength { get; set; }

        public PinPadBinaryPacket()
        {
            MinimumPacketLength = 0;
        }

        /// <summary>
        /// Decodes Identifier.Length bytes starting at IdentifierIndex as ASCII and compares them
        /// with Identifier, so the buffer must hold that many bytes from that index.
        /// </summary>
        internal bool MatchesIdentifier(byte[] data)
        {
            return Encoding.ASCII.GetString(data, IdentifierIndex, Identifier.Length) == Identifier;
        }

        internal int GetLength(byte[] data)
        {
            var length = -1;
            // Any LengthType other than these two cases leaves the result at -1. For AsciiDecimal,
            // the bytes "0123" give 123, and non-digit text makes Int32.Parse throw.
            switch (LengthType)
            {
                case VeriFonePinPadBinaryPacketLengthType.AsciiDecimal:
                    length = Int32.Parse(Encoding.ASCII.GetString(data, LengthIndex, LengthCount));
                    break;
                case VeriFonePinPadBinaryPacketLengthType.BinaryBigEndian:
                    length = 0;
                    // Big Endian - most significant byte at [0]
                    for (int i = LengthIndex; i - LengthIndex < LengthCount; i++)
                    {
                        length <<= 8; // move the previous bytes count over
                        length |= data[i]; // new byte as least significant
                    }
                    break;
            }

            return length;
        }
    }
}
