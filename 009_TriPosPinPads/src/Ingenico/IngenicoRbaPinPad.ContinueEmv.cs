/*
 * Continues a contact-chip EMV transaction on the Ingenico pin pad and returns the collected tags,
 * PIN data and, when needed, a signature. It restores saved device state, sets payment type and
 * amounts, then waits for an authorization request or confirmation. It reads any extra requested
 * tags and uses the offline processing result to choose a path. If the result is not completed,
 * state is saved for a later call; otherwise the suspended flow is handled and state is cleared.
 */
namespace TriPos.PinPads.Ingenico
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using TriPos.PinPads.Common;
    using TriPos.Shared.Common;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Utilities;

    public partial class IngenicoRbaPinPad : PinPad
    {
        public override async Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(BeginningEvents.ContinueEmvTransactionBeginningEventArgs
            continueEmvTransactionBeginningEventArgs = null,
            BeginningEvents.GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs = null)
        {
            var result = new ContinueEmvTransactionData();

            // A null argument defaults to Continue, so callers that pass nothing still run the
            // full flow.
            continueEmvTransactionBeginningEventArgs = continueEmvTransactionBeginningEventArgs ?? new BeginningEvents.ContinueEmvTransactionBeginningEventArgs(BeginningEvents.BeginningEventAction.Continue);

            // Any other action returns an empty result without talking to the device.
            if (continueEmvTransactionBeginningEventArgs.Action != BeginningEvents.BeginningEventAction.Continue)
            {
                return result;
            }

            // This restores state that a previous call saved when offline processing was not
            // completed, before new payment type and amounts are sent.
            await this.RestoreStateAsync().ConfigureAwait(false);
            await this.SetPaymentTypeAsync(continueEmvTransactionBeginningEventArgs.PaymentType).ConfigureAwait(false);
            await this.SetAmountAsync(continueEmvTransactionBeginningEventArgs.TotalAmount, continueEmvTransactionBeginningEventArgs.OtherAmount).ConfigureAwait(false);
            GetEmvResponseWithTagsResponse emvResponse;

            // The PIN entry timeout bounds the wait, since the cardholder may be entering a PIN
            // during this step.
            emvResponse = await this.GetEmvResponseWithTagsAsync(new[] { Common.EmvResponseWithTagsType.AuthorizationRequest, Common.EmvResponseWithTagsType.AuthorizationConfirmation }, this.UserPinEntryTimeout, cardDataEntryMethod: CardDataEntryMethods.ContactIcc).ConfigureAwait(false);

            result.Tags = emvResponse.Tags;

            if (result.Tags.ContainsKey(EmvTag.TransactionPersonalIdentificationNumberData))
            {
                // The tag value is read as ASCII text: the first 16 characters are the KSN and the
                // rest is the PIN block, so a 32-character value gives a 16-character KSN and a
                // 16-character block.
                string pinData = result.Tags[EmvTag.TransactionPersonalIdentificationNumberData].ToAsciiString();
                string ksn = pinData.Substring(0, 16);
                string pinBlock = pinData.Substring(16);

                result.PinData = new PinData(pinBlock, ksn);
            }

            var requiredTags = this.FilterRequiredTags(continueEmvTransactionBeginningEventArgs.RequestedTags, result.Tags);

            var requiredEmvTags = new TlvCollection();

            try
            {
                requiredEmvTags = await this.GetRequiredEmvTagsAsync(requiredTags).ConfigureAwait(false);
            }
            catch (TimeoutException ex)
            {
                // For a tip forward with no card inserted, the timeout ends the call with the tags
                // and PIN data gathered so far; otherwise it is rethrown with only the original
                // message.
                if (continueEmvTransactionBeginningEventArgs.TransactionType == TransactionType.TipForward
                    && !await this.CheckIfACardIsInsertedAsync())
                {
                    return result;
                }

                throw new TimeoutException(ex.Message);
            }

            result.Tags.AddRange(requiredEmvTags);

            var offlineStatus = EmvUtility.CheckOfflineResult(result.Tags);

            if (offlineStatus == OfflineProcessingResult.NotCompleted)
            {
                // Saving state here lets the next call's restore step resume this transaction.
                await this.SaveStateAsync().ConfigureAwait(false);
            }
            else
            {
                await this.HandleSuspendedEMVFlowAsync(offlineStatus, continueEmvTransactionBeginningEventArgs).ConfigureAwait(false);

                if (continueEmvTransactionBeginningEventArgs.TransactionType == TransactionType.TipForward)
                {
                    // because a tip is forwarded in a second command, we need to set this flag
                    // to display the correct screens
                    this._isAuthorizationConfirmedReceived = true;
                    // The flag is set before the card is removed so the removal shows the screens
                    // for a confirmed authorization.
                    await this.RemoveCardAsync().ConfigureAwait(false);
                }

                await this.ClearStateAsync().ConfigureAwait(false);
            }

            // Only a completed offline result returns here; every other result goes on to the
            // completion check below.
            if (offlineStatus == OfflineProcessingResult.Completed)
            {
                bool isSignatureRequired = false;
                // The signature flag passed out is not read afterwards; only the returned CVM
                // decides whether a signature is captured.
                var currentCvm = EmvUtility.GetCvmPerformed(result.Tags, out isSignatureRequired, false);

                if (this.CvmPerformedIncludesSignature(currentCvm))
                {
                    await this.PopulateSignatureResult(result, getSignatureEntryBeginningEventArgs).ConfigureAwait(false);
                }

                return result;
            }

            if ((this.IsStandAloneQuickChip || continueEmvTransactionBeginningEventArgs.TransactionType == TransactionType.TipForward)
                && TransactionTypesThatRequireEMVCompletionForStandAloneQC.Contains(continueEmvTransactionBeginningEventArgs.TransactionType))
            {
                // Cloud tip forwards on devices that cannot do a full refund return without
                // resuming EMV.
                if (EnvironmentUtility.IsCloud()
                    && continueEmvTransactionBeginningEventArgs.TransactionType == TransactionType.TipForward
                    && !this.CanDoFullRefund)
                {
                    return result;
                }

                if (this.IsUppDevice())
                {
                    // UPP devices receive this tag data before the EMV flow is resumed.
                    await this.SetEmvTagDataToResumeEmvForUPP("R").ConfigureAwait(false);
                }

                await this.RestoreAndClearStateEmvFlow(true, continueEmvTransactionBeginningEventArgs.TransactionType);
            }

            return result;
        }
    }
}
