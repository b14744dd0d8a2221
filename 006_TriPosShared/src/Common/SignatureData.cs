/*
 * Pairs a signature's bytes with their format; the constructor alone sets both, and they are
 * read-only afterwards.
 */
namespace TriPos.Shared.Common
{
    /// <summary />
    public class SignatureData
    {
        /// <summary />
        public SignatureData(SignatureFormat format, byte[] data)
        {
            Format = format;
            Data = data;
        }

        /// <summary />
        public byte[] Data { get; private set; }

        /// <summary />
        public SignatureFormat Format { get; private set; }
    }
}
