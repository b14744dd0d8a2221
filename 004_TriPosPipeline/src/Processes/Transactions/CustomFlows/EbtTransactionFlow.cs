/*
 * Collects a PIN and any cash back for an EBT card, building on the magnetic-stripe flow it
 * extends. UserInteractAsync and StandardUserInteractAsync each run two steps in order: first the
 * PIN, then cash back. The PIN step always overwrites TransactionData.CardPinData, with null when
 * no PIN is collected. The cash-back step runs only for non-chip card data and leaves the actual
 * amount check to the inherited CheckCashback or StandardCheckCashback.
 */
using System;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Resources;
using TriPos.Shared;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// This transaction flow intended for direct user interaction.  For transactions that
    /// generally expect user interaction, and are not communicating with a card, see
    /// <see cref="TransactionFlow"/>, or <see cref="UserSwipeTransactionFlow"/>.
    /// </summary>
    internal class EbtTransactionFlow : MsrTransactionFlow
    {

        /// <summary>
        /// Set once from the constructor argument, which is TransactionType.Unknown when the caller
        /// omits it.
        /// </summary>
        private readonly TransactionType _transactionType;

        #region constructors and destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EbtTransactionFlow" /> class.
        /// </summary>
        /// <param name="laneContext">The lane context provider.</param>
        /// <param name="host">The host.</param>
        /// <param name="transactionData">The transaction data.</param>
        /// <param name="cardData"></param>
        /// <param name="transactionType"></param>
        /// 
        public EbtTransactionFlow(ILaneContext laneContext, IHost host, ITransactionFlowDto transactionData, CardData cardData, TransactionType transactionType = TransactionType.Unknown)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug("Initializing the host hostTransactionRequest for USD Ebt", transactionData);
            _transactionType = transactionType;
        }

        #endregion

        #region override methods

        /// <summary>
        /// This function collects any additional information by interacting with the user.
        /// </summary>
        /// 
        public override async Task UserInteractAsync()
        {
            // The PIN is stored before cash back is handled, so by the time cash back is checked,
            // CardPinData already holds the PIN result, or null.
            await UserPinInteractionAsync();
            await UserOtherAmountsInteractionAsync();
        }

        /// <summary>
        /// The standard variant runs the same two steps through the standard helpers, with
        /// ConfigureAwait(false) so that continuations need not resume on the captured context.
        /// </summary>
        public override async Task StandardUserInteractAsync()
        {
            await StandardUserPinInteractionAsync().ConfigureAwait(false);
            await StandardUserOtherAmountsInteractionAsync().ConfigureAwait(false);
        }

        public async Task UserPinInteractionAsync()
        {
            Log.Debug("Initiating user device flow for Ebt transaction", TransactionData);
            // CardPinData is replaced even when GetEbtPinAsync returns null, so any earlier value
            // is cleared.
            TransactionData.CardPinData = await GetEbtPinAsync();
        }

        public async Task UserOtherAmountsInteractionAsync()
        {
            // Cash back is confirmed for the magnetic-stripe or keyed card this flow reads; chip
            // card data only logs a warning, and the cash-back amount is left as it is.
            if (!(TransactionData.CardData is IIccCardData))
            {
                //Allow Cashback for EBT
                await ConfirmCashbackAmountAsync().ConfigureAwait(false);

                return;
            }
            // Reached only when the card data is chip data; no cash-back prompt or reset happens
            // on this path.
            Log.Warn("This flow received transaction Data with the incorrect lane configuration. You should use FSA UseType with the FSA Flow.", TransactionData);
        }

        public async Task StandardUserPinInteractionAsync()
        {
            Log.Debug("Initiating standard user device flow for Ebt transaction", TransactionData);
            TransactionData.CardPinData = await GetEbtPinAsync().ConfigureAwait(false);
        }

        public async Task StandardUserOtherAmountsInteractionAsync()
        {
            // Same rule as UserOtherAmountsInteractionAsync, through the standard cash-back check.
            if (!(TransactionData.CardData is IIccCardData))
            {
                await StandardConfirmCashbackAmountAsync().ConfigureAwait(false);

                return;
            }
            // As in the non-standard version, chip card data ends here with CashbackAmount
            // unchanged.
            Log.Warn("This flow received transaction Data with the incorrect lane configuration. You should use FSA UseType with the FSA Flow.", TransactionData);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Returns the PIN entered on the pin pad, or null when no PIN is collected; it never
        /// throws for a missing or non-interactive pad, it only logs.
        /// </summary>
        internal async Task<PinData> GetEbtPinAsync()
        {
            Log.Debug("Getting Ebt PIN", TransactionData);

            PinData cardPinData = null;
            // A PinInquiry transaction skips PIN entry entirely and gets null.
            if ( TransactionData.TransactionType != TransactionType.PinInquiry)
            {
                // Both conditions must hold; a pad that is connected but not in interactive mode
                // falls to the else branch.
                if (LaneContext.PinPad.IsConnected && (TransactionData.IsPinPadInteractiveMode))
                {
                    var beArgs = new GetPinEntryBeginningEventArgs(BeginningEventAction.Continue)
                        {
                            Prompt = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).EnterPin,
                            AccountNumber = TransactionData.AccountNumber
                        };
                    // The prompt uses the pin pad's own culture, and the account number is passed
                    // in the beginning-event arguments with action Continue.
                    cardPinData = await LaneContext.PinPad.GetPinEntryAsync(beArgs).ConfigureAwait(false);
                }
                else
                {
                    // The two checks are independent, so when the pad is both disconnected and
                    // non-interactive, both messages are logged.
                    if (!LaneContext.PinPad.IsConnected)
                    {
                        Log.Debug("PIN pad is not connected. Cannot get PIN pad.", TransactionData);
                    }

                    if (!TransactionData.IsPinPadInteractiveMode)
                    {
                        Log.Debug("PIN pad is not in interactive mode. Cannot get PIN pad.", TransactionData);
                    }
                }
            }
            return cardPinData;

        }
        #endregion

        #region private methods
        private async Task ConfirmCashbackAmountAsync()
        {
            // Any EBT type other than CashBenefit returns here without touching CashbackAmount,
            // unlike the branch below, which zeroes it.
            if (!TransactionData.EbtType.Equals(EbtTypeSelection.CashBenefit))
            {
                Log.Debug("Only Ebt cards being run as CashBenefit transactions can do cashback.", TransactionData);
                return;
            }
            // A refund zeroes cash back even when cash back is allowed; for example, a refund
            // carrying 20 of cash back leaves with CashbackAmount 0.
            if (!TransactionData.IsCashbackAllowed ||  TransactionData.TransactionType == TransactionType.Refund)
            {
                TransactionData.CashbackAmount = 0;
                Log.Debug("Configuration does not support cashback.", TransactionData);
                return;
            }
            Log.Debug("Getting cashback amount.", TransactionData);

            // Reached only for CashBenefit EBT with cash back allowed and a transaction type other
            // than Refund.
            await CheckCashback(TransactionData, true).ConfigureAwait(false);
        }
        /// <summary>
        /// Mirrors ConfirmCashbackAmountAsync step for step, differing only in the inherited check
        /// it calls at the end.
        /// </summary>
        private async Task StandardConfirmCashbackAmountAsync()
        {
            if (!TransactionData.EbtType.Equals(EbtTypeSelection.CashBenefit))
            {
                Log.Debug("Only Ebt cards being run as CashBenefit transactions can do cashback.", TransactionData);
                return;
            }
            if (!TransactionData.IsCashbackAllowed || TransactionData.TransactionType == TransactionType.Refund)
            {
                TransactionData.CashbackAmount = 0;
                Log.Debug("Configuration does not support cashback.", TransactionData);
                return;
            }
            Log.Debug("Getting cashback amount.", TransactionData);

            // Same conditions as the non-standard path; only the final check comes from
            // StandardCheckCashback.
            await StandardCheckCashback(TransactionData, true).ConfigureAwait(false);
        }
        #endregion
    }
}
