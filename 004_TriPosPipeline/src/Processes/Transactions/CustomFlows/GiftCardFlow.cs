using System;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// Handles Gift Card related transactions. Can handle reload/redeem/etc...
    /// All methods that are handled prior to the host request are handled in UserInteractAsync,
    /// all events that happen after the host request are handled in PostHostProcessingAsync.
    /// </summary>
    internal class GiftCardFlow : MsrTransactionFlow
    {
        /// <summary>
        /// Initializes the hostTransactionRequest for Gift Card.
        /// </summary>
        /// <param name="laneContext">The ILaneContext.</param>
        /// <param name="host">The IHost.</param>
        /// <param name="transactionData">The ITransactionFlowDto.</param>
        /// <param name="cardData">The CardData.</param>
        public GiftCardFlow(ILaneContext laneContext,  IHost host, ITransactionFlowDto transactionData, CardData cardData) 
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug($"Initializing the host hostTransactionRequest for Gift Card", transactionData);
        }

        /// <summary>
        /// The user interaction flow for gift card. Only checks the cashback.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public override async Task UserInteractAsync()
        {
            Log.Debug($"No user flow for gift card", TransactionData);

            // The second argument is false here. The debit flow passes true, but only after its
            // own cashback eligibility checks.
            await CheckCashback(TransactionData, false).ConfigureAwait(false);
        }

        /// <summary>
        /// The standard user interaction flow for gift card. Only checks the cashback.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public override async Task StandardUserInteractAsync()
        {
            Log.Debug($"No user flow for gift card", TransactionData);

            await StandardCheckCashback(TransactionData, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles post host processing for Gift Card.
        /// </summary>
        /// <param name="hostResponse">The IHostResponse.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public override async Task<OfflineProcessingResult> PostHostProcessingAsync(IHostResponse hostResponse)
        {
            // Both are checked before finishing, so a null never reaches FinishTransactionAsync.
            TransactionData.ThrowIfArgIsNull(nameof(TransactionData));
            hostResponse.ThrowIfArgIsNull(nameof(hostResponse));

            var finalizedTransactionData = await FinishTransactionAsync(hostResponse).ConfigureAwait(false);

            // The signature and its status are copied from the finalized data only when the
            // current status already requires a signature. Otherwise the finalized signature is
            // discarded.
            if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired())
            {
                TransactionData.SignatureData = finalizedTransactionData.Signature;
                TransactionData.SignatureStatusCodeDto = finalizedTransactionData.SignatureStatusCodeDto;
            }
            else if (TransactionData.Lane != null &&
                TransactionData.Lane.Config.PinPad.IsUnattended &&
                !LaneContext.PinPad.CanDoSignatureEntry)
            {
                TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByPaymentType;
            }

            // Always reported as completed once finishing returns. Exceptions from finishing
            // propagate instead.
            return OfflineProcessingResult.Completed;
        }
    }
}
