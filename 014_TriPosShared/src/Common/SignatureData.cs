/*
 * Holds a signature format and its bytes. The array reference is stored as given, not copied.
 */
namespace TriPos.Shared.Common
{
    public class SignatureData
    {
        public SignatureData(SignatureFormat format, byte[] data)
        {
            Format = format;
            Data = data;
        }

        public byte[] Data { get; private set; }
        public SignatureFormat Format { get; private set; }
    }
}
