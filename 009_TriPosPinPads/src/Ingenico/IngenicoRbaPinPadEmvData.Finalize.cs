/*
 * Finishes a card transaction on an Ingenico RBA pin pad after the host has answered, and returns
 * the resulting EMV tags and signature data. The card entry method picks one of three paths.
 * Contact chip sends the authorization confirmation to the card, reads back the final tags and
 * derives the offline result. Contactless shows the prompt and checks the finalized track. Every
 * other method only collects a signature. A shared flag records whether a path already handled the
 * prompt, so the later online or offline display steps do not show it a second time; device state
 * is cleared at the end.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using TriPos.PinPads.Ingenico.EmvStatus;
using TriPos.PinPads.Common;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;

namespace TriPos.PinPads.Ingenico
{
    public partial class IngenicoRbaPinPad : PinPad
    {
        /// <summary>
        /// Returns a FinalizedTransactionData filled by whichever entry-method branch runs. It
        /// writes back into the passed event args: Approved is recomputed on the contact path, and
        /// Prompt is replaced for balance queries.
        /// </summary>
        public override async Task<FinalizedTransactionData> FinalizeTransactionAsync(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            FinalizedTransactionData finalizedTransactionData = new FinalizedTransactionData();
            // A null argument is replaced by default args with the Continue action, so every later
            // property read on it works.
            finalizeTransactionEventArgs = finalizeTransactionEventArgs ?? new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Continue);

            // Set to true once a branch has reached the point where it shows its own prompt. The
            // online and offline display blocks near the end test it, so the prompt is not shown
            // twice.
            bool offlineFinalizeTransaction = false;

            if (finalizeTransactionEventArgs.CardDataEntryMethod == CardDataEntryMethods.ContactIcc)
            {
                try
                {
                    // Status is read before any EMV command, so a pulled card stops finalization
                    // before anything is sent to the card.
                    var ingenicoEmvStatus = await GetIngenicoEmvStatus.TryGetEmvStatus(true, Transport).ConfigureAwait(continueOnCapturedContext: false);

                    // Either status field reading "R" is treated as a removed card. This
                    // PinPadException is rethrown unchanged by the catch below.
                    if (ingenicoEmvStatus.ChipCardInsertionStatus.Equals("R") || ingenicoEmvStatus.PrematureCardRemoval.Equals("R"))
                    {
                        throw new PinPadException(TransactionFlowStatus.CardRemoved, ErrorMessages.CardRemoved);
                    }

                    // The order matters: restore device state, set the resume tag data, send the
                    // confirmation, then read its response. The response read waits at most
                    // NonUserInputTimeout.
                    await RestoreStateAsync().ConfigureAwait(continueOnCapturedContext: false);

                    await SetEmvTagDataToResumeEmvForUPP("R").ConfigureAwait(continueOnCapturedContext: false);

                    await SendEmvAuthorizationConfirmationAsync(finalizeTransactionEventArgs.ResponseTags, finalizeTransactionEventArgs.ProcessedOnline, finalizeTransactionEventArgs.Approved, finalizeTransactionEventArgs.CardDataEntryMethod).ConfigureAwait(continueOnCapturedContext: false);

                    // Only the AuthorizationConfirmation response type is requested, and
                    // TransactionType.Sale is passed whatever the real transaction type is.
                    var getEmvResponseWithTagsResponse = await GetEmvResponseWithTagsAsync(new[] { EmvResponseWithTagsType.AuthorizationConfirmation }, NonUserInputTimeout, CardDataEntryMethods.ContactIcc, false, TransactionType.Sale).ConfigureAwait(continueOnCapturedContext: false);

                    finalizedTransactionData.Tags = getEmvResponseWithTagsResponse.Tags;

                    // For an approved online refund that carries an authorisation response code,
                    // CryptogramInformationData is overwritten with the single byte 0x40 before
                    // the offline result is derived.
                    if (finalizeTransactionEventArgs.TransactionType == TransactionType.Refund
                        && !finalizeTransactionEventArgs.IsOfflineTransaction
                        && finalizeTransactionEventArgs.Approved
                        && finalizedTransactionData.Tags.ContainsKey(EmvTag.AuthorisationResponseCode))
                    {
                        finalizedTransactionData.Tags[EmvTag.CryptogramInformationData] = new byte[] { 0x40 };
                    }

                    // This condition tests TransactionType.Credit, not Refund. It also requires
                    // that the code equals NoReasonToDecline before the same 0x40 override is
                    // applied.
                    bool isMasterCardRefundWithIssuerAuthenticationData = finalizeTransactionEventArgs.TransactionType == TransactionType.Credit
                        && !finalizeTransactionEventArgs.IsOfflineTransaction
                        && finalizeTransactionEventArgs.Approved
                        && finalizedTransactionData.Tags.ContainsKey(EmvTag.AuthorisationResponseCode);

                    if (isMasterCardRefundWithIssuerAuthenticationData
                        && finalizedTransactionData.Tags[EmvTag.AuthorisationResponseCode].ToAsciiString() == NoReasonToDecline)
                    {
                        finalizedTransactionData.Tags[EmvTag.CryptogramInformationData] = new byte[] { 0x40 };
                    }

                    // Computed after both overrides above, so a replaced CryptogramInformationData
                    // changes what CheckOfflineResult returns.
                    OfflineProcessingResult offlineResult = EmvUtility.CheckOfflineResult(finalizedTransactionData.Tags);

                    // For a certificate refresh with no payment, when RejectOfflineApproval is set
                    // and the host did not approve, an offline Approval is forced to Decline. This
                    // in turn makes the Approved flag below false.
                    if (finalizeTransactionEventArgs.TransactionType == TransactionType.ForceCardCertificateRefreshNoPayment
                        && finalizeTransactionEventArgs.RejectOfflineApproval && !finalizeTransactionEventArgs.Approved
                        && offlineResult == OfflineProcessingResult.Approval)
                    {
                        offlineResult = OfflineProcessingResult.Decline;
                        var message = "REJECTED_OFFLINE_APPROVAL: The transaction was declined offline";
                        Log.Info(message);
                    }

                    // Called before Approved is recomputed, so it still sees the host's original
                    // Approved value.
                    await HandleSuspendedEMVFlowAsync(offlineResult, finalizeTransactionEventArgs).ConfigureAwait(continueOnCapturedContext: false);

                    // reversing the Approved = true (set to false) when 'approved' flag returned as 'true'
                    // for ForceCardCertificateRefreshNoPayment transaction when the offline result is not Approval,
                    // else assign 'approved' matches the Finalized message approved flag
                    finalizeTransactionEventArgs.Approved = (finalizeTransactionEventArgs.Approved || finalizeTransactionEventArgs.TransactionType == TransactionType.ForceCardCertificateRefreshNoPayment)
                                                                && offlineResult == OfflineProcessingResult.Approval
                                                                || finalizeTransactionEventArgs.IsOfflineTransaction;

                    if (!finalizeTransactionEventArgs.IsPreReadTransaction)
                    {
                        if (finalizeTransactionEventArgs.TransactionType == TransactionType.BalanceQuery)
                        {
                            // Uses the recomputed Approved flag, so a card decline after host
                            // approval shows the failed balance message.
                            PinPadPromptMessagesLocalized localizedMessages = new PinPadPromptMessagesLocalized(CultureInfo);
                            finalizeTransactionEventArgs.Prompt = finalizeTransactionEventArgs.Approved ? localizedMessages.BalanceQuerySuccessful : localizedMessages.BalanceQueryFailed;
                        }

                        // DeclinePrompt is chosen only when the card did not approve offline and
                        // the transaction is not an offline one. Otherwise the normal Prompt is
                        // shown.
                        var prompt = (offlineResult != OfflineProcessingResult.Approval && !(finalizeTransactionEventArgs?.IsOfflineTransaction ?? false)
                            ? finalizeTransactionEventArgs.DeclinePrompt
                            : finalizeTransactionEventArgs.Prompt);

                        await ingenicoPinPadDisplay.DisplayTextAsync(prompt, RequestGuid);
                        await ingenicoPinPadDisplay.DelayDisplay();
                    }

                    // Set even for pre-read transactions, which showed nothing. The later offline
                    // display block is then skipped for every contact transaction that reaches
                    // this line.
                    offlineFinalizeTransaction = true;

                    // Signature capture depends on the recomputed Approved flag, so a
                    // card-declined transaction never asks for a signature.
                    if (finalizeTransactionEventArgs.Approved && finalizeTransactionEventArgs.GetSignature)
                    {
                        await PopulateSignatureResult(finalizedTransactionData, getSignatureEntryBeginningEventArgs).ConfigureAwait(continueOnCapturedContext: false);
                    }

                    // The Ingenico issuer script results key is cast to EmvTag. The dictionary is
                    // passed to PopulateIssuerScriptResults only when that key is present.
                    if (finalizedTransactionData.Tags.ContainsKey((EmvTag)IngenicoIssuerScriptResults))
                    {
                        IngenicoRbaPinPad.PopulateIssuerScriptResults(finalizedTransactionData.Tags);
                    }
                }
                catch (Exception exception)
                {
                    // Only a cancel request and a timeout are turned into a generic error. Any
                    // other PinPadException, such as the card removed, is rethrown as it is.
                    if (exception is PinPadException pinPadException)
                    {
                        // A cancel request is logged and replaced by a generic error
                        // PinPadException. Card-removed and other statuses fall through to the
                        // rethrow below.
                        if (pinPadException.Status == TransactionFlowStatus.CancelRequested)
                        {
                            Log.Error("Error finalizing transaction with Ingenico", exception, RequestGuid);

                            throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with Ingenico");
                        }

                        throw;
                    }
                    else if (exception is TimeoutException)
                    {
                        Log.Error("Error finalizing transaction with Ingenico", exception, RequestGuid);

                        throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with Ingenico");
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else if (finalizeTransactionEventArgs.CardDataEntryMethod == CardDataEntryMethods.ContactlessIcc)
            {
                try
                {
                    // When the args mark an EMV authorization confirmation, this branch does
                    // nothing. offlineFinalizeTransaction stays false, so the display blocks below
                    // may still show the prompt.
                    if (!finalizeTransactionEventArgs.IsEmvAuthorizationConfirmation)
                    {
                        if (!finalizeTransactionEventArgs.IsPreReadTransaction)
                        {
                            if (finalizeTransactionEventArgs.TransactionType == TransactionType.BalanceQuery)
                            {
                                PinPadPromptMessagesLocalized localizedMessages = new PinPadPromptMessagesLocalized(CultureInfo);
                                finalizeTransactionEventArgs.Prompt = finalizeTransactionEventArgs.Approved ? localizedMessages.BalanceQuerySuccessful : localizedMessages.BalanceQueryFailed;
                            }

                            // On this path the prompt is shown before RestoreStateAsync and the
                            // track check, not after them.
                            await ingenicoPinPadDisplay.DisplayTextAsync(finalizeTransactionEventArgs.Prompt, RequestGuid);
                            await ingenicoPinPadDisplay.DelayDisplay();
                        }

                        offlineFinalizeTransaction = true;

                        await RestoreStateAsync();

                        // Fills finalizedTransactionData from the contactless result and is handed
                        // the signature args as well.
                        await CheckContactlessFinalizedTrack(finalizeTransactionEventArgs, getSignatureEntryBeginningEventArgs, finalizedTransactionData).ConfigureAwait(continueOnCapturedContext: false);

                        // The resume tag data ("J" here, "R" on the contact path) is sent only on
                        // UPP devices, and not for pre-read transactions.
                        if (IsUppDevice() && !finalizeTransactionEventArgs.IsPreReadTransaction)
                        {
                            await SetEmvTagDataToResumeEmvForUPP("J").ConfigureAwait(continueOnCapturedContext: false);
                        }
                    }
                }
                catch (Exception exception)
                {
                    if (exception is PinPadException pinPadException)
                    {
                        if (pinPadException.Status == TransactionFlowStatus.CancelRequested)
                        {
                            Log.Error("Error finalizing transaction with Ingenico", exception, RequestGuid);

                            throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with Ingenico");
                        }

                    }
                    else if (exception is TimeoutException)
                    {
                        Log.Error("Error finalizing transaction with Ingenico", exception, RequestGuid);

                        throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with Ingenico");
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else
            {
                // Swiped, keyed and any other entry methods do work here only when the transaction
                // is approved and a signature is wanted. Otherwise all display is left to the
                // blocks below.
                if (finalizeTransactionEventArgs.Approved && finalizeTransactionEventArgs.GetSignature)
                {
                    // A device without signature capture records
                    // SignatureRequiredNotSupportedByPinPad rather than failing.
                    if (CanDoSignatureEntry)
                    {
                        try
                        {
                            if (!finalizeTransactionEventArgs.IsPreReadTransaction)
                            {
                                await ingenicoPinPadDisplay.DisplayTextAsync(finalizeTransactionEventArgs.Prompt, RequestGuid);
                                await ingenicoPinPadDisplay.DelayDisplay();
                            }

                            offlineFinalizeTransaction = true;

                            // Set before the call, so even a cancelled or failed capture counts as
                            // having handled the prompt.
                            finalizedTransactionData.Signature = await GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs).ConfigureAwait(continueOnCapturedContext: false);

                            // Unsuccessful signature data will result in null.
                            if (finalizedTransactionData.Signature != null)
                            {
                                finalizedTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
                            }
                        }
                        catch (PinPadException exception)
                        {
                            // A cardholder cancel is recorded as a status and not rethrown, so
                            // finalization continues and returns normally.
                            if (exception.Status == TransactionFlowStatus.SignatureEntryCancelled)
                            {
                                finalizedTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;

                                Log.Debug("Cardholder cancelled getting the signature", RequestGuid);
                            }
                            else if (exception.Status == TransactionFlowStatus.CancelRequested)
                            {
                                Log.Error("Error finalizing transaction with Ingenico", exception, RequestGuid);

                                throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with Ingenico");
                            }
                            else
                            {
                                throw;
                            }
                        }
                        catch (Exception exception)
                        {
                            if (exception is TimeoutException)
                            {
                                // Unlike the other paths, a timeout here resets the device and is
                                // reported with the Timeout error code instead of the generic
                                // error.
                                Log.Error("Timeout finalizing transaction with Ingenico", exception, RequestGuid);

                                await ResetAsync().ConfigureAwait(continueOnCapturedContext: false);

                                throw new PinPadException(PinPadErrorCode.Timeout, "Timeout finalizing transaction with Ingenico");
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    else
                    {
                        finalizedTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
                    }
                }
            }

            // This block and the offline one below show the prompt for paths that did not already
            // handle it. Contact chip is excluded here because its branch manages its own display.
            if (!finalizeTransactionEventArgs.IsOfflineTransaction)
            {
                if (finalizeTransactionEventArgs.CardDataEntryMethod != CardDataEntryMethods.ContactIcc)
                {
                    try
                    {
                        // For example, an online swipe with no signature leaves
                        // offlineFinalizeTransaction false, so the prompt is shown here.
                        if (!offlineFinalizeTransaction && !finalizeTransactionEventArgs.IsPreReadTransaction)
                        {
                            await ingenicoPinPadDisplay.DisplayTextAsync(finalizeTransactionEventArgs.Prompt, RequestGuid).ConfigureAwait(continueOnCapturedContext: false);
                            await ingenicoPinPadDisplay.DelayDisplay();
                        }

                        if (!finalizeTransactionEventArgs.IsPreReadTransaction)
                        {
                            // Online non-contact transactions reset the device after the prompt.
                            // Pre-read transactions skip the reset.
                            await ResetAsync().ConfigureAwait(continueOnCapturedContext: false);
                        }
                    }
                    catch (Exception exception)
                    {
                        if (exception is PinPadException pinPadException)
                        {
                            if (pinPadException.Status == TransactionFlowStatus.CancelRequested)
                            {
                                Log.Error("Error finalizing transaction with Ingenico", exception, RequestGuid);

                                throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with Ingenico");
                            }
                        }
                        else if (exception is TimeoutException)
                        {
                            Log.Error("Error finalizing transaction with Ingenico", exception, RequestGuid);

                            throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with Ingenico");
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            else if (!offlineFinalizeTransaction && !finalizeTransactionEventArgs.IsPreReadTransaction)
            {
                try
                {
                    await ingenicoPinPadDisplay.DisplayTextAsync(finalizeTransactionEventArgs.Prompt, RequestGuid);
                    await ingenicoPinPadDisplay.DelayDisplay();
                }
                catch (Exception exception)
                {
                    if (exception is PinPadException pinPadException)
                    {
                        if (pinPadException.Status == TransactionFlowStatus.CancelRequested)
                        {
                            Log.Error("Error finalizing transaction with Ingenico", exception, RequestGuid);

                            throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with Ingenico");
                        }
                    }
                    else if (exception is TimeoutException)
                    {
                        Log.Error("Error finalizing transaction with Ingenico", exception, RequestGuid);

                        throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with Ingenico");
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Contact chip transactions keep their state unless WaitForCardToBeRemoved is set; all
            // other entry methods always clear it before returning.
            if (finalizeTransactionEventArgs.CardDataEntryMethod != CardDataEntryMethods.ContactIcc || WaitForCardToBeRemoved)
            {
               await ClearStateAsync().ConfigureAwait(continueOnCapturedContext: false);
            }

            // Returns the collected data even when a signature was cancelled or not supported; the
            // outcome is carried in SignatureStatusCodeDto.
            return finalizedTransactionData;
        }
    }
}
