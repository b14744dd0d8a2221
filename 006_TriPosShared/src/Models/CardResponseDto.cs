/*
 * Bundles the result of a card read: the card type plus a non-financial part and a financial part,
 * each set once through the constructor. The optional BIN attributes can still be set afterward.
 */
namespace TriPos.Shared.Models
{
	public class CardResponseDto
	{
		public CardResponseDto(Common.CardTypeDto cardType, NonFinancialCardDto nonFinancialCard, FinancialCardDto financialCard, string binAttributes = null)
		{
			CardType = cardType;
			NonFinancialCard = nonFinancialCard;
			FinancialCard = financialCard;
			BinAttributes = binAttributes;
		}

		public Common.CardTypeDto CardType { get; private set; }
		public NonFinancialCardDto NonFinancialCard { get; private set; }
		public FinancialCardDto FinancialCard { get; private set; }
		public string BinAttributes { get; set; }
	}
}
