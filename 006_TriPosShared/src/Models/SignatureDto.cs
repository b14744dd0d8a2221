using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Signature as held by the service. The data is raw bytes; any Base64 form exists only after
    /// serialization.
    /// </summary>
    public class SignatureDto
    {
        /// <summary>
        /// The signature image in Base64 encoding
        /// </summary>
        public byte[] SignatureData { get; set; }
        /// <summary>
        /// The format of the image (TIFF, GIF)
        /// </summary>
        public string SignatureFormat { get; set; }
        /// <summary>
        /// Provides a success/fail flag for the signature capture
        /// </summary>
        public SignatureStatusCodeDto SignatureStatusCode { get; set; }

    }
}
