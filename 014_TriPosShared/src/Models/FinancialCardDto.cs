/*
 * Holds what a financial card read produced. The constructor sets the account number, expiration
 * date and BIN, and subclasses can change them later. Cardholder name, logo, encrypted data and
 * entry mode are set afterwards.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;
using TriPos.Shared.Payments;

namespace TriPos.Shared.Models
{
    public class FinancialCardDto
    {
        public FinancialCardDto(string accountNumber, string expirationDate, string binValue)
        {
            AccountNumber = accountNumber;
            ExpirationDate = expirationDate;
            BinValue = binValue;
        }

        public string AccountNumber { get; protected set; }

        public string ExpirationDate { get; protected set; }

        /// <summary>
        /// Reads the expiration date as two year digits followed by two month digits, so "2512"
        /// gives month "12" here and year "25" below. A null date gives null, and a date shorter
        /// than four characters throws.
        /// </summary>
        public string ExpirationMonth { get => ExpirationDate?.Substring(2, 2); }

        public string ExpirationYear { get => ExpirationDate?.Substring(0, 2); }

        public string BinValue { get; protected set; }

        public string CardholderName { get; set; }

        public string CardLogo { get; set; }

        public EncryptedCardDataDto EncryptedCardData { get; set; }

        public TransactionDataEntryModeDto? CardEntryMode { get; set; }
    }
}
