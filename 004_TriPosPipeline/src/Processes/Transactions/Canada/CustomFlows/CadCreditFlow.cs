/*
 * Collects cardholder input on the PIN pad for a Canadian credit transaction that is swiped or
 * keyed. Both public entry points run the same sequence. They validate the transaction data and
 * the PIN pad state, decide whether to prompt for a card security code, then decide whether to
 * prompt for a billing postal code, and finally call CheckCashback. Prompt results are written
 * back onto TransactionData, so later pipeline steps find the code in CardSecurityCodeData and the
 * postal code in Address.BillingPostalCode.
 */
using System;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.Resources;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.Canada.CustomFlows
{
    internal class CadCreditFlow : MsrTransactionFlow
    {
        public CadCreditFlow(ILaneContext laneContext, IHost host, ITransactionFlowDto transactionData, CardData cardData)
            : base(laneContext, host, transactionData, cardData)
        {
            Log.Debug("Initializing the flow for CAD Credit", transactionData);
        }

        /// <summary>
        /// Entry point for PIN pad interaction. A disconnected PIN pad or a non-interactive
        /// transaction only logs a warning and returns, which skips every prompt and the cashback
        /// check.
        /// </summary>
        public override async Task UserInteractAsync()
        {
            Log.Debug("Initiating user interaction for CAD Credit", TransactionData);

            // Checked before the PIN pad state, so a missing DTO fails the flow with FlowError
            // instead of returning quietly.
            if (TransactionData == null)
            {
                throw new TransactionFlowException("No transaction data exists.", TransactionFlowStatus.FlowError);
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

            // Only keyed entry can lead to a security code prompt; the same flag also feeds the
            // Keyed AVS condition below.
            var isKeyed = TransactionData.EntryMode == TransactionDataEntryModeDto.Keyed;

            var shouldSecurityCodePomptBeSkipped = false;

            // Non-keyed entry, or a PIN pad without security code entry, skips the prompt at once
            // without looking at the card data type.
            if (!isKeyed || !LaneContext.PinPad.CanDoSecurityCodeEntry)
            {
                shouldSecurityCodePomptBeSkipped = true;
            }
            else if (CardData is EncryptedKeyedCardData encryptedKeyedCardData)
            {
                // For encrypted keyed data, any SecurityCodeNotPresentReason other than Default
                // skips the prompt; with Default the prompt stays eligible.
                if (encryptedKeyedCardData.SecurityCodeNotPresentReason != SecurityCodeNotPresentReason.Default)
                {
                    shouldSecurityCodePomptBeSkipped = true;
                }
            }
            else if (CardData is KeyedCardData internalKeyedCardData)
            {
                // For plain keyed data, a code that is already present skips the prompt. A blank
                // code skips it only when the reason is NotOnCard, so a blank code with reason
                // Default still prompts.
                if (string.IsNullOrWhiteSpace(internalKeyedCardData.SecurityCode))
                {
                    if (internalKeyedCardData.SecurityCodeNotPresentReason == SecurityCodeNotPresentReason.NotOnCard)
                    {
                        shouldSecurityCodePomptBeSkipped = true;
                    }
                }
                else
                {
                    shouldSecurityCodePomptBeSkipped = true;
                }
            }
            else
            {
                // Reached only for keyed entry on a PIN pad that can take the code when CardData
                // is neither keyed type; the flow fails with FlowError before any prompt is shown.
                Log.Debug("Transaction is marked as being keyed, but the card data was not keyed card data.", TransactionData);
                throw new TransactionFlowException(
                    "Transaction is marked as being keyed, but the card data was not keyed card data.",
                    TransactionFlowStatus.FlowError);
            }

            Log.Debug($"Determining if Card Security Code (CSC) is needed. [triPOS.config][Transaction][IsCscSupported]: [{LaneContext.Config.Transaction.IsCscSupported}]", TransactionData);
            // The prompt needs three things: keyed entry, no skip decision above, and
            // IsCscSupported in the transaction config. The PIN pad result replaces
            // CardSecurityCodeData.
            if (isKeyed && !shouldSecurityCodePomptBeSkipped && LaneContext.Config.Transaction.IsCscSupported)
            {
                TransactionData.CardSecurityCodeData = await PinPadHelper.GetCardSecurityCodeAsync(LaneContext);
            }

            Log.Debug($"Determining if Address Verification System (AVS) is needed. [triPOS.config][Transaction][CreditAvsEntryCondition]: [{LaneContext.Config.Transaction.CreditAvsEntryCondition}]", TransactionData);
            // The postal code decision is independent of the security code decision and can also
            // apply to non-keyed entry when the AVS condition is Always.
            if (ShouldPromptForBillingZipCodeEntry(isKeyed))
            {
                var billingZipCode = await PinPadHelper.GetPostalBillingCodeAsync(LaneContext);
                // Address can be null on the DTO, so it is created on demand before the postal
                // code is stored.
                if (TransactionData.Address == null)
                {
                    TransactionData.Address = new Shared.Requests.AddressDto();
                }

                TransactionData.Address.BillingPostalCode = billingZipCode;
            }

            // The cashback check runs last, after any security code and postal code prompts have
            // completed.
            await CheckCashback(TransactionData, false);
        }

        /// <summary>
        /// True only when the PIN pad supports postal code entry, the configured AVS condition
        /// applies, and no billing postal code is present yet. A null Address counts as missing,
        /// while a non-blank code already set prevents a prompt.
        /// </summary>
        private bool ShouldPromptForBillingZipCodeEntry(bool isKeyed) =>
            LaneContext.PinPad.CanDoPostalCodeEntry &&
            CreditAvsConditionIsSatisfied(isKeyed) &&
            string.IsNullOrWhiteSpace(TransactionData.Address?.BillingPostalCode);

        /// <summary>
        /// Always applies to every entry mode, and Keyed applies only when isKeyed is true. For
        /// example, with Keyed configured a swiped card gives false and a keyed card gives true;
        /// any other setting gives false.
        /// </summary>
        private bool CreditAvsConditionIsSatisfied(bool isKeyed) =>
            LaneContext.Config.Transaction.CreditAvsEntryCondition == AvsEntryRequiredType.Always ||
            (isKeyed && LaneContext.Config.Transaction.CreditAvsEntryCondition == AvsEntryRequiredType.Keyed);

        /// <summary>
        /// Runs the same validation, security code, postal code and cashback steps as
        /// UserInteractAsync, with the same early returns and exceptions.
        /// </summary>
        public override async Task StandardUserInteractAsync()
        {
            Log.Debug("Initiating user interaction for CAD Credit", TransactionData);

            if (TransactionData == null)
            {
                throw new TransactionFlowException("No transaction data exists.", TransactionFlowStatus.FlowError);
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

            var isKeyed = TransactionData.EntryMode == TransactionDataEntryModeDto.Keyed;

            var shouldSecurityCodePomptBeSkipped = false;

            if (!isKeyed || !LaneContext.PinPad.CanDoSecurityCodeEntry)
            {
                shouldSecurityCodePomptBeSkipped = true;
            }
            else if (CardData is EncryptedKeyedCardData encryptedKeyedCardData)
            {
                if (encryptedKeyedCardData.SecurityCodeNotPresentReason != SecurityCodeNotPresentReason.Default)
                {
                    shouldSecurityCodePomptBeSkipped = true;
                }
            }
            else if (CardData is KeyedCardData internalKeyedCardData)
            {
                if (string.IsNullOrWhiteSpace(internalKeyedCardData.SecurityCode))
                {
                    if (internalKeyedCardData.SecurityCodeNotPresentReason == SecurityCodeNotPresentReason.NotOnCard)
                    {
                        shouldSecurityCodePomptBeSkipped = true;
                    }
                }
                else
                {
                    shouldSecurityCodePomptBeSkipped = true;
                }
            }
            else
            {
                Log.Debug("Transaction is marked as being keyed, but the card data was not keyed card data.", TransactionData);
                throw new TransactionFlowException(
                    "Transaction is marked as being keyed, but the card data was not keyed card data.",
                    TransactionFlowStatus.FlowError);
            }

            Log.Debug($"Determining if Card Security Code (CSC) is needed. [triPOS.config][Transaction][IsCscSupported]: [{LaneContext.Config.Transaction.IsCscSupported}]", TransactionData);
            if (isKeyed && !shouldSecurityCodePomptBeSkipped && LaneContext.Config.Transaction.IsCscSupported)
            {
                TransactionData.CardSecurityCodeData = await PinPadHelper.GetCardSecurityCodeAsync(LaneContext);
            }

            Log.Debug($"Determining if Address Verification System (AVS) is needed. [triPOS.config][Transaction][CreditAvsEntryCondition]: [{LaneContext.Config.Transaction.CreditAvsEntryCondition}]", TransactionData);
            if (ShouldPromptForBillingZipCodeEntry(isKeyed))
            {
                var billingZipCode = await PinPadHelper.GetPostalBillingCodeAsync(LaneContext);
                if (TransactionData.Address == null)
                {
                    TransactionData.Address = new Shared.Requests.AddressDto();
                }

                TransactionData.Address.BillingPostalCode = billingZipCode;
            }

            await CheckCashback(TransactionData, false);
        }
    }
}
