/*
 * Reversal outcome. The payment type is a string here rather than the enum on the request, and the
 * balance is left null when none was returned.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Models;

namespace TriPos.Shared.Models
{
    public class ReversalResponseDto : BaseResponseDto
    {
        public string CardLogo { get; set; }

        public decimal ConvenienceFeeAmount { get; set; }

        public string PaymentType { get; set; }

        public string TerminalId { get; set; }

        public decimal TotalAmount { get; set; }

        public string AccountNumber { get; set; }

        public decimal? BalanceAmount { get; set; }

        public string TokenId { get; set; }

        public string TokenProvider { get; set; }  
    }
}
