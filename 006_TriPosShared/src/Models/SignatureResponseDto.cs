using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Response containing a captured signature
    /// </summary>
    public class SignatureResponseDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureResponseDto"/> class.
        /// </summary>
        /// <param name="data">Data</param>
        /// <param name="format">Format</param>
        /// <param name="status">Status</param>
        /// <param name="laneId">Lane Id.</param>
        public SignatureResponseDto(byte[] data, SignatureFormat? format, SignatureStatusCodeDto status, int laneId)
        {
            // Everything is set once here; the private setters keep the response from being
            // changed by other code.
            Data = data;
            // Format is nullable; null means no format was reported, for instance when no
            // signature was captured.
            Format = format;
            Status = status;
            LaneId = laneId;
        }

        /// <summary>
        /// Gets the signature captured
        /// </summary>
        /// <value>The signature's Data.</value>
        public byte[] Data { get; private set; }
        /// <summary>
        /// Gets the signature format
        /// </summary>
        /// <value>The signature's format.</value>
        public SignatureFormat? Format { get; private set; }
        /// <summary>
        /// LaneId where the signature was captured
        /// </summary>
        public int LaneId { get; private set; }
        /// <summary>
        /// Status on the signature capture
        /// </summary>
        public SignatureStatusCodeDto Status { get; private set; }
    }
}
