using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Answer to a stored-account sale, with amounts split into subtotal, tip and fee so the total
    /// can be checked.
    /// </summary>
    public class PaymentAccountSaleResponseDto : BaseResponseDto
    {
        public string PaymentAccountId { get; set; }

        public string PaymentAccountReferenceNumber { get; set; }

        public string AvsResponseCode { get; set; }

        /// <summary>
        /// Can be less than TotalAmount when only part of the amount is approved.
        /// </summary>
        public decimal ApprovedAmount { get; set; }

        public string CardLogo { get; set; }

        public decimal ConvenienceFeeAmount { get; set; }

        public decimal SubTotalAmount { get; set; }

        public decimal TipAmount { get; set; }

        public string TerminalId { get; set; }

        public decimal TotalAmount { get; set; }

        public string ReferenceNumber { get; set; }

        /// <summary>
        /// Mask value of a token. The unmasked token value will be stored with the returned PaymentAccounId value for use in an OFA.
        /// </summary>        
        public string CcMask { get; set; }
    }
}
