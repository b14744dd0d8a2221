/*
 * Handles a sale whose card read is not a normal encrypted financial read, and every path ends by
 * throwing a TransactionFlowException. Unencrypted swiped data is checked against the BIN table,
 * stripped of track sentinels and stored on the DTO as a non-financial card. The exception's
 * status then tells the caller which case occurred.
 */
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.CardRead;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    public class NonFinancialSaleFlow
    {
        public void NonFinancialSale(IProcessCardDataDto data)
        {
            // Encrypted data is never parsed here and falls through to the general card-read
            // error.
            if (!data.CardData.IsEncrypted)
            {
                Log.Warn(TransactionFlowStatus.NonfinancialCard.ToString(), data);
                // The cast requires unencrypted card data to be swiped data; NonFinancialCard is
                // set to null when the BIN check rejects the card.
                data.NonFinancialCard = this.ParseUnencryptedSwipedCardData((SwipedCardData)data.CardData, data);
                // The flow still ends by exception after a successful parse, and the parsed card
                // stays on data.
                throw new TransactionFlowException("Bad Card Read", TransactionFlowStatus.NonfinancialCard);
            }

            throw new TransactionFlowException("UnKnown Card Read", TransactionFlowStatus.GeneralCardReadError);
        }

        private NonFinancialCardDto ParseUnencryptedSwipedCardData(SwipedCardData cardData, IProcessCardDataDto data)
        {
            var card = new ParsedMagStripeCard(cardData.Track1, cardData.Track2);

            if (!this.CardIsAllowedForNonFinancial(card, data.BinFileName, data.RequestId))
            {
                return null;
            }

            Log.Debug("Parsing SwipedCardData", data);
            if (!string.IsNullOrWhiteSpace(cardData.Track1))
            {
                // The stripped tracks are written back onto the caller's SwipedCardData object, so
                // the change is visible outside this method.
                cardData.Track1 = FinancialTrack1Data.RemoveSentinels(cardData.Track1);
            }

            if (!string.IsNullOrWhiteSpace(cardData.Track2))
            {
                cardData.Track2 = FinancialTrack2Data.RemoveSentinels(cardData.Track2);
            }

            if (!string.IsNullOrWhiteSpace(cardData.Track3))
            {
                cardData.Track3 = FinancialTrack3Data.RemoveSentinels(cardData.Track3);
            }

            return new NonFinancialCardDto(cardData.Track1, cardData.Track2, cardData.Track3) { CardEntryMode = cardData.EntryMode };
        }

        internal virtual bool CardIsAllowedForNonFinancial(ParsedMagStripeCard card, string binFileName, string requestId)
        {
            var binEntry = this.GetBinEntry(card, binFileName, requestId);

            // A card with no BIN entry is allowed; only a found entry can refuse it, through
            // IsNonFinancial.
            if (binEntry == null)
            {
                return true;
            }

            return binEntry.IsNonFinancial;
        }

        internal virtual BinEntry GetBinEntry(ParsedMagStripeCard card, string binFileName, string requestId)
        {
            // Being internal virtual, the lookup can be replaced by a subclass.
            return BinTable.Instance(binFileName, false, requestId, null).LookupClearAccountNumber(card.GetAccountNumber());
        }
    }
}
