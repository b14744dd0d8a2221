/*
 * Holds a financial card's account number, expiry and BIN from the constructor, plus details set
 * later.
 */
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
		/// ExpirationDate is read as YYMM, so "2712" gives month "12" and year "27". Null gives
		/// null, and fewer than four characters throws.
		/// </summary>
		public string ExpirationMonth { get { return ExpirationDate?.Substring(2, 2); } }
		public string ExpirationYear { get { return ExpirationDate?.Substring(0, 2); } }
		public string BinValue { get; protected set; }
		public string CardholderName { get; set; }
		public string CardLogo { get; set; }
		public EncryptedCardDataDto EncryptedCardData { get; set; }
		public TransactionDataEntryModeDto? CardEntryMode { get; set; }
	}
}
