/*
 * Drives the customer-side steps of an EBT card transaction on top of StandardMsrTransactionFlow,
 * reading and changing the shared TransactionData as it goes. UserInteractAsync, which
 * StandardUserInteractAsync simply calls, first settles the transaction type and any cashback when
 * an amount is needed, then asks for a PIN when one is required, then logs the ticket number. The
 * order matters: the type set in the amounts step decides whether GetEbtPinAsync prompts at all,
 * since a ManualLater type skips the PIN. A PIN that cannot be taken is left as null in
 * CardPinData rather than raising an error.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.BeginningEvents;
using TriPos.Pipeline.Processes.Transactions.Fleet;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    using System;

    /// <summary>
    /// This class is used for custom Ebt transaction doing with manual later or verified by phone scenario.
    /// </summary>
    internal class StandardEbtTransactionFlow : StandardMsrTransactionFlow
    {
        private readonly TransactionType _transactionType;

        public StandardEbtTransactionFlow(ILaneContext laneContext, IHost host, ITransactionFlowDto transactionData, CardData cardData, TransactionType transactionType = TransactionType.None)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug("Initializing the host hostTransactionRequest for USD Ebt", transactionData);

            _transactionType = transactionType;
        }

        public override async Task UserInteractAsync()
        {
            Log.Debug("Initiating user device flow for Ebt transaction", TransactionData, null);

            // Skipped when no amount is required, so TransactionType keeps its incoming value and
            // a ManualLater type still suppresses the PIN prompt below.
            if (!TransactionData.IsAmountNotRequired)
            {
                await UserOtherAmountsInteractionAsync();
            }

            //  When PIN is required and is needed for EBT QQure validation, Perform here and update Transaction Data so that we don't need GET PIN further
            if (TransactionData.IsPinRequired)
            {
                // CardPinData may end up null here when the pad is unavailable or the type is
                // ManualLater.
                await UserPinInteractionAsync();
            }

            await UserTicketInteractionAsync();

            Log.Debug("Finished User Cashback Interaction.", TransactionData);
        }

        public override async Task StandardUserInteractAsync()
        {
            await UserInteractAsync();
        }

        public async Task UserPinInteractionAsync()
        {
            Log.Debug("Initiating user device flow for Ebt transaction", TransactionData, null);
            TransactionData.CardPinData = await GetEbtPinAsync();
        }

        /// <summary>
        /// The ticket number from the POS ties the EBT transaction to its ticket in the batch.
        /// </summary>
        public Task UserTicketInteractionAsync()
        {
            Log.Debug($"EBT transaction tied to ticket [{TransactionData.TicketNumber}]", TransactionData);
            // Completes at once; no device prompt is made and the ticket number is only logged.
            return Task.FromResult(0);
        }

        public async Task UserOtherAmountsInteractionAsync()
        {
            Log.Debug("Initiating user device interaction for Other Amounts", TransactionData, null);

            // Get transaction type from Ebt card type/ overridden transaction type
            // TransationType.FullCashBenefits is Stored CASH Benefits
            if (TransactionData.EbtType.Equals(EbtTypeSelection.FullCashBenefits))
            {
                // A FullCashBenefits card type replaces whatever type was set before, ManualLater
                // included, and goes on to the cashback check.
                TransactionData.TransactionType = TransactionType.FullCashBenefits;
            }
            else if (TransactionData.TransactionType == TransactionType.None)
            {
                // Any other card type with no type yet becomes a balance inquiry and returns
                // early, so no cashback is asked for; e.g. a non-FullCashBenefits card with type
                // None ends here as StandAloneBalance.
                TransactionData.TransactionType = TransactionType.StandAloneBalance;
                return;
            }

            // Possible Transaction Types - CashBenefits, FSA Healthcare
            await StandardConfirmCashbackAmountAsync();
            // Reached for FullCashBenefits cards, or for another card type that already had a
            // non-None type; in the second case the cashback step returns at once and the type is
            // logged unchanged.
            Log.Debug($"After UserOtherAmountsInteractionAsync - {TransactionData.TransactionType}", TransactionData);
        }

        /// <summary>
        /// This methods interact with user for getting Pin for Ebt transaction.
        /// </summary>
        /// <returns>
        /// Task representing of Pin request operation.
        /// </returns>
        internal async Task<PinData> GetEbtPinAsync()
        {
            Log.Debug("Getting Ebt PIN", TransactionData);

            // Not required for Manual-Later scenario
            PinData pinData = null;

            // Tested against the type as it stands after the amounts step, so a type rewritten
            // there decides whether the pad is used.
            if (TransactionData.TransactionType != TransactionType.ManualLater)
            {
                // The prompt is shown only when the pad is both connected and interactive;
                // otherwise each failing condition is logged and null is returned.
                if (LaneContext.PinPad.IsConnected && TransactionData.IsPinPadInteractiveMode)
                {
                    var getPinEntryBeginningEventArgs = new GetPinEntryBeginningEventArgs(TriPos.PinPads.BeginningEvents.BeginningEventAction.Continue)
                    {
                        Prompt = new PinPads.Resources.PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).EnterPin,
                        AccountNumber = TransactionData.AccountNumber
                    };
                    var getPinEntryBeginningEvent = getPinEntryBeginningEventArgs;

                    // The pad receives the localized Enter PIN prompt and the account number
                    // through the beginning-event args; whatever PinData it returns is handed back
                    // as is.
                    pinData = await (LaneContext.PinPad.GetPinEntryAsync(getPinEntryBeginningEvent)).ConfigureAwait(false);
                }
                else
                {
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

            return pinData;
        }

        private async Task StandardConfirmCashbackAmountAsync()
        {
            // This method offers cashback only for FullCashBenefits cards; when called from
            // UserOtherAmountsInteractionAsync that also means TransactionType was just set to
            // FullCashBenefits.
            if (!TransactionData.EbtType.Equals(EbtTypeSelection.FullCashBenefits))
            {
                Log.Debug($"Only Ebt cards being run as CashBenefit transactions can do cashback.", TransactionData);
                return;
            }

            if (!TransactionData.IsCashbackAllowed || TransactionData.TransactionType == TransactionType.AccountRefund)
            {
                // Clears any cashback amount already on the transaction, so a disallowed or refund
                // transaction keeps none.
                TransactionData.CashbackAmount = 0;
                Log.Debug("Configuration does not support cashback.", TransactionData);
                return;
            }
            Log.Debug("Getting cashback amount.", TransactionData);
            await StandardCheckCashback(TransactionData, true).ConfigureAwait(false);
        }
    }
}
