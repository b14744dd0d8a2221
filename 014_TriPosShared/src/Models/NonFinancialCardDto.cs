/*
 * Carries the raw track strings of a card read as non-financial. Data-contract serialization names
 * the fields track1, track2, track3 and cardEntryMode.
 */
using ServiceStack.DataAnnotations;
using System.Runtime.Serialization;
using TriPos.Shared.Common;
using TriPos.Shared.Payments;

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
        /// The tracks can only be set here because their setters are private, while entry mode
        /// stays settable. Null tracks are stored as given.
        /// </summary>
        public NonFinancialCardDto(string track1, string track2, string track3)
        {
            Track1 = track1;
            Track2 = track2;
            Track3 = track3;
        }
    }
}
