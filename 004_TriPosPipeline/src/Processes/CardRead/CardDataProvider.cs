/*
 * Reads card data from a lane's PIN pad for one request. GetCardDataFromPinPadAsync resolves the
 * lane context and rejects manual entry when the lane forbids it. It can override the CSC setting,
 * then narrows the allowed entry methods to those both the lane and the caller permit.
 * ObtainCardDataAsync performs the read through PinPadHelper, and FinalizeTransactionAsync asks
 * the pad to remove the card and reset. The lane context sits in a field that every call
 * overwrites, so both helpers act on the lane resolved by the most recent call.
 */
namespace TriPos.Pipeline.Processes.CardRead
{
    using System;
    using System.Threading.Tasks;
    using TriPos.PinPads.Exceptions;
    using TriPos.Pipeline.Common;
    using TriPos.Shared.Common;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;

    public class CardDataProvider : ICardDataProvider
    {
        private readonly TriPos.Pipeline.Common.ILaneContextProvider _laneContextProvider;
        private readonly TriPos.Pipeline.Common.IConfigurationDigest _configurationDigest;
        private TriPos.Pipeline.Common.ILaneContext _laneContext;
        private const string UnableToObtainCardData = "Unable to obtain card data";

        public CardDataProvider(
            MasterConfig masterConfig,
            ILaneContextProvider laneContextProvider,
            IConfigurationDigest configurationDigest)
        {
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));
            configurationDigest.ThrowIfArgIsNull(nameof(configurationDigest));

            _laneContextProvider = laneContextProvider;
            _configurationDigest = configurationDigest;
        }

        public async Task<CardData> GetCardDataFromPinPadAsync(
            ILaneIdentifier laneIdentifier,
            CardDataEntryMethods endpointAllowedEntryMethods,
            TransactionType transactionType,
            bool isCreditOnly = false,
            string isCscSupported = "")
        {
            TriPos.Pipeline.Common.ILaneContext laneContext = await _laneContextProvider.GetLane(laneIdentifier).ConfigureAwait(false);
            this._laneContext = laneContext;

            // The flag is true only when the endpoint's methods equal Keyed exactly; Keyed
            // combined with any other method yields false.
            await PinPadHelper.ThrowIfManualEntryNotAllowed(endpointAllowedEntryMethods == CardDataEntryMethods.Keyed, _laneContext);

            // An empty value leaves the lane's configured CSC setting unchanged; a non-empty one
            // overwrites it on this request's own copy of the transaction settings.
            if (!string.IsNullOrEmpty(isCscSupported))
            {
                this._laneContext.Config.Transaction = this._laneContext.Config.Transaction.CloneShallow();
                this._laneContext.Config.Transaction.IsCscSupportedBacking = isCscSupported;
            }

            CardDataEntryMethods laneAllowedEntryMethods = this._configurationDigest.GetAllowedEntryMethods(this._laneContext);
            // Bitwise AND keeps only methods both sides allow: a lane allowing Swiped and Keyed
            // with an endpoint allowing Swiped leaves Swiped alone.
            CardDataEntryMethods entryMethods = laneAllowedEntryMethods & endpointAllowedEntryMethods;

            try
            {
                return await ObtainCardDataAsync(entryMethods, transactionType, isCreditOnly).ConfigureAwait(false);
            }
            finally
            {
                // Runs whether the read succeeds or throws, so the pad is told to remove the card
                // and reset even after a failed read; CSC validation skips this and leaves the pad
                // as it is.
                if (transactionType != TransactionType.CscValidation)
                {
                    await FinalizeTransactionAsync().ConfigureAwait(false);
                }
            }
        }

        private async Task<CardData> ObtainCardDataAsync(
            CardDataEntryMethods entryMethods,
            TransactionType transactionType,
            bool isCreditOnly = false)
        {
            // The lane is marked as busy at the PIN pad before the read starts.
            _laneContext.LaneStatus = LaneStatus.PinPad;

            bool isCscSupported = this._laneContext.Config.Transaction.IsCscSupported ? true : false;

            CardData cardData = await PinPadHelper.GetCardDataAsync(entryMethods, transactionType, isCscSupported, _laneContext, isCreditOnly).ConfigureAwait(false);

            // A null result becomes a PinPadException with the generic Error code, so this path
            // never hands null back to callers.
            if (cardData == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, UnableToObtainCardData);
            }

            return cardData;
        }

        private async Task FinalizeTransactionAsync()
        {
            // Card removal is requested before the reset, and each step is awaited before the
            // next.
            await this._laneContext.PinPad.RemoveCardAsync().ConfigureAwait(false);
            await this._laneContext.PinPad.ResetAsync().ConfigureAwait(false);
        }
    }
}
