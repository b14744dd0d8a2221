using AutoMapper;

using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.TransactionIncrementalAuthorizationRequest))]
    public class IncrementalAuthorizationRequestDto : RequestBaseDto
    {
        public string TransactionId { get; set; }
        public decimal TransactionAmount { get; set; }
        /// <summary>
        /// Skipped by AutoMapper, like AutoRental below. Lodging and Token carry no such mark.
        /// </summary>
        [IgnoreMapAttribute]
        public TransactionIdRequestConfigurationDto Configuration { get; set; }
        public string ClerkNumber { get; set; }
        public string ReferenceNumber { get; set; }
        public string ShiftId { get; set; }
        public string TicketNumber { get; set; }
        /// <summary>
        /// Nullable, with no default set here, unlike the offline force request.
        /// </summary>
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        public CurrencyCodeDto CurrencyCode { get; set; }
        public MarketCodeDto MarketCode { get; set; }
        public LodgingDto Lodging { get; set; }

        /// <inheritdoc/>
        [IgnoreMapAttribute]
        public IAutoRentalDto AutoRental { get; set; }

        /// <summary>
        /// Gets or sets the type of the get token.
        /// </summary>
        /// <value>The type of the get token.</value>
        public TransactionTokenTypeDto GetTokenType { get; set; }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>
        public Token Token { get; set; }
    }
}
