/*
 * Asks to add an amount to an authorization identified by transaction ID. Alongside clerk, shift,
 * ticket and reference values it can carry lodging or auto-rental details, currency and market
 * codes, a token type and token. DCC and estimated-amount flags are held as strings.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
	public class IncrementalAuthorizationRequestDto : RequestBaseDto
	{
		public string TransactionId { get; set; }
		public decimal TransactionAmount { get; set; }
		public TransactionIdRequestConfigurationDto Configuration { get; set; }
		public string ClerkNumber { get; set; }
		public string ReferenceNumber { get; set; }
		public string ShiftId { get; set; }
		public string TicketNumber { get; set; }
		public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
		public CurrencyCodeDto CurrencyCode { get; set; }
		public MarketCodeDto MarketCode { get; set; }
		public LodgingDto Lodging { get; set; }
		public IAutoRentalDto AutoRental { get; set; }
		public TransactionTokenTypeDto GetTokenType { get; set; }
		public Token Token { get; set; }
		public string DCCRequested { get; set; }
		public string EstimatedAmountIndicator { get; set; }
	}
}
