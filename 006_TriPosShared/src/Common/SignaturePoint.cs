using System;
using System.Runtime.InteropServices;

/// <summary>
/// One point of a signature: two shorts, X then Y. A pen-up marker is X and Y both -1 (FFFF).
/// In the global namespace, so the signature viewer and SignatureUtility both see it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public class SignaturePoint
{
    private const short PenUpValue = -1;

    public SignaturePoint(short x, short y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Reads X then Y, two bytes each, from data at offset in the given byte order.
    /// </summary>
    public SignaturePoint(byte[] data, int offset, bool bigEndian)
    {
        X = ReadShort(data, offset, bigEndian);
        Y = ReadShort(data, offset + 2, bigEndian);
    }

    public short X { get; set; }

    public short Y { get; set; }

    public bool IsPenUp => X == PenUpValue && Y == PenUpValue;

    /// <summary>
    /// A new point at 0,0 each time, so callers may move it.
    /// </summary>
    public static SignaturePoint Empty => new SignaturePoint(0, 0);

    public static SignaturePoint PenUp => new SignaturePoint(PenUpValue, PenUpValue);

    private static short ReadShort(byte[] data, int offset, bool bigEndian)
    {
        return bigEndian
            ? (short)((data[offset] << 8) | data[offset + 1])
            : (short)((data[offset + 1] << 8) | data[offset]);
    }
}
