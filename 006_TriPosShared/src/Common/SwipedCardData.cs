/*
 * Card data from a swipe, holding three raw tracks, with the entry mode preset to Swiped by the
 * constructor.
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public class SwipedCardData : CardData
    {
        public SwipedCardData() : base()
        {
            EntryMode = TransactionDataEntryModeDto.Swiped;
        }

        public string Track1 { get; set; }
        public string Track2 { get; set; }
        public string Track3 { get; set; }

        /// <summary>
        /// A Track2 of only whitespace counts as absent.
        /// </summary>
        public override bool HasNonEmvTrack2Data()
        {
            return !string.IsNullOrWhiteSpace(Track2);
        }
    }
}
