/*
 * Holds the three tracks of a non-financial card read, set once by the constructor, plus an entry
 * mode that can be set afterward. DataContract serialization names these track1, track2, track3
 * and cardEntryMode.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TriPos.Shared.Models
{
	[DataContract(Name = "NonFinancialCardDto")]
	public class NonFinancialCardDto
	{
		[DataMember(Name = "track1")]
		[Description("Track 1 of the non-financial card")]
		public string Track1 { get; private set; }

		[DataMember(Name = "track2")]
		[Description("Track 2 of the non-financial card")]
		public string Track2 { get; private set; }

		[DataMember(Name = "track3")]
		[Description("Track 3 of the non-financial card")]
		public string Track3 { get; private set; }

		[DataMember(Name = "cardEntryMode")]
		[Description("Card entry mode")]
		public TransactionDataEntryModeDto? CardEntryMode { get; set; }

		/// <summary>
		/// Any track may be null; no checks are made.
		/// </summary>
		public NonFinancialCardDto(string track1, string track2, string track3)
		{
			Track1 = track1;
			Track2 = track2;
			Track3 = track3;
		}
	}
}
