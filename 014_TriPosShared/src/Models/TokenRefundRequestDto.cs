/*
 * Requests a refund to a stored token, tagged as mapped to the client API token credit type. It
 * has no tip amount.
 */
using AutoMapper;

using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.TransactionTokenCreditRequest))]
    public class TokenRefundRequestDto : RequestBaseDto
    {
        public decimal ConvenienceFeeAmount { get; set; }
        public string TokenId { get; set; }
        public TransactionTokenTypeDto TokenProvider { get; set; }
        public string VaultId { get; set; }
        public CardBrandDto CardLogo { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public decimal TransactionAmount { get; set; }
        public RequestConfigurationDto Configuration { get; set; }
        public string ClerkNumber { get; set; }
        public string ReferenceNumber { get; set; }
        public string ShiftId { get; set; }
        public string TicketNumber { get; set; }

        /// <summary>
        /// Adds only the fee, for example 20.00 + 1.00 = 21.00. It is recomputed on each read.
        /// </summary>
        public decimal TotalAmount => TransactionAmount + ConvenienceFeeAmount;
    }
}
