/*
 * Gathers the cardholder input a card transaction needs before it goes to the host: a billing
 * postal code for address verification and, for debit or EBT payments, a PIN. Both pre-host entry
 * points run the postal code prompt first and the PIN step second. Each step writes what it
 * collects onto the shared transaction flow data. Only PreHostProcessingAsync then initializes the
 * signature status. Quick Chip settings, read from lane or store configuration depending on
 * whether the code runs in the cloud, can suppress both prompts.
 */
namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    using System;
    using System.Threading.Tasks;
    using TriPos.Hosts.Interfaces;
    using TriPos.Pipeline.Common;
    using TriPos.Pipeline.Pipelines.Dto;
    using TriPos.PinPads.BeginningEvents;
    using TriPos.PinPads.Resources;
    using TriPos.Shared.Common;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;
    using TriPos.Shared.Utilities;

    /// <summary>
    /// Represents a magnetic stripe card transaction.
    /// </summary>
    internal abstract class StandardMsrTransactionFlow : MsrTransactionFlow
    {
        protected StandardMsrTransactionFlow(
            ILaneContext laneContext,
            IHost host,
            ITransactionFlowDto transactionData,
            CardData cardData)
            : base(laneContext, host, transactionData, cardData)
        {
        }

        /// <summary>
        /// Pre-Host processing for the transaction.
        /// </summary>
        /// <returns>The <see cref="IHostResponse"/>.</returns>
        public override async Task<IHostResponse> PreHostProcessingAsync()
        {
            await this.PromptForBillingZipCodeEntry().ConfigureAwait(false);
            await this.GetPinAsync().ConfigureAwait(false);
            this.InitializeSignatureStatus();
            // Neither step produces a host response, so this always completes with null.
            return await Task.FromResult((IHostResponse)null);
        }

        /// <summary>
        /// StandardPreHostProcessingAsync for the transaction.
        /// </summary>
        /// <returns>The <see cref="IHostResponse"/>.</returns>
        public override async Task<IHostResponse> StandardPreHostProcessingAsync()
        {
            // Runs in the same order as PreHostProcessingAsync but does not initialize the
            // signature status.
            await this.PromptForBillingZipCodeEntry().ConfigureAwait(false);
            await this.GetPinAsync().ConfigureAwait(false);
            return await Task.FromResult((IHostResponse)null);
        }

        /// <summary>
        /// Returns the PIN collected from the PIN pad, or null when no PIN was requested; for debit
        /// and EBT payments it also stores that result in CardPinData.
        /// </summary>
        internal async Task<PinData> GetPinAsync()
        {
            PinData pinData = null;

            // The step is skipped only when both conditions hold: Quick Chip being enabled on its
            // own does not stop the PIN prompt for other transaction types.
            if (!(this.IsQuickChipEnabled() && this.transactionFlowData.TransactionType == TransactionType.QuickChip))
            {
                if (this.transactionFlowData.PaymentType == PaymentType.Debit || this.transactionFlowData.PaymentType == PaymentType.Ebt)
                {
                    Log.Debug("Getting debit PIN", this.transactionFlowData);

                    // Authorization holds never prompt for a PIN, but they still fall through to
                    // the CardPinData assignment below with a null value.
                    if (this.transactionFlowData.TransactionType != TransactionType.AuthorizationHold)
                    {
                        // The pad must be connected and the transaction must be interactive;
                        // otherwise each failing condition is logged on its own and no PIN is
                        // collected.
                        if (this.LaneContext.PinPad.IsConnected && this.transactionFlowData.IsPinPadInteractiveMode)
                        {
                            var args = new GetPinEntryBeginningEventArgs(
                                TriPos.PinPads.BeginningEvents.BeginningEventAction.Continue)
                            {
                                Prompt = new PinPadPromptMessagesLocalized(
                                    this.LaneContext.PinPad.CultureInfo).EnterPin,
                                AccountNumber = this.transactionFlowData.AccountNumber,
                            };
                            pinData = await this.LaneContext.PinPad.GetPinEntryAsync(args);
                        }
                        else
                        {
                            if (!this.LaneContext.PinPad.IsConnected)
                            {
                                Log.Debug("PIN pad is not connected. Cannot get PIN pad.", this.transactionFlowData);
                            }

                            if (!this.transactionFlowData.IsPinPadInteractiveMode)
                            {
                                Log.Debug("PIN pad is not in interactive mode. Cannot get PIN pad.", this.transactionFlowData);
                            }
                        }
                    }

                    // Runs on every debit or EBT path, so a hold or an unreachable pad leaves
                    // CardPinData set to null rather than keeping any earlier value.
                    this.transactionFlowData.CardPinData = pinData;
                }
            }

            return pinData;
        }

        /// <summary>
        /// Prompts the user to enter billing zip code.
        /// </summary>
        private async Task PromptForBillingZipCodeEntry()
        {
            var isKeyed = this.transactionFlowData.EntryMode == TransactionDataEntryModeDto.Keyed;
            // Prompts only when Quick Chip is off, the payment is not EBT, the pad supports postal
            // code entry, and the AVS setting requires entry for this entry mode.
            if (!this.IsQuickChipEnabled() &&
                this.transactionFlowData.PaymentType != PaymentType.Ebt &&
                this.LaneContext.PinPad.CanDoPostalCodeEntry &&
                this.CreditAvsConditionIsSatisfied(isKeyed))
            {
                // A billing code that is already present is kept. A null Address counts as empty
                // here through the null-conditional.
                if (string.IsNullOrWhiteSpace(this.transactionFlowData.Address?.BillingPostalCode))
                {
                    var postalBillingCode = await PinPadHelper.GetPostalBillingCodeAsync(this.LaneContext);
                    // Address is created on demand so the entered code has an object to be stored
                    // on.
                    if (this.transactionFlowData.Address == null)
                    {
                        this.transactionFlowData.Address = new TriPos.Shared.Requests.AddressDto();
                    }

                    this.transactionFlowData.Address.BillingPostalCode = postalBillingCode;
                }
            }
        }

        /// <summary>
        /// Determines if the Credit AVS Entry condition is satisfied.
        /// </summary>
        /// <param name="isKeyed">A value indicating whether the transaction is keyed in.</param>
        /// <returns><c>True</c> if the condition is satisfied; otherwise, <c>false</c>.</returns>
        private bool CreditAvsConditionIsSatisfied(bool isKeyed)
        {
            // Returns true for Always whatever the entry mode, true for AlwaysKeyed only when
            // keyed, and false for any other setting. For example, AlwaysKeyed with a swiped card
            // gives false.
            return this.LaneContext.Config.Transaction.CreditAvsEntryCondition == AvsEntryRequiredType.Always 
                   || (isKeyed && this.LaneContext.Config.Transaction.CreditAvsEntryCondition
                   == AvsEntryRequiredType.AlwaysKeyed);
        }

        private bool IsQuickChipEnabled()
        {
            // Outside the cloud the flag comes from the lane's application config; in the cloud it
            // comes from the store configuration and is converted with Convert.ToBoolean.
            if (!EnvironmentUtility.IsCloud())
            {
                return this.transactionFlowData.Lane.Config.Application.QuickChip;
            }

            return Convert.ToBoolean(this.LaneContext.StoreConfiguration.QuickChipEnabled);
        }
    }
}
