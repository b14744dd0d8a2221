/*
 * Runs the cardholder-interaction step for a United States debit card transaction. Both entry
 * points reject keyed entry, missing card data, and card data without non-EMV track 2 data by
 * throwing a PinPadException with a Failed status. They then decide whether to ask for cashback.
 * The two cashback helpers share one rule set: the transaction must be debit or a debit Quick
 * Chip, and cashback must be allowed for a transaction type other than Quick Chip. The Standard
 * variants call StandardCheckCashback instead of CheckCashback, and only StandardUserInteractAsync
 * follows with the fleet prompt.
 */
namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    using System.Threading.Tasks;
    using TriPos.Hosts.Interfaces;
    using TriPos.Pipeline.Common;
    using TriPos.Pipeline.Pipelines.Dto;
    using TriPos.PinPads.Exceptions;
    using TriPos.Shared.Common;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;
    using TriPos.Shared.Resources;

    /// <summary>
    /// Represents a magnetic stripe card transaction for the United States.
    /// </summary>
    internal class StandardUsdDebitFlow : StandardMsrTransactionFlow
    {
        public StandardUsdDebitFlow(
            ILaneContext laneContext,
            IHost host,
            ITransactionFlowDto transactionData,
            CardData cardData)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug("Initializing the host hostTransactionRequest for USD Debit", transactionData);
        }

        /// <summary>
        /// User interaction in the transaction.
        /// </summary>
        public override async Task UserInteractAsync()
        {
            Log.Debug("Initiating user interaction for USD Debit", this.transactionFlowData);

            // This check comes first, so a keyed debit fails with the DebitNotAllowed message even
            // when card data is also missing.
            if (this.transactionFlowData.EntryMode == TransactionDataEntryModeDto.Keyed)
            {
                throw new PinPadException(TransactionFlowStatus.Failed, ErrorMessages.DebitNotAllowed);
            }

            if (this.CardData == null)
            {
                throw new PinPadException(TransactionFlowStatus.Failed, "Card data is missing.");
            }

            // CardData has already been checked for null just above, so this call is never made on
            // a null reference.
            if (!this.CardData.HasNonEmvTrack2Data())
            {
                throw new PinPadException(TransactionFlowStatus.Failed, "Debit not allowed, missing track 2 data.");
            }

            // Unlike StandardUserInteractAsync, no fleet prompt follows the cashback step.
            await this.ConfirmCashbackAmountAsync();
        }

        /// <summary>
        /// StandardUserInteractAsync in the transaction.
        /// </summary>
        public override async Task StandardUserInteractAsync()
        {
            Log.Debug("Initiating user interaction for USD Debit", this.transactionFlowData);

            if (this.transactionFlowData.EntryMode == TransactionDataEntryModeDto.Keyed)
            {
                throw new PinPadException(TransactionFlowStatus.Failed, ErrorMessages.DebitNotAllowed);
            }

            if (this.CardData == null)
            {
                throw new PinPadException(TransactionFlowStatus.Failed, "Card data is missing.");
            }

            if (!this.CardData.HasNonEmvTrack2Data())
            {
                throw new PinPadException(TransactionFlowStatus.Failed, "Debit not allowed, missing track 2 data.");
            }

            await this.StandardConfirmCashbackAmountAsync();
            await this.FleetPromptAsync(this.transactionFlowData).ConfigureAwait(false);
        }

        /// <summary>
        /// Decides whether cashback may be requested and, if so, passes control to CheckCashback
        /// with true as its second argument.
        /// </summary>
        internal async Task ConfirmCashbackAmountAsync()
        {
            // A non-debit transaction still continues when the lane's Quick Chip data is present,
            // is flagged QuickChip, and is marked as debit.
            if (!this.transactionFlowData.IsTransactionDebit)
            {
                // We can do cashback for quickchip transactions even if the qUickChipResponse says credit.
                if (this.LaneContext.QuickChipData != null
                    && this.LaneContext.QuickChipData.QuickChip
                    && this.LaneContext.QuickChipData.IsTransactionDebit)
                {
                    Log.Debug("Quickchip debit transactions can do cashback.", this.transactionFlowData);
                }
                else
                {
                    Log.Debug("Only debit cards being run as debit transactions can do cashback.", this.transactionFlowData);
                    // Returns without touching CashbackAmount, so any amount already on the
                    // transaction stays as it is.
                    return;
                }
            }

            // For example, a Quick Chip debit that passed the check above but has TransactionType
            // QuickChip stops here with CashbackAmount forced to 0.
            if (!this.transactionFlowData.IsCashbackAllowed || this.transactionFlowData.TransactionType == TransactionType.QuickChip)
            {
                this.transactionFlowData.CashbackAmount = 0.0M;

                Log.Debug("Configuration does not support cashback.", this.transactionFlowData);
                return;
            }

            Log.Debug("Getting cashback amount.", this.transactionFlowData);

            await this.CheckCashback(this.transactionFlowData, true);
        }

        /// <summary>
        /// Uses the same checks as ConfirmCashbackAmountAsync; only the final call differs.
        /// </summary>
        internal async Task StandardConfirmCashbackAmountAsync()
        {
            if (!this.transactionFlowData.IsTransactionDebit)
            {
                // We can do cashback for quickchip transactions even if the qUickChipResponse says credit.
                if (this.LaneContext.QuickChipData != null
                    && this.LaneContext.QuickChipData.QuickChip
                    && this.LaneContext.QuickChipData.IsTransactionDebit)
                {
                    Log.Debug("Quickchip debit transactions can do cashback.", this.transactionFlowData);
                }
                else
                {
                    Log.Debug("Only debit cards being run as debit transactions can do cashback.", this.transactionFlowData);
                    return;
                }
            }

            if (!this.transactionFlowData.IsCashbackAllowed || this.transactionFlowData.TransactionType == TransactionType.QuickChip)
            {
                // Zeroing here differs from the non-debit return above, which leaves the amount
                // unchanged.
                this.transactionFlowData.CashbackAmount = 0.0M;

                Log.Debug("Configuration does not support cashback.", this.transactionFlowData);
                return;
            }

            Log.Debug("Getting cashback amount.", this.transactionFlowData);

            await this.StandardCheckCashback(this.transactionFlowData, true);
        }
    }
}
