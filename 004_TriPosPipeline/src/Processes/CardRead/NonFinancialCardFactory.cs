/*
 * Decides whether a clear swiped card may be returned as non-financial and, if so, packages its
 * three tracks. Only SwipedCardData is considered. Its account number is looked up in the BIN
 * table named by the master config, and the card qualifies when no entry is found or the entry is
 * marked non-financial. Qualifying cards have sentinels removed from all three tracks before the
 * DTO is built; every other case returns null.
 */
namespace TriPos.Pipeline.Processes.CardRead
{
    using System;
    using ServiceStack;
    using TriPos.Pipeline.Processes.Transactions.BinLookup;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;

    public class NonFinancialCardFactory : INonFinancialCardFactory
    {
        private readonly MasterConfig masterConfig;

        public NonFinancialCardFactory(IConfigFactory configFactory)
        {
            configFactory.ThrowIfArgIsNull(nameof(configFactory));
            // The master config is fetched once here, so every lookup uses the BIN file name it
            // carries.
            this.masterConfig = configFactory.GetMasterConfig();
        }

        public NonFinancialCardDto CreateIfCardDataIsNotInBinOrIsNonFinancial(CardData cardData, string requestId)
        {
            // A non-empty id must be a valid GUID or Guid.Parse throws FormatException.
            Guid requestGuid = requestId.IsNullOrEmpty() ? Guid.Empty : Guid.Parse(requestId);

            cardData.ThrowIfArgIsNull(nameof(cardData));

            SwipedCardData swipedCardData = cardData as SwipedCardData;
            if (swipedCardData == null)
            {
                return null;
            }

            var card = new ParsedMagStripeCard(swipedCardData.Track1, swipedCardData.Track2);
            if (!this.CardIsAllowedForNonFinancial(card, masterConfig.Application.BinFileName, requestId))
            {
                return null;
            }

            // Sentinels are removed only after the BIN lookup, and the stripped tracks are written
            // back onto the caller's card data object.
            swipedCardData.Track1 = FinancialTrack1Data.RemoveSentinels(swipedCardData.Track1);
            swipedCardData.Track2 = FinancialTrack2Data.RemoveSentinels(swipedCardData.Track2);
            swipedCardData.Track3 = FinancialTrack3Data.RemoveSentinels(swipedCardData.Track3);
            return new NonFinancialCardDto(swipedCardData.Track1, swipedCardData.Track2, swipedCardData.Track3)
            {
                CardEntryMode = cardData.EntryMode
            };
        }

        internal virtual bool CardIsAllowedForNonFinancial(ParsedMagStripeCard card, string binFileName, string requestId)
        {
            BinEntry binEntry = this.GetBinEntry(card, binFileName, requestId);
            // A card absent from the BIN table is allowed, as is one whose entry is flagged
            // non-financial.
            return binEntry == null || binEntry.IsNonFinancial;
        }

        // Virtual to allow mocking from extension projects
        internal virtual BinEntry GetBinEntry(ParsedMagStripeCard card, string binFileName, string requestId)
        {
            // The lookup uses the clear account number taken from the swiped tracks.
            return BinTable.Instance(binFileName, false, requestId).LookupClearAccountNumber(card.GetAccountNumber());
        }
    }
}
