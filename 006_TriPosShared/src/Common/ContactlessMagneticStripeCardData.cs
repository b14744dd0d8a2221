using Newtonsoft.Json;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
	/// <summary>
	/// This class contains Contactless MSD EMV results.
	/// </summary>
	public class ContactlessMagneticStripeCardData : SwipedCardData
	{
		/// <summary>
		/// Instantiates the entry mode.
		/// </summary>
		public ContactlessMagneticStripeCardData()
		{
			// Sets the contactless magstripe entry mode for all instances made through this
			// constructor.
			EntryMode = TransactionDataEntryModeDto.ContactlessMsd;
		}

		/// <summary>
		/// Gets or sets all of the TLV-encoded EMV data captured from this swipe.
		/// </summary>
		public TlvCollection Tags { get; set; }
	}
}
