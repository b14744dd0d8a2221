/*
 * Decodes tablet signature data into a flat byte array of 16-bit X/Y pairs. ConvertAscii3Byte
 * reads a printable encoding made of pen-up markers, 4-byte absolute points and 3-byte relative
 * deltas, tracks a bounding box, then mirrors Y within it. ConvertPoints reads fixed-size binary
 * points instead. Both pass their point list to SignaturePointsToArray, which writes X then Y for
 * each point in the requested byte order, with pen-up markers written with PenUp's own
 * coordinates.
 */
using System.Collections.Generic;
using System.IO;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Utilities
{
    public static class SignatureUtility
    {
        private const byte Char3BytePenUp = 112;
        private const byte Char3BytePenDownLowByte = 96;
        private const byte Char3BytePenDownHighByte = 111;
        private const byte Ascii85Adjustment = 32;

        /// <summary>
        /// Converts signature data represented as base85 to decoded byte array.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="bigEndian">Endianness determines what data order is preferred when returned in raw bytes.</param>
        /// <returns>Decoded byte array.</returns>
        public static byte[] ConvertAscii3Byte(byte[] data, bool bigEndian)
        {
            var points = new List<SignaturePoint>();
            var point = SignaturePoint.Empty;

            // Minimum starts at 32767 and maximum at short.MinValue, so the first decoded point
            // sets both bounds.
            var minimum = new SignaturePoint(ushort.MaxValue / 2, ushort.MaxValue / 2);
            var maximum = new SignaturePoint(short.MinValue, short.MinValue);

            for (var i = 0; i < data.Length; i++)
            {
                if (data[i] == Char3BytePenUp)
                {
                    points.Add(SignaturePoint.PenUp);
                    // Resetting to Empty makes a following relative delta start from Empty's
                    // coordinates, not from the previous stroke.
                    point = SignaturePoint.Empty;
                }
                else if (data[i] >= Char3BytePenDownLowByte && data[i] <= Char3BytePenDownHighByte)
                {
                    // An absolute point needs the lead byte plus three more; anything shorter
                    // throws instead of reading past the end.
                    if (data.Length - i < 4)
                    {
                        throw new InvalidDataException("Invalid input data");
                    }

                    // Example: lead 101, b1 33, b2 32, b3 40 gives X = (4<<7)|(1<<3)|(8>>3) = 521
                    // and Y = (1<<9)|0|0 = 512. Subtraction binds tighter than &, so the first b3
                    // term is masked after the adjustment.
                    point = new SignaturePoint(
                        (short)((((data[i] - Char3BytePenDownLowByte) & 0x0c) << 7) |
                                ((data[i + 1] - Ascii85Adjustment) << 3) |
                                ((data[i + 3] - Ascii85Adjustment & 0x38) >> 3)),
                        (short)((((data[i] - Char3BytePenDownLowByte) & 0x03) << 9) |
                                ((data[i + 2] - Ascii85Adjustment) << 3) |
                                ((data[i + 3] - Ascii85Adjustment) & 0x07)));
                    // Together with the loop's own increment, this consumes all four bytes of the
                    // point.
                    i += 3;

                    // Guarantees that the output always begins with a pen-up marker before the
                    // first real point.
                    if (points.Count == 0)
                    {
                        points.Add(SignaturePoint.PenUp);
                    }

                    points.Add(new SignaturePoint(point.X, point.Y));

                    if (point.X > maximum.X)
                        maximum.X = point.X;

                    if (point.X < minimum.X)
                        minimum.X = point.X;

                    if (point.Y > maximum.Y)
                        maximum.Y = point.Y;

                    if (point.Y < minimum.Y)
                        minimum.Y = point.Y;
                }
                else
                {
                    // Any other byte opens a 3-byte relative delta.
                    if (data.Length - i < 3)
                    {
                        throw new InvalidDataException("Invalid input data");
                    }

                    // pull out the next integer relative to the last sampled point, and
                    // mask off any extra significant figures

                    var X = (short)(((short)(data[i] - Ascii85Adjustment) << 3) |
                                    (((short)(data[i + 2] - Ascii85Adjustment) & 0x38) >> 3));
                    // Shifting left 7 then arithmetically right 7 sign-extends the 9-bit value, so
                    // 0x1FF becomes -1.
                    X = (short)((short)(X << 7) >> 7);
                    i++;
                    var Y = (short)(((short)(data[i] - Ascii85Adjustment) << 3) |
                                    ((short)(data[i + 1] - Ascii85Adjustment) & 0x07));
                    Y = (short)((short)(Y << 7) >> 7);
                    i++;

                    // Deltas accumulate onto the running point, so each stored point is absolute.
                    point.X += X;
                    point.Y += Y;

                    if (points.Count == 0)
                    {
                        points.Add(SignaturePoint.PenUp);
                    }

                    points.Add(new SignaturePoint(point.X, point.Y));

                    if (point.X > maximum.X)
                    {
                        maximum.X = point.X;
                    }
                    if (point.X < minimum.X)
                    {
                        minimum.X = point.X;
                    }

                    if (point.Y > maximum.Y)
                    {
                        maximum.Y = point.Y;
                    }
                    if (point.Y < minimum.Y)
                    {
                        minimum.Y = point.Y;
                    }
                }
            }

            // Flips Y inside the box as y' = maxY - y + minY; for example, with a box from 10 to
            // 50, y = 20 becomes 40. Pen-up markers are skipped.
            foreach (var signaturePoint in points)
            {
                if (!signaturePoint.IsPenUp)
                {
                    signaturePoint.Y = (short)(maximum.Y - signaturePoint.Y + minimum.Y);
                }
            }

            return SignaturePointsToArray(points, bigEndian);
        }

        /// <summary>
        /// Converts an array of bytes to an array of signature points.
        /// Points are defined as 2 signed big-endian 16-bit integers.
        /// </summary>
        /// <param name="data">Raw signature data.</param>
        /// <param name="startIndex">Starting index of converted content.</param>
        /// <param name="signatureFormat">Signature format.</param>
        /// <param name="bigEndian">Endianness determines what data order is preferred when returned in raw bytes.</param>
        /// <returns>Converted wrapper object for signature, containing points in byte form.</returns>
        public static byte[] ConvertPoints(byte[] data, int startIndex, SignatureFormat signatureFormat, bool bigEndian)
        {
            var points = new List<SignaturePoint>();
            // The unmanaged size of one point sets the stride through the raw bytes.
            var size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(SignaturePoint));

            for (var i = startIndex; i < data.Length; i += size)
            {
                // A trailing fragment shorter than one point is ignored.
                if (data.Length - i >= size)
                {
                    // The input byte order comes from signatureFormat and is independent of the
                    // bigEndian flag, which only controls output.
                    var point = new SignaturePoint(data, i, signatureFormat == SignatureFormat.PointsBigEndian);
                    points.Add(point);
                }
            }

            return SignaturePointsToArray(points, bigEndian);
        }

        /// <summary>
        /// Writes X then Y for each point, with the width and order set by the GetBytes extension,
        /// so the output length is the point count times two encoded values.
        /// </summary>
        private static byte[] SignaturePointsToArray(IEnumerable<SignaturePoint> points, bool bigEndian)
        {
            using (var stream = new MemoryStream())
            {
                foreach (var point in points)
                {
                    var tmpByte = point.X.GetBytes(bigEndian);
                    stream.Write(tmpByte, 0, tmpByte.Length);

                    tmpByte = point.Y.GetBytes(bigEndian);
                    stream.Write(tmpByte, 0, tmpByte.Length);
                }

                return stream.ToArray();
            }
        }
    }
}
