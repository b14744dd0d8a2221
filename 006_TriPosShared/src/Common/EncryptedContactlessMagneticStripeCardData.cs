using Newtonsoft.Json;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class contains Contactless MSD EMV results.
	/// </summary>
	public class EncryptedContactlessMagneticStripeCardData : EncryptedSwipedCardData
	{
		/// <summary>
		/// Instantiates the entry mode.
		/// </summary>
		public EncryptedContactlessMagneticStripeCardData()
		{
			// The contactless magstripe entry mode is set here because the encrypted swipe base
			// does not set it.
			EntryMode = TransactionDataEntryModeDto.ContactlessMsd;
		}

		/// <summary>
		/// Gets or sets all of the TLV-encoded EMV data captured from this swipe.
		/// </summary>
		public TlvCollection Tags { get; set; }
	}
}
