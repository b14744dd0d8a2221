/*
 * Rejects prepaid cards for authorizations in the AutoRental and HotelLodging markets and lets
 * every other transaction pass untouched. The BIN query only runs when the transaction type and
 * market code match. The BIN query writes its result flags onto the same data object, so the
 * prepaid check reads them straight after it returns. A failed BIN query is logged and the
 * transaction continues.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class CheckCardTypeOperation : Operation<ICheckCardTypeDto>
    {
        private readonly BinQueryOperation _binQueryOperation;
        private const string PrepaidCardsAreNotAllowedToBeUsedForAutoRentalAndHotelLodgingAuthorizations = "Prepaid cards are not allowed to be used for AutoRental and HotelLodging authorizations.";

        public CheckCardTypeOperation(BinQueryOperation binQueryOperation)
        {
            _binQueryOperation = binQueryOperation;
        }

        public override async Task ExecuteAsync(ICheckCardTypeDto data)
        {
            if (CheckForPrepaidCard(data))
            {
                await ThrowIfPrepaidCardAsync(data).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// True only when both conditions hold: the transaction is an Authorization, and the market
        /// is AutoRental or HotelLodging.
        /// </summary>
        private bool CheckForPrepaidCard(ICheckCardTypeDto data)
        {
            return data.TransactionType == TransactionType.Authorization && (data.MarketCode == MarketCodeDto.AutoRental || data.MarketCode == MarketCodeDto.HotelLodging);
        }

        private async Task ThrowIfPrepaidCardAsync(ICheckCardTypeDto data)
        {
            // The data object is passed to the BIN query as its own input, so it must also
            // implement IBinQueryDto. The query must finish before ThrowIfPrepaid reads
            // BinQuerySuccessful and Prepaid.
            await _binQueryOperation.ExecuteAsync(data).ConfigureAwait(false);
            ThrowIfPrepaid(data);
        }

        private void ThrowIfPrepaid(IBinQueryDto result)
        {
            // An unsuccessful lookup does not block the transaction. It is only logged, so the
            // host makes the decision.
            if (!result.BinQuerySuccessful)
            {
                Log.Error("CardAuthorizationProcess: Bin Query unsuccessful, pass along to host.", result);
            }
            else
            {
                if (result.Prepaid)
                {
                    Log.Error("CardAuthorizationProcess: Bin Query successful, client is attempting to do an authorization using a prepaid card. Aborting transaction.", result);
                    // The exception carries LaneNotConfiguredForDebitTransactions as its flow
                    // status, not a prepaid-specific status.
                    throw new CardNotSupportedException(PrepaidCardsAreNotAllowedToBeUsedForAutoRentalAndHotelLodgingAuthorizations, TransactionFlowStatus.LaneNotConfiguredForDebitTransactions);
                }
            }
        }
    }
}
