/*
 * Fixed description texts for API parameters, one constant per field.
 */
namespace TriPos.Api.Common
{
    public static class ApiParameterDescriptions
    {
        /// <summary>
        /// Each text ends with a space, so descriptions can be joined end to end: TransactionAmount
        /// followed by TotalAmount reads "...of the transaction. The total amount...".
        /// </summary>
        public const string TransactionAmount = "The amount of the transaction. ";
        public const string RequestConfiguration = "Any value included in this section will override the corresponding value in the triPOS.config. ";
        public const string AccountNumber = "The card's account number. ";
        public const string BalanceAmount = "The balance on the card. ";
        public const string CurrencyCode = "The currency code of the funds on the card. ";
        /// <summary>
        /// The six-digit wording here matches SwaggerParameterConstants.BinValueMaxLength of "6";
        /// change both together.
        /// </summary>
        public const string BinValue = "The BIN entry that matched the card's account number. This is the first six digits of the card. ";
        public const string CardLogo = "The card's logo (e.g. Visa, Mastercard, etc...). ";
        public const string EntryMode = "The entry method used by the cardholder to submit their card data (e.g. Keyed, Swiped, Chip, etc...). ";
        public const string TerminalId = "The terminal ID configured in the triPOS.config for the given lane. ";
        public const string TotalAmount = "The total amount of the transaction that will be applied to the payment. ";
    }
}
