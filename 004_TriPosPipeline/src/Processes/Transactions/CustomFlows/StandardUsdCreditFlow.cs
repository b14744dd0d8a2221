namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    using System.Threading.Tasks;
    using TriPos.Hosts.Interfaces;
    using TriPos.Pipeline.Common;
    using TriPos.Pipeline.Pipelines.Dto;
    using TriPos.PinPads.Exceptions;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Common;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Models;
    using TriPos.Shared.Resources;

    /// <summary>
    /// Represents a magnetic stripe card transaction for the United States.
    /// </summary>
    internal class StandardUsdCreditFlow : StandardMsrTransactionFlow
    {
        /// <summary>
        /// Credit flow for magnetic stripe or keyed cards; security code and AVS prompts depend on
        /// entry mode, PIN pad abilities and configuration.
        /// </summary>
        public StandardUsdCreditFlow(
            ILaneContext laneContext,
            IHost host,
            ITransactionFlowDto transactionData,
            CardData cardData)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug("Initializing the flow for USD Credit", transactionData);
        }

        /// <summary>
        /// User interaction in the transaction.
        /// </summary>
        public override async Task UserInteractAsync()
        {
            Log.Debug("Initiating user interaction for USD Credit", this.transactionFlowData);

            // This check runs after the log call above, which already passes the transaction data.
            if (this.transactionFlowData == null)
            {
                throw new TransactionFlowException(
                    "No transaction data exists.",
                    TransactionFlowStatus.Failed);
            }

            // A missing PIN pad or non-interactive mode ends user interaction quietly, with no
            // security code, postal code, cashback or fleet prompts.
            if (!this.LaneContext.PinPad.IsConnected)
            {
                Log.Warn("PIN pad is not connected", this.transactionFlowData);
                return;
            }

            if (!this.transactionFlowData.IsPinPadInteractiveMode)
            {
                Log.Warn("Transaction is not in interactive mode.", this.transactionFlowData);
                return;
            }

            // If the transaction is keyed and it can support entering a card security code,
            // get the card security code from the PIN pad. There are situations where
            // this won't be possible, which assumes the card security code would have already been
            // entered using the payment application.
            var isKeyed = this.transactionFlowData.EntryMode == TransactionDataEntryModeDto.Keyed;
            // True here means the PIN pad prompt is not needed, because the code was already
            // handled elsewhere or cannot be asked for; only false leads to the prompt below.
            var canRequestSecurityCode = false;
            // Swiped cards, or PIN pads without security code entry, never get the prompt.
            if (!isKeyed || !this.LaneContext.PinPad.CanDoSecurityCodeEntry)
            {
                canRequestSecurityCode = true;
            }
            else if (this.CardData is EncryptedKeyedCardData)
            {
                // Encrypted keyed data skips the prompt unless the application reports that it
                // received the code; only ApplicationReceived leaves the flag false.
                if (((EncryptedKeyedCardData)this.CardData).SecurityCodeNotPresentReason != SecurityCodeNotPresentReason.Provided)
                {
                    canRequestSecurityCode = true;
                }
            }
            else if (this.CardData is KeyedCardData)
            {
                var keyedCardData = (KeyedCardData)this.CardData;
                // A blank code with reason Cid skips the prompt; a blank code with any other
                // reason leaves the flag false and leads to the prompt.
                if (string.IsNullOrWhiteSpace(keyedCardData.SecurityCode))
                {
                    if (keyedCardData.SecurityCodeNotPresentReason == SecurityCodeNotPresentReason.Provided)
                    {
                        canRequestSecurityCode = true;
                    }
                }
                else
                {
                    // Card Security Code entered at the application.
                    canRequestSecurityCode = true;
                }
            }
            else
            {
                Log.Debug("Transaction is marked as being keyed, but the card data was not keyed card data.", this.transactionFlowData);

                // Keyed entry on a pad with security code entry requires keyed card data of either
                // kind; anything else fails the transaction.
                throw new TransactionFlowException(
                    "Transaction is marked as being keyed, but the card data was not keyed card data.",
                    TransactionFlowStatus.Failed);
            }

            Log.Debug(
                $"Determining if Card Security Code (CSC) is needed. " +
                $"[triPOS.config][Transaction][IsCscSupported]: [{this.LaneContext.Config.Transaction.IsCscSupported}]",
                this.transactionFlowData);
            // The prompt needs all three: keyed entry, no reason to skip found above, and CSC
            // support in configuration.
            if (isKeyed && !canRequestSecurityCode && this.LaneContext.Config.Transaction.IsCscSupported)
            {
                this.transactionFlowData.CardSecurityCodeData = await PinPadHelper.GetCardSecurityCodeAsync(this.LaneContext);
            }

            // Handle prompting for AVS if configured to do so.
            Log.Debug(
                $"Determining if Address Verification System (AVS) is needed. " +
                $"[triPOS.config][Transaction][CreditAvsEntryCondition]: [{this.LaneContext.Config.Transaction.CreditAvsEntryCondition}]",
                this.transactionFlowData);

            // Unlike the base class check, this one does not exclude benefit cards or QuickChip
            // lanes. On the normal path the base pre-host step runs afterwards, so once a postal
            // code is stored here it is not asked for again.
            if (this.ShouldPromptForBillingZipCodeEntry(isKeyed))
            {
                var postalBillingCode = await PinPadHelper.GetPostalBillingCodeAsync(this.LaneContext).ConfigureAwait(false);
                if (this.transactionFlowData.Address == null)
                {
                    this.transactionFlowData.Address = new TriPos.Shared.Requests.AddressDto();
                }

                this.transactionFlowData.Address.BillingPostalCode = postalBillingCode;
            }

            // Cashback is checked before the fleet prompt, with false passed here where the debit
            // flow passes true.
            await this.CheckCashback(this.transactionFlowData, false);
            await this.FleetPromptAsync(this.transactionFlowData).ConfigureAwait(false);
        }

        /// <summary>
        /// StandardUserInteractAsync in the transaction.
        /// </summary>
        public override async Task StandardUserInteractAsync()
        {
            Log.Debug("Initiating user interaction for USD Credit", this.transactionFlowData);

            if (this.transactionFlowData == null)
            {
                throw new TransactionFlowException(
                    "No transaction data exists.",
                    TransactionFlowStatus.Failed);
            }

            if (!this.LaneContext.PinPad.IsConnected)
            {
                Log.Warn("PIN pad is not connected", this.transactionFlowData);
                return;
            }

            if (!this.transactionFlowData.IsPinPadInteractiveMode)
            {
                Log.Warn("Transaction is not in interactive mode.", this.transactionFlowData);
                return;
            }

            // If the transaction is keyed and it can support entering a card security code,
            // get the card security code from the PIN pad. There are situations where
            // this won't be possible, which assumes the card security code would have already been
            // entered using the payment application.
            var isKeyed = this.transactionFlowData.EntryMode == TransactionDataEntryModeDto.Keyed;
            var canRequestSecurityCode = false;
            if (!isKeyed || !this.LaneContext.PinPad.CanDoSecurityCodeEntry)
            {
                canRequestSecurityCode = true;
            }
            else if (this.CardData is EncryptedKeyedCardData)
            {
                if (((EncryptedKeyedCardData)this.CardData).SecurityCodeNotPresentReason != SecurityCodeNotPresentReason.Provided)
                {
                    canRequestSecurityCode = true;
                }
            }
            else if (this.CardData is KeyedCardData)
            {
                var keyedCardData = (KeyedCardData)this.CardData;
                if (string.IsNullOrWhiteSpace(keyedCardData.SecurityCode))
                {
                    if (keyedCardData.SecurityCodeNotPresentReason == SecurityCodeNotPresentReason.Provided)
                    {
                        canRequestSecurityCode = true;
                    }
                }
                else
                {
                    // Card Security Code entered at the application.
                    canRequestSecurityCode = true;
                }
            }
            else
            {
                Log.Debug("Transaction is marked as being keyed, but the card data was not keyed card data.", this.transactionFlowData);

                throw new TransactionFlowException(
                    "Transaction is marked as being keyed, but the card data was not keyed card data.",
                    TransactionFlowStatus.Failed);
            }

            Log.Debug(
                $"Determining if Card Security Code (CSC) is needed. " +
                $"[triPOS.config][Transaction][IsCscSupported]: [{this.LaneContext.Config.Transaction.IsCscSupported}]",
                this.transactionFlowData);
            if (isKeyed && !canRequestSecurityCode && this.LaneContext.Config.Transaction.IsCscSupported)
            {
                // Same security code decision as the non-standard path above.
                this.transactionFlowData.CardSecurityCodeData = await PinPadHelper.GetCardSecurityCodeAsync(this.LaneContext);
            }

            Log.Debug(
                $"Determining if Address Verification System (AVS) is needed. " +
                $"[triPOS.config][Transaction][CreditAvsEntryCondition]: [{this.LaneContext.Config.Transaction.CreditAvsEntryCondition}]",
                this.transactionFlowData);

            // The standard path logs the AVS setting but never prompts for a postal code here;
            // that prompt comes only from the base pre-host step.
            await this.StandardCheckCashback(this.transactionFlowData, false);
            await this.FleetPromptAsync(this.transactionFlowData).ConfigureAwait(false);
        }

        /// <summary>
        /// Determines if we should prompt for the billing zip code.
        /// </summary>
        /// <param name="isKeyed">A value indicating if the transaction is "Keyed".</param>
        /// <returns>A value indicating if we should prompt for zip code.</returns>
        private bool ShouldPromptForBillingZipCodeEntry(bool isKeyed)
        {
            // Requires PIN pad support, a satisfied AVS setting and no postal code already
            // present; a whitespace-only code counts as missing.
            return this.LaneContext.PinPad.CanDoPostalCodeEntry
                   && this.CreditAvsConditionIsSatisfied(isKeyed)
                   && string.IsNullOrWhiteSpace(this.transactionFlowData.Address?.BillingPostalCode);
        }

        /// <summary>
        /// Determines if the Credit AVS Entry condition is satisfied.
        /// </summary>
        /// <param name="isKeyed">A value indicating whethere the transaction is keyed in.</param>
        private bool CreditAvsConditionIsSatisfied(bool isKeyed)
        {
            return this.LaneContext.Config.Transaction.CreditAvsEntryCondition == AvsEntryRequiredType.Always
                   || (isKeyed
                   && this.LaneContext.Config.Transaction.CreditAvsEntryCondition == AvsEntryRequiredType.AlwaysKeyed);
        }
    }
}
