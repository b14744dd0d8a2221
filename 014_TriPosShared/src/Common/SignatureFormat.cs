/*
 * Signature data encodings; PointsLittleEndian is 0 and so the default.
 */
namespace TriPos.Shared.Common
{
    public enum SignatureFormat
    {
        PointsLittleEndian,
        PointsBigEndian,
        Ascii3Byte,
    }
}
