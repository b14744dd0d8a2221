using ServiceStack;
using TriPos.Shared.Common;
using TriPos.Shared.Payments;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Result of a card read; only the card object that matches CardType is expected to be filled
    /// in.
    /// </summary>
    public class CardResponseDto
    {
        /// <summary>
        /// Constructor to create a CardResponse
        /// </summary>
        /// <param name="cardType">The card type (Financial or NonFinancial)</param>
        /// <param name="nonFinancialCard">The card object if cardType is NonFinancial</param>
        /// <param name="financialCard">The card object if cardType is Financial</param>
        public CardResponseDto(CardTypeDto cardType, NonFinancialCardDto nonFinancialCard, FinancialCardDto financialCard)
        {
            CardType = cardType;
            NonFinancialCard = nonFinancialCard;
            FinancialCard = financialCard;
        }

        /// <summary>
        /// The card type indicates what type of card was read (Financial or NonFinancial). And object of the respective 
        /// card will be present
        /// </summary>
        public CardTypeDto CardType { get; private set; }

        /// <summary>
        /// Filled in only when CardType is NonFinancial.
        /// </summary>
        public NonFinancialCardDto NonFinancialCard { get; private set; }

        /// <summary>
        /// Filled in only when CardType is Financial.
        /// </summary>
        public FinancialCardDto FinancialCard { get; private set; }
    }
}
