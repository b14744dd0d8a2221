/*
 * Requests a sale against a stored token, with the same fields as the token authorization request,
 * tagged as mapped to the client API token sale type. AutoRental is not mapped.
 */
using AutoMapper;

using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.TransactionTokenSaleRequest))]
    public class TokenSaleRequestDto : RequestBaseDto, IAutoRentalCapableDto
    {
        public string TokenId { get; set; }
        public TransactionTokenTypeDto TokenProvider { get; set; }
        public string VaultId { get; set; }
        public CardBrandDto CardLogo { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public AddressDto Address { get; set; }
        public decimal ConvenienceFeeAmount { get; set; }
        public decimal TipAmount { get; set; }
        public decimal TransactionAmount { get; set; }
        public RequestConfigurationDto Configuration { get; set; }
        public string ClerkNumber { get; set; }
        public string ReferenceNumber { get; set; }
        public string ShiftId { get; set; }
        public string TicketNumber { get; set; }
        public HealthcareDto Healthcare { get; set; }

        /// <inheritdoc/>
        [IgnoreMap]
        public IAutoRentalDto AutoRental { get; set; }

        /// <summary>
        /// Recomputed on each read as amount plus fee plus tip, for example 25.00 + 0.75 + 4.00 =
        /// 29.75.
        /// </summary>
        public decimal TotalAmount => TransactionAmount + ConvenienceFeeAmount + TipAmount;
    }
}
