/*
 * Returns a token refund result with fee and total amounts; ReferenceNumber is left out of
 * mapping.
 */
using AutoMapper;

using TriPos.Shared.Models;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.TransactionTokenCreditResponse))]
    public class TokenRefundResponseDto : BaseResponseDto
    {
        public decimal ConvenienceFeeAmount { get; set; }
        public string TokenId { get; set; }
        public string CardLogo { get; set; }
        public string TerminalId { get; set; }
        public decimal TotalAmount { get; set; }
        [IgnoreMap]
        public string ReferenceNumber { get; set; }
    }
}
