using Newtonsoft.Json;
using TriPos.Shared.Models;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class contains encrypted data captured from manual card data entry. Typically this is where the cardholder
	/// manually types their card information. If this entry was captured by swiping a card, use
	/// one of the "swiped" classes instead.
	/// </summary>
	public class EncryptedKeyedCardData : KeyedCardData
	{
		/// <summary>
		/// Gets or sets the encrypted data read from the card.
		/// </summary>
		public string EncryptedData { get; set; }
		/// <summary>
		/// Gets or sets the key serial number of the encrypted data.
		/// </summary>
		public string EncryptedDataKsn { get; set; }
		/// <summary>
		/// Gets or sets the encryption used.
		/// </summary>
		public CardDataEncryption Encryption { get; set; }

		/// <summary>
		/// Gets or sets the masked version of <see cref="KeyedCardData.AccountNumber">AccountNumber</see>.
		/// </summary>
		/// <remarks>
		/// The masked <b>AccountNumber</b> reveals only the first six and last four digits of the account number, while
		/// the masked <b>Track2</b> reveals only the first six digits of the account number. Clients should only display
		/// these nonsensitive reveals.
		/// </remarks>
		public string MaskedAccountNumber { get; set; }
	}
}
