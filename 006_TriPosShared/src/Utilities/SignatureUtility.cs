using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Utilities
{
    public static class SignatureUtility
    {
        public static byte[] ConvertAscii3Byte(byte[] data, bool bigEndian)
        {
            List<SignaturePoint> points = new List<SignaturePoint>();
            SignaturePoint current = SignaturePoint.Empty;
            SignaturePoint min = new SignaturePoint(short.MaxValue, short.MaxValue);
            SignaturePoint max = new SignaturePoint(short.MinValue, short.MinValue);

            for (int i = 0; i < data.Length; i++)
            {
                // A 'p' byte ends a stroke and clears the position, so the next relative point is
                // taken from an empty point.
                if (data[i] == 'p')
                {
                    //if 'p', then penup
                    points.Add(SignaturePoint.PenUp);
                    current = SignaturePoint.Empty;
                }
                else if (data[i] >= '`' && data[i] <= 'o')
                {
                    //if byte is within range, then decode 4 byte length, 2x-coord, 2-y coord
                    if (data.Length - i < 4)
                    {
                        throw new InvalidDataException("Invalid input data");
                    }

                    // Each coordinate is 11 bits: X takes lead bits 3-2, the X byte and bits 5-3
                    // of the last byte; Y takes lead bits 1-0, the Y byte and bits 2-0 of the last
                    // byte.
                    current = new SignaturePoint(
                        (short)(
                            ((data[i] - '`' & 12) << 7) |
                            ((data[i + 1] - ' ') << 3) |
                            ((data[i + 3] - ' ' & 56) >> 3)
                            ),
                        (short)(
                            ((data[i] - '`' & 3) << 9) |
                            ((data[i + 2] - ' ') << 3) |
                            (data[i + 3] - ' ' & 7)
                            ));
                    // Skips the three extra bytes; the loop adds the fourth step.
                    i += 3;

                    if (points.Count == 0)
                    {
                        //if there are no points in queue, then always add the first one
                        points.Add(SignaturePoint.PenUp);
                    }
                    points.Add(new SignaturePoint(current.X, current.Y));

                    if (current.X > max.X)
                    {
                        max.X = current.X;
                    }
                    if (current.X < min.X)
                    {
                        min.X = current.X;
                    }
                    if (current.Y > max.Y)
                    {
                        max.Y = current.Y;
                    }
                    if (current.Y < min.Y)
                    {
                        min.Y = current.Y;
                    }
                }
                else
                {
                    // Any other byte starts a three-byte relative move, so a short tail is
                    // rejected rather than read past the end.
                    if (data.Length - i < 3)
                    {
                        //we need at least 3 bytes to decode
                        throw new InvalidDataException("Invalid input data");
                    }

                    short deltaX = (short)(
                        ((short)(data[i] - 32) << 3)    // get byte, clear off bias (6 bits)
                        | (((short)(data[i + 2] - 32) & 56) >> 3)   // get byte, clear off bias (6 bits)
                        );
                    // The 9-bit delta is shifted left 7 and back so the sign bit spreads, e.g.
                    // 0x1FF becomes -1.
                    deltaX = (short)((short)(deltaX << 7) >> 7);   // sign extend 9 bits to 16
                    i++;

                    short deltaY = (short)(
                        ((short)(data[i] - 32) << 3)    // get byte, clear off bias (6 bits)
                        | ((short)(data[i + 1] - 32) & 7)  // get byte, clear off bias (6 bits)
                        );
                    deltaY = (short)((short)(deltaY << 7) >> 7);   // sign extend 9 bits to 16
                    i++;

                    current.X += deltaX;
                    current.Y += deltaY;

                    // A pen-up always opens the list so the first stroke starts clean.
                    if (points.Count == 0)
                    {
                        //if there are no points in queue, then always add the first one
                        points.Add(SignaturePoint.PenUp);
                    }
                    points.Add(new SignaturePoint(current.X, current.Y));

                    // As in the absolute branch, each value is checked against both the maximum
                    // and the minimum.
                    if (current.X > max.X)
                    {
                        max.X = current.X;
                    }
                    if (current.X < min.X)
                    {
                        min.X = current.X;
                    }
                    if (current.Y > max.Y)
                    {
                        max.Y = current.Y;
                    }
                    if (current.Y < min.Y)
                    {
                        min.Y = current.Y;
                    }
                }
            }

            //since we using 8bit ascii to encode, our coordinates are [ POSITIVE, UPSIDE DOWN] so flip Y
            foreach (SignaturePoint point in points)
            {
                if (!point.IsPenUp)
                {
                    point.Y = (short)(max.Y - point.Y + min.Y);
                }
            }

            return SignaturePointsToArray(points, bigEndian);
        }

        public static byte[] ConvertPoints(byte[] data, int startIndex, SignatureFormat signatureFormat, bool bigEndian)
        {
            List<SignaturePoint> points = new List<SignaturePoint>();
            // A trailing partial point shorter than the struct size is dropped.
            for (int i = startIndex; i < data.Length; i += Marshal.SizeOf(typeof(SignaturePoint)))
            {
                //we need a whole point to decode
                if (data.Length - i >= Marshal.SizeOf(typeof(SignaturePoint)))
                {
                    // The input byte order comes from the format; the output order from bigEndian
                    // is separate.
                    var point = new SignaturePoint(data, i, signatureFormat == SignatureFormat.PointsBigEndian);
                    points.Add(point);
                }
            }

            return SignaturePointsToArray(points, bigEndian);
        }

        /// <summary>
        /// Each point is written as X then Y, both shorts; pen-up markers are written as their X
        /// and Y values too.
        /// </summary>
        private static byte[] SignaturePointsToArray(IEnumerable<SignaturePoint> points, bool bigEndian)
        {
            using (var stream = new MemoryStream())
            {
                foreach (var point in points)
                {
                    var bytes = point.X.GetBytes(bigEndian);
                    stream.Write(bytes, 0, bytes.Length);
                    bytes = point.Y.GetBytes(bigEndian);
                    stream.Write(bytes, 0, bytes.Length);
                }

                return stream.ToArray();
            }
        }
    }
}
