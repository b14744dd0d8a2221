using System;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using Log = TriPos.Shared.Logging.Log;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// The UsdDebitFlow class.
    /// </summary>
    internal class UsdDebitFlow : MsrTransactionFlow
    {
        /// <summary>
        /// Initializes the hostTransactionRequest for USD debit. Handles non-EMV flows for debit/EBT/gift card.
        /// </summary>
        /// <param name="laneContext">The ILaneContext.</param>
        /// <param name="host">The IHost.</param>
        /// <param name="transactionData">The ITransactionFlowDto.</param>
        /// <param name="cardData">The CardData.</param>
        public UsdDebitFlow(ILaneContext laneContext,  IHost host, ITransactionFlowDto transactionData, CardData cardData)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug($"Initializing the host hostTransactionRequest for USD Debit", transactionData);
        }

        /// <summary>
        /// The user interaction for USD debit. Gets the PIN and the cashback amount.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public override async Task UserInteractAsync()
        {
            Log.Debug($"Initiating user interaction for USD Debit", TransactionData);
            // Debit needs swiped track 2 data. The checks run in order (keyed, missing card data,
            // missing track 2) so each failure gets its own message.
            if (TransactionData.EntryMode == TransactionDataEntryModeDto.Keyed)
            {
                throw new PinPadException(TransactionFlowStatus.BadRequest, ErrorMessages.DebitNotAllowed);
            }

            if (CardData == null)
            {
                throw new PinPadException(TransactionFlowStatus.BadRequest, "Card data is missing.");
            }

            // Only non-EMV track 2 data counts here, so card data carrying track 2 only in EMV
            // form is rejected.
            if (!CardData.HasNonEmvTrack2Data())
            {
                throw new PinPadException(TransactionFlowStatus.BadRequest, "Debit not allowed, missing track 2 data.");
            }

            // Cashback is settled before the PIN prompt, so the PIN is entered after the amount is
            // final.
            await ConfirmCashbackAmountAsync().ConfigureAwait(false);
            TransactionData.CardPinData = await GetDebitPinAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The standard user interaction for USD debit. Gets the cashback amount, the fleet data and the PIN.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public override async Task StandardUserInteractAsync()
        {
            Log.Debug($"Initiating user interaction for USD Debit", TransactionData);
            // Same three rejections collapsed into one message. Short-circuit order means
            // HasNonEmvTrack2Data is never called on null card data.
            if (TransactionData.EntryMode == TransactionDataEntryModeDto.Keyed || CardData == null || !CardData.HasNonEmvTrack2Data())
            {
                throw new PinPadException(TransactionFlowStatus.BadRequest, "Missing track 2 data or data was keyed in. Debit transactions must be swiped, not keyed in.");
            }

            // Order is cashback, then fleet data, then PIN last.
            await StandardConfirmCashbackAmountAsync().ConfigureAwait(false);
            await FleetPromptAsync(TransactionData).ConfigureAwait(false);
            TransactionData.CardPinData = await GetDebitPinAsync().ConfigureAwait(false);
        }

        private async Task UserPinInteractionAsync()
        {
            TransactionData.CardPinData = await GetDebitPinAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the user cashback amount if the configuration supports cashback.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task UserOtherAmountsInteractionAsync()
        {
            await ConfirmCashbackAmountAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The Confirm Cashback Amount Async input method.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task ConfirmCashbackAmountAsync()
        {
            // Cashback needs a debit transaction, or a quick chip context flagged as debit when
            // the transaction itself is not. Otherwise this returns and leaves CashbackAmount as
            // it was.
            if (!TransactionData.IsTransactionDebit)
            {
                if (LaneContext.QuickChipData != null && LaneContext.QuickChipData.QuickChip && LaneContext.QuickChipData.IsTransactionDebit) // quickchip chip transaction
                {
                    Log.Debug($"Quickchip debit transactions can do cashback.", TransactionData);
                }
                else
                {
                    Log.Debug($"Only debit cards being run as debit transactions can do cashback.", TransactionData);
                    return;
                }
            }

            // When cashback is disallowed, or the transaction is an EBT cash benefit, the amount
            // is forced to zero rather than only skipping the prompt.
            if (!TransactionData.IsCashbackAllowed || TransactionData.TransactionType == TransactionType.EbtCashBenefit)
            {
                TransactionData.CashbackAmount = 0.00M;
                Log.Debug($"Configuration does not support cashback.", TransactionData);
                return;
            }

            Log.Debug($"Getting cashback amount.", TransactionData);
            // Passes true, unlike the credit and gift card flows, and only after the eligibility
            // checks above.
            await CheckCashback(TransactionData, true).ConfigureAwait(false);
        }

        /// <summary>
        /// The Standard Confirm Cashback Async input method.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task StandardConfirmCashbackAmountAsync()
        {
            // Same eligibility rules as ConfirmCashbackAmountAsync, but it ends in
            // StandardCheckCashback.
            if (!TransactionData.IsTransactionDebit)
            {
                if (LaneContext.QuickChipData != null && LaneContext.QuickChipData.QuickChip && LaneContext.QuickChipData.IsTransactionDebit) // quickchip chip transaction
                {
                    Log.Debug($"Quickchip debit transactions can do cashback.", TransactionData);
                }
                else
                {
                    Log.Debug($"Only debit cards being run as debit transactions can do cashback.", TransactionData);
                    return;
                }
            }

            if (!TransactionData.IsCashbackAllowed || TransactionData.TransactionType == TransactionType.EbtCashBenefit)
            {
                TransactionData.CashbackAmount = 0.00M;
                Log.Debug($"Configuration does not support cashback.", TransactionData);
                return;
            }

            Log.Debug($"Getting cashback amount.", TransactionData);
            await StandardCheckCashback(TransactionData, true).ConfigureAwait(false);
        }
    }
}
