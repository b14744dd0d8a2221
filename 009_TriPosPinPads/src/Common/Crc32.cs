/*
 * Computes the standard reflected CRC-32 with generator 0xEDB88320: the constructor builds a
 * 256-entry table once per instance, and Get folds each element of a sequence, converted to a
 * byte, through that table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TriPos.PinPads.Common
{
    public class Crc32
    {
        const uint s_generator = 0xEDB88320;

        readonly uint[] m_checksumTable;

        public Crc32()
        {
            // Entry i is byte value i shifted right eight times, XORing in the generator whenever
            // the bit shifted out is 1.
            m_checksumTable = Enumerable.Range(0, 0x100).Select(i =>
            {
                var checksumRegister = (uint)i;
                for (var j = 0; j < 8; j++)
                    checksumRegister = (checksumRegister & 1) != 0 ? s_generator ^ (checksumRegister >> 1) : (checksumRegister >> 1);
                return checksumRegister;
            }).ToArray();
        }

        public uint Get<T>(IEnumerable<T> byteStream)
        {
            try
            {
                // The register starts at all ones and is complemented at the end, so an empty
                // sequence gives 0.
                return ~byteStream.Aggregate(
                    0xFFFFFFFF,
                    (checksumRegister, currentByte)
                        => (m_checksumTable[(checksumRegister & 0xFF) ^ Convert.ToByte(currentByte)] ^ (checksumRegister >> 8)));
            }
            catch (FormatException exception)
            {
                // Each catch rewraps a byte conversion failure, such as an element above 255,
                // under the same message.
                throw new Exception("Could not read the stream out as bytes.", exception);
            }
            catch (InvalidCastException exception)
            {
                throw new Exception("Could not read the stream out as bytes.", exception);
            }
            catch (OverflowException exception)
            {
                throw new Exception("Could not read the stream out as bytes.", exception);
            }
        }
    }
}
