 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Result of a token refund.
    /// </summary>
    public class TokenRefundResponseDto : BaseResponseDto
    {

        /// <summary>
        /// A plain decimal; 0 means no fee, or that the processor did not send one.
        /// </summary>
        public decimal ConvenienceFeeAmount { get; set; }

        /// <summary>
        /// A system-generated unique identifier returned in a previous recurring payment transaction response.
        /// </summary>
        public string TokenId { get; set; }

        public string CardLogo { get; set; }

        public string TerminalId { get; set; }

        /// <summary>
        /// Total as returned; it is not recomputed here.
        /// </summary>
        public decimal TotalAmount { get; set; }

        public string ReferenceNumber { get; set; }
    }
}
