/*
 * Returns a created token together with the card details read alongside it: account, BIN, holder
 * name, logo, expiry, entry mode and the EMV fallback type.
 */
namespace TriPos.Shared.Models
{
	public class CreateTokenResponseDto : BaseResponseDto
	{
		public string AccountNumber { get; set; }
		public string BinValue { get; set; }
		public string CardHolderName { get; set; }
		public string CardLogo { get; set; }
		public TransactionDataEntryModeDto? EntryMode { get; set; }
		public string ExpirationMonth { get; set; }
		public string ExpirationYear { get; set; }
		public string TokenId { get; set; }
		public string TokenProvider { get; set; }
		public string BinAttributes { get; set; }
		public EmvFallbackType EmvFallback { get; set;  }
	}
}
