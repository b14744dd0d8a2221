/*
 * Finishes an EMV chip transaction after the host has answered, and turns failures that follow an
 * online approval into queued host messages. PostHostProcessingAsync picks a path from the
 * transaction type and QuickChip state, usually passes the host reply to the PIN pad through
 * FinishTransactionAsync, then reads the card's second decision from the returned tags.
 * PostHostProcessingPreReadAsync does the same for pre-read cards. The approve, decline,
 * missing-tags and finalize-exception helpers write to hostResponse.LogMessages and queue a force,
 * reversal or update. After a reversal attempt they rewrite the host response as a decline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// An EMV flow for any type of transaction
    /// </summary>
    internal abstract partial class EmvTransactionFlow
    {
        /// <summary>
        /// Determines what to do after the host processing is complete.
        /// </summary>
        /// <param name="hostResponse">The host response.</param>
        /// <returns>The offline processing result.</returns>
        public override async Task<OfflineProcessingResult> PostHostProcessingAsync(IHostResponse hostResponse)
        {
            Log.Debug("EMV post host processing", TransactionData);

            // Both guards throw with FailedDeviceToHostConnection. A missing transaction or host
            // reply is therefore reported as a device-to-host failure instead of failing later on
            // a null reference.
            if (TransactionData == null)
            {
                throw new TransactionFlowException("EMV post host processing, transaction data is null", TransactionFlowStatus.FailedDeviceToHostConnection);
            }

            if (hostResponse == null)
            {
                throw new TransactionFlowException("EMV post host processing, host response is null", TransactionFlowStatus.FailedDeviceToHostConnection);
            }

            // Only the last branch below assigns this from the card's tags or sets it to
            // PinPadDeviceExceptionAfterHostResponse. Every other path returns None, unless a PIN
            // pad exception ends its finalize step.
            var returnValue = OfflineProcessingResult.None;
            // Both flags are false when CustomFlow is null. isStandAloneQuickChip is the PIN pad
            // flag that the pre-host phase sets. Further down it decides whether the device state
            // is restored and whether the card is removed.
            var isQuickChip = TransactionData.CustomFlow != null && TransactionData.CustomFlow.IsQuickChip;
            var isStandAloneQuickChip = TransactionData.CustomFlow != null && TransactionData.CustomFlow.LaneContext.PinPad.IsStandAloneQuickChip;

            // The helpers called below, such as PostHostProcessingCardApprove,
            // PostHostProcessingMissingTags and PostHostProcessingFinalizeExceptionAsync, call Add
            // on this list without a null check, so the list must exist before any branch runs.
            if (hostResponse.LogMessages == null)
            {
                hostResponse.LogMessages = new List<string>();
            }

            // Sale, CardSale, Authorization and Refund restore and clear the device's EMV state
            // with the host decision before any prompt or finalize step. Stand-alone QuickChip
            // skips this restore.
            if (TransactionTypesThatRequireProcessingThroughDevice.Contains(TransactionData.TransactionType)
                    && !isStandAloneQuickChip)
            {
                await LaneContext.PinPad.RestoreAndClearStateEmvFlow(hostResponse.IsApproved, TransactionData.TransactionType, TransactionData.EntryMode).ConfigureAwait(false);
            }

            // Token is not one of the post-host types. This branch is therefore tested first, or a
            // QuickChip token request would fall into the "does not require post host processing"
            // branch below.
            if (TransactionData.TransactionType == TransactionType.Token // add token transaction have no SignatureData and signatureCode should be NoSignature only
                && TransactionData.CustomFlow != null 
                && TransactionData.CustomFlow.IsQuickChip)
            {
                // returnValue is still None here, so this reduces to a host decline. When the
                // decline also carries the Declined status, the token path ends without a PIN pad
                // call: the signature is cleared, the status is marked as cancelled by cardholder,
                // and None is returned. A decline with any other status still goes on to finalize.
                if (returnValue == OfflineProcessingResult.Declined || !hostResponse.IsApproved)
                {
                    if (returnValue != OfflineProcessingResult.Approved)
                    {
                        if (hostResponse.StatusCode == TransactionFlowStatus.Declined)
                        {
                            TransactionData.SignatureData = null;  // NoSignatureOnFile needs no Signature
                            TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                            return returnValue;
                        }
                    }
                }

                // FinishTransactionAsync absorbs every PinPadException except one with
                // PinPadReturnedFailureState. This catch therefore sees a failure-state
                // PinPadException, a PinPadDriverException, or an exception of an unrelated type.
                FinalizedTransactionData finalizedTransactionData;
                try
                {
                    finalizedTransactionData = await FinishTransactionAsync(hostResponse).ConfigureAwait(false);

                    Log.Info($"TransactionUpdateRequired: {hostResponse.TransactionUpdateRequired}", TransactionData);
                }
                catch (Exception e)
                {
                    // A PIN pad failure after the host answered is logged, reversed if the host
                    // approved, and followed by card removal. The caller gets
                    // PinPadDeviceExceptionAfterHostResponse; every other exception type
                    // propagates unchanged.
                    if (e is PinPadDriverException || e is PinPadException)
                    {
                        await PostHostProcessingFinalizeExceptionAsync(hostResponse, e).ConfigureAwait(false);

                        return OfflineProcessingResult.PinPadDeviceExceptionAfterHostResponse;
                    }

                    throw;
                }

                // While a signature is still required, the signature captured during finalize and
                // its status replace the values on TransactionData, so a signature the pad
                // collected is kept.
                if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired())
                {
                    TransactionData.SignatureData = finalizedTransactionData.Signature;
                    TransactionData.SignatureStatusCodeDto = finalizedTransactionData.SignatureStatusCodeDto;
                }

                if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired())
                {
                    TransactionData.SignatureData = finalizedTransactionData.Signature;
                    TransactionData.SignatureStatusCodeDto = finalizedTransactionData.SignatureStatusCodeDto;
                }

                // A host decline that reached finalize, for example one with a status other than
                // Declined, ends with the signature status set to cancelled by cardholder,
                // whatever finalize returned.
                if (returnValue == OfflineProcessingResult.Declined || !hostResponse.IsApproved)
                {
                    if (returnValue != OfflineProcessingResult.Approved)
                    {
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                    }
                }
            }
            else if (!TransactionTypesThatRequirePostHostProcessing.Contains(TransactionData.TransactionType))
            {
                // Types outside Sale, CardSale and Authorization never send the host reply to the
                // card. Refund and the payment-account types are examples. The step is logged to
                // both the info and certification logs and recorded on the host response below.
                string msg = string.Format("Transaction type '{0}' does not require EMV post host processing.", TransactionData.TransactionType);
                Log.Info(msg, TransactionData);
                Log.Certification(msg);

                // For a non-QuickChip custom flow or a stand-alone QuickChip, the pad shows the
                // prompt from GetPinPadPromptMessage through DisplayTimedMessageAsync with a
                // duration of 1000, then collects a signature if one is needed. With no custom
                // flow, or with plain QuickChip, nothing is shown or requested, and the method
                // falls through to the token check and card removal.
                if ((TransactionData.CustomFlow != null && !TransactionData.CustomFlow.IsQuickChip) || isStandAloneQuickChip)
                {
                    await PinPadHelper.DisplayTimedMessageAsync(GetPinPadPromptMessage(TransactionData.TransactionType, hostResponse.IsApproved), false, LaneContext, 1000).ConfigureAwait(false);
                    hostResponse.LogMessages.Add(msg);
                    // GetSignatureData asks the pad only for an approved response whose status
                    // requires a signature. A host decline sets the status to cancelled by
                    // cardholder.
                    await GetSignatureData(hostResponse).ConfigureAwait(false);
                }
            }
            else if (TransactionData.CustomFlow != null && TransactionData.CustomFlow.IsQuickChip && TransactionData.CustomFlow.IsOfflineTransaction)
            {
                // An offline QuickChip transaction skips finalize entirely. It only logs the step
                // and collects a signature through GetSignatureData.
                string msg = "QuickChip offline transaction does not require EMV post host processing.";
                Log.Info(msg, TransactionData);
                Log.Certification(msg);
                hostResponse.LogMessages.Add(msg);
                await GetSignatureData(hostResponse).ConfigureAwait(false);
            }
            else if (TransactionData.CustomFlow != null && TransactionData.CustomFlow.IsQuickChip
                && (returnValue == OfflineProcessingResult.Declined || !hostResponse.IsApproved)
                && returnValue != OfflineProcessingResult.Approved
                && hostResponse.StatusCode == TransactionFlowStatus.Declined)
            {
                // With returnValue still None, this branch needs a host decline carrying the
                // Declined status. The localized declined prompt is shown and None is returned,
                // which skips the token check and card removal at the end of the method.
                TransactionData.SignatureData = null;  // NoSignatureOnFile needs no Signature
                TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                PinPadPromptMessagesLocalized qcPrompts = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo);
                await PinPadHelper.DisplayTimedMessageAsync(hostResponse.IsApproved ? qcPrompts.Approved : qcPrompts.Declined, false, LaneContext, 1000).ConfigureAwait(false);
                return returnValue;
            }
            else
            {
                // This is the full finalize path for Sale, CardSale and Authorization. The host
                // reply goes to the card, the card's tags come back, and the card's own decision
                // is compared with the host's.
                FinalizedTransactionData finalizedTransactionData;
                try
                {
                    finalizedTransactionData = await FinishTransactionAsync(hostResponse).ConfigureAwait(false);

                    Log.Info($"TransactionUpdateRequired: {hostResponse.TransactionUpdateRequired}", TransactionData);
                }
                catch (Exception e)
                {
                    if (e is PinPadDriverException || e is PinPadException)
                    {
                        await PostHostProcessingFinalizeExceptionAsync(hostResponse, e).ConfigureAwait(false);

                        return OfflineProcessingResult.PinPadDeviceExceptionAfterHostResponse;
                    }

                    throw;
                }

                // QuickChip and stand-alone QuickChip stop here after copying a required
                // signature. No tags are merged, the card decision is not read and the card is not
                // removed. The token failure is logged in this branch because the shared check at
                // the end of the method is skipped.
                if ((TransactionData.CustomFlow != null && TransactionData.CustomFlow.IsQuickChip) || isStandAloneQuickChip)
                {
                    // if quickchip: finalizedTransactionData is already done with the amount, etc., so we can't do anything and
                    // we are done once return returnValue.
                    if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired())
                    {
                        TransactionData.SignatureData = finalizedTransactionData.Signature;
                        TransactionData.SignatureStatusCodeDto = finalizedTransactionData.SignatureStatusCodeDto;
                    }

                    if (hostResponse.TokenProvider != null && hostResponse.TokenId == null)
                    {
                        Log.Error("Token could not be created.", TransactionData);
                    }

                    return returnValue;
                }

                // Offline transactions keep the tags already on the card data. Only an online
                // finalize writes new ones through MergeEmvTags, and the certification logger and
                // CheckOfflineResult below read the merged data.
                if (!IsOfflineTransaction)
                {
                    MergeEmvTags(finalizedTransactionData.Tags);
                }

                if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired())
                {
                    TransactionData.SignatureData = finalizedTransactionData.Signature;
                    TransactionData.SignatureStatusCodeDto = finalizedTransactionData.SignatureStatusCodeDto;
                }

                EmvCertificationTagsLogger.LogEmvTagsForCertification(CardData);

                // Empty or missing finalize tags leave the card's decision unknown and go to the
                // else branch. Example: tags giving Approved after a host-declined Sale pass
                // through RejectOfflineApprovalAsync, and if still Approved the card-approve
                // handler queues a force. Tags giving Declined after a host approval queue a
                // reversal.
                if (finalizedTransactionData.Tags != null && finalizedTransactionData.Tags.Count > 0)
                {
                    returnValue = EmvUtility.CheckOfflineResult(finalizedTransactionData.Tags);

                    // Only a host decline lets RejectOfflineApprovalAsync change the card's
                    // result. After a host approval, the card result is used exactly as read.
                    if (!hostResponse.IsApproved)
                    {
                        returnValue = await RejectOfflineApprovalAsync(TransactionData, returnValue); // Declining Tokenized Debit Transactions if there is a dress back from Host - Apply PIN
                    }

                    if (!IsOfflineTransaction)
                    {
                        // Approved and Declined are the only results handled. Any other result
                        // leaves the host response as it is and queues nothing.
                        switch (returnValue)
                        {
                            case OfflineProcessingResult.Approved:
                                PostHostProcessingCardApprove(hostResponse, finalizedTransactionData.Tags);
                                break;
                            case OfflineProcessingResult.Declined:
                                PostHostProcessingCardDecline(hostResponse);
                                break;
                        }
                    }
                    else
                    {
                        // For an offline transaction the card result is dropped and None is
                        // returned, so no force, reversal or transaction update is queued from
                        // here.
                        returnValue = OfflineProcessingResult.None;
                    }
                }
                else
                {
                    // Missing tags mean the card's second decision is unknown. An online approval
                    // is reversed, and the caller gets PinPadDeviceExceptionAfterHostResponse.
                    PostHostProcessingMissingTags(hostResponse);
                    returnValue = OfflineProcessingResult.PinPadDeviceExceptionAfterHostResponse;
                }

                // This runs after the signature copy above. A transaction declined by the card or
                // by the host therefore ends with the status cancelled by cardholder, even when
                // finalize returned a signature.
                if (returnValue == OfflineProcessingResult.Declined || !hostResponse.IsApproved)
                {
                    if (returnValue != OfflineProcessingResult.Approved)
                    {
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                    }
                }
            }

            //Token creation and Update
            if (hostResponse.TokenProvider != null && hostResponse.TokenId == null)
            {
                // A token provider with no token id back from the host is only logged. The result
                // and the host response are not changed.
                Log.Error("Token could not be created.", TransactionData);
            }

            // Offline transactions on unattended lanes return here, without removing the card or
            // resetting the pad.
            if (IsOfflineTransaction && LaneContext.Config.PinPad.IsUnattended)
            {
                return returnValue;
            }

            // Plain QuickChip that is not stand-alone leaves the card where it is. RemoveCardAsync
            // is asked to reset the pad only for online transactions.
            if ((!isQuickChip && !isStandAloneQuickChip) || (isStandAloneQuickChip && TransactionData.TransactionType != TransactionType.Token)) // Token remove the card after the Get Signature 203, call RemoveCardAsync here in all other cases
            {
                await RemoveCardAsync(!IsOfflineTransaction).ConfigureAwait(false);
            }

            return returnValue;
        }

        /// <summary>
        /// Determines what to do after the host processing of a pre-read transaction is complete.
        /// </summary>
        /// <param name="hostResponse">The host response.</param>
        /// <returns>The offline processing result.</returns>
        public override async Task<OfflineProcessingResult> PostHostProcessingPreReadAsync(IHostResponse hostResponse)
        {
            Log.Debug("EMV post host pre-read processing", TransactionData);

            if (TransactionData == null)
            {
                throw new TransactionFlowException("EMV pre-read post host processing, transaction data is null", TransactionFlowStatus.FailedDeviceToHostConnection);
            }

            if (hostResponse == null)
            {
                throw new TransactionFlowException("EMV pre-read post host processing, host response is null", TransactionFlowStatus.FailedDeviceToHostConnection);
            }

            // Stays None when the type skips post-host work. Otherwise it is set from the card's
            // tags, or to PinPadDeviceExceptionAfterHostResponse on a PIN pad error or missing
            // tags.
            var returnValue = OfflineProcessingResult.None;

            if (hostResponse.LogMessages == null)
            {
                hostResponse.LogMessages = new List<string>();
            }

            // Unlike the main flow, the device state is restored for every device type here,
            // stand-alone QuickChip included.
            if (TransactionTypesThatRequireProcessingThroughDevice.Contains(TransactionData.TransactionType))
            {
                await LaneContext.PinPad.RestoreAndClearStateEmvFlow(hostResponse.IsApproved, TransactionData.TransactionType, TransactionData.EntryMode);
            }

            string certMsg;
            // Types outside the post-host set are logged at info level and nothing is sent to the
            // card. The unattended signature rule at the end still applies to them.
            if (!TransactionTypesThatRequirePostHostProcessing.Contains(TransactionData.TransactionType))
            {
                certMsg = string.Format("Transaction type '{0}' does not require EMV pre-read post host processing.", TransactionData.TransactionType);
                LogHostError(hostResponse, certMsg, certMsg, certMsg, true);
            }
            else
            {
                FinalizedTransactionData finalizedTransactionData;
                try
                {
                    // The finalize runs with IsOfflineTransaction forced to true. The saved value
                    // is put back only after FinishPreReadTransactionAsync returns without an
                    // exception.
                    var currentIsOfflineTransaction = IsOfflineTransaction;
                    IsOfflineTransaction = true;

                    finalizedTransactionData = await FinishPreReadTransactionAsync(hostResponse);
                    // From here on the response counts as approved. PostHostProcessingCardApprove
                    // therefore queues no force, and the unattended signature rule at the end can
                    // apply.
                    hostResponse.IsApproved = true;
                    IsOfflineTransaction = currentIsOfflineTransaction;

                    Log.Info($"TransactionUpdateRequired: {hostResponse.TransactionUpdateRequired}", TransactionData);
                }
                catch (Exception e)
                {
                    // Only PIN pad exceptions become an error result. The error log gets the
                    // exception message, the host response gets a fixed text, and the caller gets
                    // PinPadDeviceExceptionAfterHostResponse with no reversal queued.
                    if (!(e is PinPadDriverException) && !(e is PinPadException))
                    {
                        throw;
                    }

                    certMsg = "[GENAC2 -> Error] Error finishing EMV pre-read transaction. Exception: " + e.Message;
                    var hostRespMsg = "An error occurred while completing EMV pre-read transaction";
                    LogHostError(hostResponse, certMsg, hostRespMsg, certMsg);
                    returnValue = OfflineProcessingResult.PinPadDeviceExceptionAfterHostResponse;
                    return returnValue;
                }

                // The pre-read tags are always merged. While IsPreRead is set, MergeEmvTags keeps
                // existing values and only adds new tags.
                MergeEmvTags(finalizedTransactionData.Tags);

                EmvCertificationTagsLogger.LogEmvTagsForCertification(CardData);

                if (finalizedTransactionData.Tags != null && finalizedTransactionData.Tags.Count > 0)
                {
                    // The card decision is used as read, without RejectOfflineApprovalAsync.
                    // Because IsApproved is already true, an Approved result queues no force but
                    // can still queue a transaction update when the host asked for one.
                    returnValue = EmvUtility.CheckOfflineResult(finalizedTransactionData.Tags);

                    switch (returnValue)
                    {
                        case OfflineProcessingResult.Approved:
                            PostHostProcessingCardApprove(hostResponse, finalizedTransactionData.Tags);
                            break;
                        case OfflineProcessingResult.Declined:
                            certMsg = "[GENAC2 -> Declined by card after online approval] EMV transaction declined by card after online processing.";
                            var hostRespMsg = "EMV transaction declined by card after online processing";
                            var logMsg = $"EMV transaction declined by card after online processing {TransactionData}";
                            // No reversal is queued: the pre-read host response is built locally, so the
                            // host holds no approval to reverse.
                            LogHostError(hostResponse, certMsg, hostRespMsg, logMsg, true);
                            break;
                    }
                }
                else
                {
                    // Missing tags are logged at error level and no reversal is queued, unlike the
                    // main flow's PostHostProcessingMissingTags.
                    certMsg = "An error occurred while completing EMV pre-read transaction, tags are missing or empty";
                    LogHostError(hostResponse, certMsg, certMsg, certMsg);
                    returnValue = OfflineProcessingResult.PinPadDeviceExceptionAfterHostResponse;
                }

                // IsApproved was set to true after a successful finalize, so in practice only a
                // card decline sets the status to cancelled by cardholder here.
                if (returnValue == OfflineProcessingResult.Declined || !hostResponse.IsApproved)
                {
                    if (returnValue != OfflineProcessingResult.Approved)
                    {
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                    }
                }
            }

            // This runs after the decline handling. On an unattended lane, an approved transaction
            // of a listed type therefore ends with SignatureRequired, even if the step above set
            // another status.
            if (hostResponse.IsApproved &&
                TransactionData.Lane.Config.PinPad.IsUnattended &&
                TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains(TransactionData.TransactionType))
            {
                TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
            }

            return returnValue;
        }

        /// <summary>
        /// Sets the post host response for error after online approval.
        /// </summary>
        /// <param name="hostResponse">The host response.</param>
        private void SetPostHostResponseForErrorAfterOnlineApproval(IHostResponse hostResponse)
        {
            // The host identifiers and messages are cleared, and the approved amount is set to the
            // zero HostApprovedAmount constant, so the response reads as a decline with nothing
            // approved. Callers run this in a finally block, after QueueReversal has read the
            // transaction id and amount.
            hostResponse.ExpressResponseCode = null;
            hostResponse.ExpressResponseMessage = null;
            hostResponse.HostApprovalNumber = null;
            hostResponse.HostApprovedAmount = HostApprovedAmount;
            hostResponse.HostRawResponse = null;
            hostResponse.HostResponseCode = null;
            hostResponse.HostResponseMessage = null;
            hostResponse.HostTransactionId = null;
            hostResponse.StatusCode = TransactionFlowStatus.Declined;
            hostResponse.TriPosHostResponseCode = TriPosHostResponseCode.Unknown;
        }

        /// <summary>
        /// Sets the post host response for decline after online approval.
        /// </summary>
        /// <param name="hostResponse">The host response.</param>
        private void SetPostHostResponseForDeclineAfterOnlineApproval(IHostResponse hostResponse)
        {
            // Same field changes as after an error: the host identifiers are cleared, the amount
            // is zeroed and the status is Declined. It runs in the card-decline handler's finally
            // block, after the reversal has been built.
            hostResponse.ExpressResponseCode = null;
            hostResponse.ExpressResponseMessage = null;
            hostResponse.HostApprovalNumber = null;
            hostResponse.HostApprovedAmount = HostApprovedAmount;
            hostResponse.HostRawResponse = null;
            hostResponse.HostResponseCode = null;
            hostResponse.HostResponseMessage = null;
            hostResponse.HostTransactionId = null;
            hostResponse.StatusCode = TransactionFlowStatus.Declined;
            hostResponse.TriPosHostResponseCode = TriPosHostResponseCode.Unknown;
        }

        /// <summary>
        /// Logs this exception and put together a request to reverse this transaction if necessary.
        /// </summary>
        /// <param name="hostResponse"> host response</param>
        /// <param name="exception">exception thrown</param>
        /// <returns>Task</returns>
        protected async Task PostHostProcessingFinalizeExceptionAsync(IHostResponse hostResponse, System.Exception exception)
        {
            // The exception message goes to the certification and error logs. The host response
            // gets only a fixed text without exception details.
            string msg = "[GENAC2 -> Error] Error finishing EMV transaction. Exception: " + exception.Message;

            Log.Certification(msg);
            Log.Error(msg, TransactionData);

            hostResponse.LogMessages.Add("An error occurred while completing EMV transaction");

            // Only an online approval needs undoing. After a host decline the reversal is skipped
            // and only the card removal below runs.
            if (hostResponse.IsApproved)
            {
                try
                {
                    // The transaction was approved online, so attempt to put together a request the reverse the online approval in the event of finish amount failure
                    hostResponse.LogMessages.Add("The transaction was approved online but an error occurred in finalizing the transaction");
                    Log.Info("The transaction was approved online but an error occurred in finalizing the transaction", TransactionData);

                    // QueueReversal reads HostTransactionId and HostApprovedAmount, so it must run
                    // before the finally block clears them. The catch below also prints
                    // HostTransactionId, and that still works because finally runs after catch.
                    QueueReversal(hostResponse);
                    hostResponse.LogMessages.Add("A request to reverse the online approval has been queued");
                    Log.Certification("A request to reverse the online approval has been queued");
                    Log.Info("A request to reverse the online approval has been queued", TransactionData);
                }
                catch (Exception f)
                {
                    Log.Error("An error occured queueing the reversal", f, TransactionData);
                    hostResponse.LogMessages.Add("An error occured queueing the reversal");
                    hostResponse.LogMessages.Add("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed");
                    string message = "An error occured queueing the reversal: The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed";
                    Log.Warn(message, TransactionData);
                    Log.Certification(message);
                }
                finally
                {
                    // Runs whether or not the reversal was queued. After a finalize failure, the
                    // caller of an approved transaction therefore always gets a declined response
                    // with the host identifiers removed.
                    SetPostHostResponseForErrorAfterOnlineApproval(hostResponse);
                }
            }

            // Card removal with reset requested runs for every exception passed in, whether or not
            // the host approved.
            await RemoveCardAsync(true).ConfigureAwait(false);
        }

        /// <summary>
        /// Logs this card's decline and put together a request to reverse the transaction if necessary.
        /// </summary>
        /// <param name="hostResponse">the host response.</param>
        protected void PostHostProcessingCardDecline(IHostResponse hostResponse)
        {
            Log.Certification("[GENAC2 -> Declined by card after online approval] EMV transaction declined by card after online processing. A reversal has been queued.");
            hostResponse.LogMessages.Add("EMV transaction declined by card after online processing");
            Log.Info("EMV transaction declined by card after online processing", TransactionData);

            // A reversal is needed only when the host approved. When the host and the card both
            // declined, this method only logs.
            if (hostResponse.IsApproved)
            {
                try
                {
                    // The transaction was approved online but declined by card after online processing, so we want to void out
                    // the host transaction since its not valid
                    hostResponse.LogMessages.Add("The transaction was approved online but declined by card after online processing");
                    Log.Info("The transaction was approved online but declined by card after online processing", TransactionData);

                    // A failure to build or save the reversal is caught and logged with the host
                    // transaction id. The response is still rewritten as declined in finally.
                    QueueReversal(hostResponse);
                    hostResponse.LogMessages.Add("A request to reverse the online approval has been queued");
                    Log.Info("A request to reverse the online approval has been queued", TransactionData);
                }
                catch (Exception e)
                {
                    hostResponse.LogMessages.Add("An error occured queueing the reversal");
                    Log.Error("An error occured queueing the reversal", e, TransactionData);

                    hostResponse.LogMessages.Add("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed");
                    Log.Warn("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed", TransactionData);
                }
                finally
                {
                    SetPostHostResponseForDeclineAfterOnlineApproval(hostResponse);
                }
            }
        }

        /// <summary>
        /// Logs the card's approval and put together a request to force the transaction if necessary.
        /// Put together the data to update the transaction if scripts result are present
        /// </summary>
        /// <param name="hostResponse">the host response.</param>
        /// <param name="tags">returned card tags</param>
        protected void PostHostProcessingCardApprove(IHostResponse hostResponse, TlvCollection tags)
        {
            var message = "EMV transaction approved by card after online processing";
            Log.Certification("[GENAC2 -> Approved by card after online approval] " + message + ".");
            hostResponse.LogMessages.Add(message);
            Log.Info(message, TransactionData);

            // When the host declined and the card approved, only a Sale queues a force that posts
            // the card's approval to the host. For any other type the host decline stands and is
            // only logged.
            if (!hostResponse.IsApproved)
            {
                string msg;
                if (TransactionData.TransactionType == TransactionType.Sale)
                {
                    // The transaction was declined online and approved by card after online processing, so we want to force the transaction
                    QueueForce();
                    msg = "The transaction was declined online or failed to be processed online but was approved by the card after online attempt, so a request to force the online approval has been queued";
                }
                else
                {
                    msg = "The transaction was declined online or failed to be processed online and the transaction type does not allow the card decision to override it.";
                }
                hostResponse.LogMessages.Add(msg);
                Log.Info(msg, TransactionData);
            }

            // Issuer script results are sent back only when the host asked for an update and the
            // card returned the IssuerScriptResults tag. This runs whether or not the host
            // approved.
            if (hostResponse.TransactionUpdateRequired && HasIssuerScriptsResult(tags))
            {
                // The host requires a transaction update and the form issuer scripts result is present, so put together the request to do so
                QueueTransactionUpdate(hostResponse, tags);
            }
        }

        /// <summary>
        /// Logs the missing tags and put together a request to reverse the transaction if necessary.
        /// </summary>
        /// <param name="hostResponse">the host response.</param>
        protected void PostHostProcessingMissingTags(IHostResponse hostResponse)
        {
            var message = "An error occurred while completing EMV transaction, tags are missing or empty";
            Log.Certification(message);
            hostResponse.LogMessages.Add(message);
            Log.Error(message, TransactionData);

            // Same reversal pattern as the finalize-exception handler: the reversal is attempted
            // only after a host approval, and the response is rewritten as declined in finally.
            if (hostResponse.IsApproved)
            {
                try
                {
                    // The transaction was approved online, so attempt to put together a request the reverse the online approval
                    // in the event of post host processing failure
                    hostResponse.LogMessages.Add("The transaction was approved online but an error occurred in post host processing");
                    Log.Info("The transaction was approved online but an error occurred in post host processing", TransactionData);

                    // The reversal copies the host transaction id and approved amount before the
                    // finally block clears them.
                    QueueReversal(hostResponse);
                    hostResponse.LogMessages.Add("A request to reverse the online approval has been queued");
                    Log.Info("A request to reverse the online approval has been queued", TransactionData);
                }
                catch (Exception e)
                {
                    hostResponse.LogMessages.Add("An error occured queueing the reversal");
                    Log.Error("An error occured queueing the reversal", e, TransactionData);

                    hostResponse.LogMessages.Add("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed");
                    Log.Warn("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed", TransactionData);
                }
                finally
                {
                    SetPostHostResponseForErrorAfterOnlineApproval(hostResponse);
                }
            }
        }

        /// <summary>
        /// Token-account types get the account-created or account-updated texts, and every other
        /// type gets approved or declined, all in the pad's culture. Example: UpdateToken after a
        /// host decline gives PaymentAccountUpdateFailed.
        /// </summary>
        protected string GetPinPadPromptMessage(TransactionType transactionType, bool isApprovedByHost)
        {
            var pinPadString = string.Empty;
            PinPadPromptMessagesLocalized prompts = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo);
            switch (transactionType)
            {
                case TransactionType.AddToken:
                    pinPadString = isApprovedByHost ? prompts.PaymentAccountCreated : prompts.PaymentAccountCreationFailed;
                    break;
                case TransactionType.UpdateToken:
                    pinPadString = isApprovedByHost ? prompts.PaymentAccountUpdated : prompts.PaymentAccountUpdateFailed;
                    break;
                default:
                    pinPadString = isApprovedByHost ? prompts.Approved : prompts.Declined;
                    break;
            }

            return pinPadString;
        }
    }
}
