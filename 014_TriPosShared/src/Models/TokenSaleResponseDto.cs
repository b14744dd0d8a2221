/*
 * Returns a token sale result carrying the same amount and card fields as the authorization
 * response.
 */
using AutoMapper;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.TransactionTokenSaleResponse))]
    public class TokenSaleResponseDto : BaseResponseDto
    {
        public string AvsResponseCode { get; set; }
        public decimal ApprovedAmount { get; set; }
        public string CardLogo { get; set; }
        public string AccountNumber { get; set; }
        public string TokenId { get; set; }
        public decimal ConvenienceFeeAmount { get; set; }
        public decimal SubTotalAmount { get; set; }
        public decimal TipAmount { get; set; }
        public string TerminalId { get; set; }
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// ReferenceNumber and CcMask are excluded from AutoMapper mapping and need to be assigned
        /// separately.
        /// </summary>
        [IgnoreMap]
        public string ReferenceNumber { get; set; }
        [IgnoreMap]
        public string CcMask { get; set; }
    }
}
