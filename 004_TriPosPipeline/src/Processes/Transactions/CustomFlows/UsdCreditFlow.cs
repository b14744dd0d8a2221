/*
 * Collects the extra credit-card details that a keyed or configured transaction may need before
 * the host request. Both interaction methods run the same steps. They stop quietly when the PIN
 * pad is disconnected or not interactive. Otherwise they decide from the card data type whether to
 * prompt for a card security code, prompt for a billing postal code when the AVS setting and the
 * pad allow it, and then handle cashback. StandardUserInteractAsync differs only in using the
 * standard cashback check and adding a fleet prompt. Every result is written onto the shared
 * TransactionData.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// The UsdCreditFlow class.
    /// </summary>
    internal class UsdCreditFlow : MsrTransactionFlow
    {
        /// <summary>
        /// UsdCreditFlow is intended to facilitate credit specific functions in order to process a transaction in USD.
        /// </summary>
        /// <param name="laneContext">The ILaneContext.</param>
        /// <param name="host">The IHost.</param>
        /// <param name="transactionData">The ITransactionFlowDto.</param>
        /// <param name="cardData">The CardData.</param>
        public UsdCreditFlow(ILaneContext laneContext,  IHost host, ITransactionFlowDto transactionData, CardData cardData)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug($"Initializing the flow for USD Credit", transactionData);
        }

        /// <summary>
        /// User UserInteractAsync.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public override async Task UserInteractAsync()
        {
            Log.Debug($"Initiating user interaction for USD Credit", TransactionData);

            // A null TransactionData stops the flow with an Error-status TransactionFlowException
            // before any pad access.
            if (TransactionData == null)
            {
                throw new TransactionFlowException("No transaction data exists.", TransactionFlowStatus.Error);
            }

            // Returning here, or at the interactive-mode check below, skips every prompt,
            // including cashback, without raising an error.
            if (!LaneContext.PinPad.IsConnected)
            {
                Log.Warn("PIN pad is not connected", TransactionData);

                return;
            }

            if (!TransactionData.IsPinPadInteractiveMode)
            {
                Log.Warn("Transaction is not in interactive mode.", TransactionData);

                return;
            }

            // cscIsNotNeeded starts false and any branch that rules the prompt out sets it true.
            // The prompt runs only when it stays false, the entry is keyed and the configuration
            // supports CSC.
            var isKeyed = TransactionData.EntryMode == TransactionDataEntryModeDto.Keyed;
            var cscIsNotNeeded = false;

            // Non-keyed entries, and pads without security code entry, never prompt, so the card
            // data type is not inspected for them.
            if (!isKeyed || !LaneContext.PinPad.CanDoSecurityCodeEntry)
            {
                cscIsNotNeeded = true;
            }
            else if (CardData is EncryptedKeyedCardData)
            {
                var encryptedKeyedCardData = (EncryptedKeyedCardData)CardData;

                // For encrypted keyed data the prompt is kept only when the reason is Provided.
                if (encryptedKeyedCardData.SecurityCodeNotPresentReason != SecurityCodeNotPresentReason.Provided)
                {
                    cscIsNotNeeded = true;
                }
            }
            else if (CardData is KeyedCardData)
            {
                var keyedCardData = (KeyedCardData)CardData;

                if (string.IsNullOrWhiteSpace(keyedCardData.SecurityCode))
                {
                    if (keyedCardData.SecurityCodeNotPresentReason == SecurityCodeNotPresentReason.Provided)
                    {
                        cscIsNotNeeded = true;
                    }
                }
                else
                {
                    // we already got it from the card data, just go with it.
                    cscIsNotNeeded = true;
                }
            }
            else
            {
                // Reached only for keyed entry on a pad that can take a security code when
                // CardData is neither keyed type. This includes a null CardData, since an is check
                // is false for null.
                Log.Debug($"Transaction is marked as being keyed, but the card data was not keyed card data.", TransactionData);

                throw new TransactionFlowException("Transaction is marked as being keyed, but the card data was not keyed card data.", TransactionFlowStatus.Error);
            }

            // The configuration value is logged before the decision so the logs show why a CSC
            // prompt did or did not happen.
            Log.Debug($"Determining if Card Security Code (CSC) is needed. [triPOS.config][Transaction][IsCscSupported]: [{LaneContext.Config.Transaction.IsCscSupported}]", TransactionData);

            if (isKeyed && !cscIsNotNeeded && LaneContext.Config.Transaction.IsCscSupported)
            {
                // The pad's result replaces any CardSecurityCodeData already on the transaction.
                TransactionData.CardSecurityCodeData = await Common.PinPadHelper.GetCardSecurityCodeAsync(LaneContext).ConfigureAwait(false);
            }

            Log.Debug($"Determining if Address Verification System (AVS) is needed. [triPOS.config][Transaction][CreditAvsEntryCondition]: [{LaneContext.Config.Transaction.CreditAvsEntryCondition}]", TransactionData);
            // Example: with CreditAvsEntryCondition set to IfKeyedEntry, a swiped card never
            // prompts. A keyed card prompts only if the pad supports postal entry and no billing
            // postal code is already set.
            if (ShouldPromptForBillingZipCodeEntry(isKeyed))
            {
                var postalCode = await Common.PinPadHelper.GetPostalBillingCodeAsync(LaneContext).ConfigureAwait(false);

                if (TransactionData.Address == null)
                {
                    // A new address is created only when none exists, so other address fields
                    // already on the transaction are kept and only the billing postal code is
                    // overwritten.
                    TransactionData.Address = new Shared.Requests.AddressDto();
                }

                TransactionData.Address.BillingPostalCode = postalCode;
            }

            // Cashback is checked last, after the CSC and postal prompts, with false as the second
            // argument, whereas UsdDebitFlow passes true.
            await CheckCashback(TransactionData, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles standard user interaction for a USD Credit transaction.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public override async Task StandardUserInteractAsync()
        {
            Log.Debug($"Initiating user interaction for USD Credit", TransactionData);

            if (TransactionData == null)
            {
                throw new TransactionFlowException("No transaction data exists.", TransactionFlowStatus.Error);
            }

            if (!LaneContext.PinPad.IsConnected)
            {
                Log.Warn("PIN pad is not connected", TransactionData);

                return;
            }

            if (!TransactionData.IsPinPadInteractiveMode)
            {
                Log.Warn("Transaction is not in interactive mode.", TransactionData);

                return;
            }

            // Same CSC decision as in UserInteractAsync. A change to either copy must be made in
            // both to keep the two flows consistent.
            var isKeyed = TransactionData.EntryMode == TransactionDataEntryModeDto.Keyed;
            var cscIsNotNeeded = false;

            if (!isKeyed || !LaneContext.PinPad.CanDoSecurityCodeEntry)
            {
                cscIsNotNeeded = true;
            }
            else if (CardData is EncryptedKeyedCardData)
            {
                var encryptedKeyedCardData = (EncryptedKeyedCardData)CardData;

                if (encryptedKeyedCardData.SecurityCodeNotPresentReason != SecurityCodeNotPresentReason.Provided)
                {
                    cscIsNotNeeded = true;
                }
            }
            else if (CardData is KeyedCardData)
            {
                var keyedCardData = (KeyedCardData)CardData;

                if (string.IsNullOrWhiteSpace(keyedCardData.SecurityCode))
                {
                    if (keyedCardData.SecurityCodeNotPresentReason == SecurityCodeNotPresentReason.Provided)
                    {
                        cscIsNotNeeded = true;
                    }
                }
                else
                {
                    // we already got it from the card data, just go with it.
                    cscIsNotNeeded = true;
                }
            }
            else
            {
                Log.Debug($"Transaction is marked as being keyed, but the card data was not keyed card data.", TransactionData);

                throw new TransactionFlowException("Transaction is marked as being keyed, but the card data was not keyed card data.", TransactionFlowStatus.Error);
            }

            Log.Debug($"Determining if Card Security Code (CSC) is needed. [triPOS.config][Transaction][IsCscSupported]: [{LaneContext.Config.Transaction.IsCscSupported}]", TransactionData);

            if (isKeyed && !cscIsNotNeeded && LaneContext.Config.Transaction.IsCscSupported)
            {
                TransactionData.CardSecurityCodeData = await Common.PinPadHelper.GetCardSecurityCodeAsync(LaneContext).ConfigureAwait(false);
            }

            Log.Debug($"Determining if Address Verification System (AVS) is needed. [triPOS.config][Transaction][CreditAvsEntryCondition]: [{LaneContext.Config.Transaction.CreditAvsEntryCondition}]", TransactionData);
            if (ShouldPromptForBillingZipCodeEntry(isKeyed))
            {
                var postalCode = await Common.PinPadHelper.GetPostalBillingCodeAsync(LaneContext).ConfigureAwait(false);

                if (TransactionData.Address == null)
                {
                    TransactionData.Address = new Shared.Requests.AddressDto();
                }

                TransactionData.Address.BillingPostalCode = postalCode;
            }

            // The standard flow uses StandardCheckCashback and then runs the fleet prompt, so
            // fleet data is gathered after the cashback step.
            await StandardCheckCashback(TransactionData, false).ConfigureAwait(false);
            await FleetPromptAsync(TransactionData).ConfigureAwait(false);
        }

        #region Private Methods

        /// <summary>
        /// Determines if we should prompt for billing zipcode entry value.
        /// </summary>
        /// <param name="isKeyed">True ifthe transaction is a keyed entry transaction.</param>
        /// <returns>True if the check condition [entry mode and billing postal code value] are satisfied.</returns>
        private bool ShouldPromptForBillingZipCodeEntry(bool isKeyed)
        {
            // The pad capability is checked before the AVS setting. If either check fails, no
            // prompt occurs, whatever postal code is stored.
            if (LaneContext.PinPad.CanDoPostalCodeEntry && CreditAvsConditionIsSatisfied(isKeyed))
            {
                // A null Address counts as a missing postal code through the null-conditional
                // access, as does a blank or whitespace value.
                return string.IsNullOrWhiteSpace(TransactionData.Address?.BillingPostalCode);
            }

            return false;
        }

        /// <summary>
        /// Determines if the condition requirements met for Credit AVS value to prompt for postal code.
        /// </summary>
        /// <param name="isKeyed">True if the transaction is a keyed transaction.</param>
        /// <returns>True if Credit AVS requirement condition is met.</returns>
        private bool CreditAvsConditionIsSatisfied(bool isKeyed)
        {
            // && binds tighter than ||, so this is true for Always, or for IfKeyedEntry on a keyed
            // entry. Any other setting yields false.
            return LaneContext.Config.Transaction.CreditAvsEntryCondition == AvsEntryRequiredType.Always ||
                isKeyed && LaneContext.Config.Transaction.CreditAvsEntryCondition == AvsEntryRequiredType.IfKeyedEntry;
        }

        #endregion
    }
}
