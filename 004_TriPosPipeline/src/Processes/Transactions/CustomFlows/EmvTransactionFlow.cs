/*
 * Holds the state and device steps shared by the EMV pre-host and post-host phases: the cashback
 * decision, the two finalize calls, signature setup, and queued reversals, forces and transaction
 * updates. The finalize calls pass the host reply to the PIN pad and return the card's tags and
 * signature. Card tags live on the ContactIccCardData in CardData and grow through MergeEmvTags,
 * so each step reads what earlier steps merged. GetCvmPerformed sets the cvmPerformed field and
 * InitializeSignatureStatus reads it, so the CVM must be worked out first. Queued messages go
 * through the channel publisher, keyed by RequestId.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Express;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Signature;
using TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// An EMV flow for any type of transaction
    /// </summary>
    internal abstract partial class EmvTransactionFlow : CustomTransactionFlow
    {
        /// <summary>
        /// Publishes the queued reversals, forces and updates. When none is injected, the
        /// resolver's publisher is used.
        /// </summary>
        private readonly IChannelMessagePublisher _channelMessagePublisher;
        // The Cardholder Verification Method which was performed on a Contact ICC Card Entry.
        private CvmPerformed cvmPerformed;
        /// <summary>
        /// Built from TransactionData in the constructor. Both finalize methods use it to get the
        /// tags sent to the pad.
        /// </summary>
        private readonly PostHostProcessingTagsCollector _postHostProcessingTagsCollector;

        /// <summary>
        /// The amount written into a host response when an online approval is voided locally after
        /// a card decline or a finalize error.
        /// </summary>
        private const decimal HostApprovedAmount = 0.00M;

        /// <summary>
        /// Each phase checks membership before doing EMV work, so a type missing from a set skips
        /// that phase.
        /// </summary>
        private static readonly TransactionType[] TransactionTypesThatRequirePostHostProcessing = { TransactionType.Sale, TransactionType.CardSale, TransactionType.Authorization };
        /// <summary>
        /// Refund is here but not in the post-host set, so after a refund the device state is
        /// restored but the card never sees the host reply.
        /// </summary>
        protected static readonly TransactionType[] TransactionTypesThatRequireProcessingThroughDevice = { TransactionType.Sale, TransactionType.CardSale, TransactionType.Authorization, TransactionType.Refund };
        /// <summary>
        /// Includes the two payment-account types. They are not in the online set below, so the
        /// card's first decision can stop them.
        /// </summary>
        private static readonly TransactionType[] TransactionTypesThatRequirePreHostProcessing = { TransactionType.Sale, TransactionType.CardSale, TransactionType.Authorization, TransactionType.Refund, TransactionType.PaymentAccountCreate, TransactionType.PaymentAccountUpdate };
        private static readonly TransactionType[] TransactionTypesThatRequireOnlineProcessing = { TransactionType.Sale, TransactionType.CardSale, TransactionType.Authorization, TransactionType.Refund };
        /// <summary>
        /// Refund alone is forced online. The card's offline approval or decline is therefore never
        /// acted on during a refund's continue step.
        /// </summary>
        private static readonly TransactionType[] TransactionTypesThatRequireForceOnlineProcessing = { TransactionType.Refund };

        /// <summary>
        /// Initializes a new instance of the <see cref="EmvTransactionFlow" /> class.
        /// </summary>
        /// <param name="laneContext">The lane context.</param>
        /// <param name="host">The host.</param>
        /// <param name="transactionData">The transaction data.</param>
        /// <param name="cardData">The card data.</param>
        /// <param name="channelMessagePublisher">The channelMessagePublisher allows for dependency injection for tests</param>
        protected EmvTransactionFlow(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, IChannelMessagePublisher channelMessagePublisher = null)
            : base(laneContext, host, transactionData, cardData)
        {
            // Assigned before the tags collector is built, because the collector receives
            // TransactionData.
            TransactionData = transactionData;
            _channelMessagePublisher = channelMessagePublisher ?? HostContextResolver.GetMessagePublisher();
            _postHostProcessingTagsCollector = new PostHostProcessingTagsCollector(TransactionData);
        }

        /// <summary>
        /// The transaction data to be used in flow.
        /// </summary>
        protected readonly IEmvTransactionFlowDto TransactionData;

        /// <inheritdoc />
        public override async Task UserInteractAsync()
        {
            Log.Debug("Initiating user interaction for EMV", TransactionData);

            // No cashback step of any kind runs unless the transaction allows cashback.
            var cashbackAllowed = TransactionData.IsCashbackAllowed;
            if (!cashbackAllowed)
            {
                return;
            }

            var contactIccData = CardData as ContactIccCardData;

            // Determine cashback availability based on card brand
            cashbackAllowed = EmvUtility.IsInteracAid(contactIccData?.ApplicationIdentifier);
            // An Interac AID allows cashback at once. This check runs before the card type is
            // validated, and it receives a null AID when CardData is not contact ICC.
            if (cashbackAllowed)
            {
                await CheckCashback(TransactionData, cashbackAllowed).ConfigureAwait(false);
                return;
            }

            // Validate card data type
            if (contactIccData == null)
            {
                throw new TransactionFlowException("Card data is not ICC card data", TransactionFlowStatus.PinPadFailureStateOrCommandFailure);
            }

            // This is a non Interac Card so defer to common EMV rules
            if (!EmvUtility.IsDebitAid(contactIccData.ApplicationIdentifier) &&
                !EmvUtility.IsCashbackAllowedOnCreditAid(contactIccData.ApplicationIdentifier))
            {
                // A card whose AID is neither a debit AID nor a credit AID that allows cashback
                // gets no CheckCashback call at all, not even one with false.
                return;
            }

            var tags = new List<EmvTag>
            {
                EmvTag.ApplicationUsageControl,
                EmvTag.IssuerCountryCode,
                EmvTag.TerminalCountryCode,
            };

            // remove any tags we already have
            if (contactIccData.Tags != null)
            {
                // Walks backwards so that RemoveAt does not shift entries still to be visited.
                // Example: a card that already has IssuerCountryCode leaves
                // ApplicationUsageControl and TerminalCountryCode to request.
                for (var i = tags.Count - 1; i >= 0; i--)
                {
                    if (contactIccData.Tags.ContainsKey(tags[i]))
                    {
                        tags.RemoveAt(i);
                    }
                }
            }

            // ask for the tags we still need
            if (tags.Count > 0)
            {
                // GetRequiredEmvTagsAsync merges what the pad returns into this same card data, so
                // the checks below see the new tags.
                await GetRequiredEmvTagsAsync(tags.ToArray()).ConfigureAwait(false);
            }

            // Refresh based on recently inquired for card tags
            if (contactIccData.Tags == null)
            {
                Log.Info("ICC card data tags is null", TransactionData);
                Log.Certification("ICC card data tags is null");
            }
            else if (!contactIccData.Tags.ContainsKey(EmvTag.ApplicationUsageControl))
            {
                Log.Info("ICC card data tags does not contain application usuage control", TransactionData);
                Log.Certification("ICC card data tags does not contain application usuage control");
            }
            else
            {
                // Check for cashback availability based on the EMV application usage control tag
                cashbackAllowed = await CheckCashbackAllowedAsync(contactIccData.Tags);
            }

            // When the usage control tag is missing, cashbackAllowed still holds false from the
            // Interac test, so CheckCashback is called with false.
            await CheckCashback(TransactionData, cashbackAllowed).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public override async Task StandardUserInteractAsync()
        {
            Log.Debug("Initiating user interaction for EMV", TransactionData);

            // Fleet prompting runs first, before the cashback checks, and it runs even when
            // cashback is not allowed.
            await FleetPromptAsync(TransactionData).ConfigureAwait(false);

            var cashbackAllowed = TransactionData.IsCashbackAllowed;
            if (!cashbackAllowed)
            {
                return;
            }

            var contactIccData = CardData as ContactIccCardData;

            // Determine cashback availability based on card brand
            var isInteracAppIdentifier = false;
            isInteracAppIdentifier = EmvUtility.IsInteracAid(contactIccData?.ApplicationIdentifier);
            // Unlike UserInteractAsync, cashbackAllowed is not overwritten by the Interac test and
            // is still true here. An EBT cashback selection or an Interac AID goes straight to
            // StandardCheckCashback with true.
            if ((cashbackAllowed && TransactionData.EbtType == EbtTypeSelection.Cashback) || isInteracAppIdentifier)
            {
                await StandardCheckCashback(TransactionData, cashbackAllowed).ConfigureAwait(false);
                return;
            }

            // Validate card data type
            if (contactIccData == null)
            {
                throw new TransactionFlowException("Card data is not ICC card data", TransactionFlowStatus.PinPadFailureStateOrCommandFailure);
            }

            // This is a non Interac Card so defer to common EMV rules
            if (!EmvUtility.IsDebitAid(contactIccData.ApplicationIdentifier) &&
                !EmvUtility.IsCashbackAllowedOnCreditAid(contactIccData.ApplicationIdentifier))
            {
                return;
            }

            var tags = new List<EmvTag>
            {
                EmvTag.ApplicationUsageControl,
                EmvTag.IssuerCountryCode,
                EmvTag.TerminalCountryCode,
            };

            // remove any tags we already have
            if (contactIccData.Tags != null)
            {
                for (var i = tags.Count - 1; i >= 0; i--)
                {
                    if (contactIccData.Tags.ContainsKey(tags[i]))
                    {
                        tags.RemoveAt(i);
                    }
                }
            }

            // ask for the tags we still need
            if (tags.Count > 0)
            {
                await GetRequiredEmvTagsAsync(tags.ToArray()).ConfigureAwait(false);
            }

            // Refresh based on recently inquired for card tags
            if (contactIccData.Tags == null)
            {
                Log.Info("ICC card data tags is null", TransactionData);
                Log.Certification("ICC card data tags is null");
            }
            else if (!contactIccData.Tags.ContainsKey(EmvTag.ApplicationUsageControl))
            {
                Log.Info("ICC card data tags does not contain application usuage control", TransactionData);
                Log.Certification("ICC card data tags does not contain application usuage control");

                // Only attended Sales fall back to the common US debit AID test. Without the usage
                // control tag, any other case keeps the true value above. Example: an attended
                // Sale with a non-common AID passes false.
                if (TransactionData.TransactionType == TransactionType.Sale && !LaneContext.Config.PinPad.IsUnattended)
                {
                    // Non interac card is found that does not have ApplicationUsageControl. Check CommonDebitAid.
                    cashbackAllowed = EmvUtility.IsCommonUsDebitAid(contactIccData?.ApplicationIdentifier);
                    if (cashbackAllowed)
                    {
                        Log.Info("This card has US Common Debit AID, so allowing cashback", TransactionData);
                        Log.Certification("This card has US Common Debit AID, so allowing cashback");
                    }
                }
            }
            else
            {
                // Check for cashback availability based on the EMV application usage control tag
                cashbackAllowed = await CheckCashbackAllowedAsync(contactIccData.Tags);
            }

            await StandardCheckCashback(TransactionData, cashbackAllowed).ConfigureAwait(false);
        }

        /// <inheritdoc />
        internal override async Task<FinalizedTransactionData> FinishPreReadTransactionAsync(IHostResponse hostResponse)
        {
            TransactionData.ThrowIfArgIsNull("transactionData");
            hostResponse.ThrowIfArgIsNull(nameof(hostResponse));

            var returnValue = new FinalizedTransactionData
            {
                SignatureStatusCodeDto = TransactionData.SignatureStatusCodeDto
            };

            Log.Debug("Finalizing pre-read transaction", TransactionData);

            if (!string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage))
            {
                var logMsg = "Processor response message: " + hostResponse.HostResponseMessage;

                Log.Trace(logMsg, TransactionData);
                Log.Certification(logMsg);
            }

            // Tags are collected as for an online transaction, whatever IsOfflineTransaction
            // holds.
            TlvCollection responseTagsForPinPad = _postHostProcessingTagsCollector.GetPostHostProcessingTagsForPinPad(false, hostResponse);

            // When the host response code is not usable on a receipt,
            // ReplaceHostResponseCodeWithTag8AValueIfValid may take its value from the collected
            // tags.
            if (!HostResponseCodeChecker.IsHostResponseCodeValidForReceipt(hostResponse))
            {
                HostResponseCodeChecker.ReplaceHostResponseCodeWithTag8AValueIfValid(responseTagsForPinPad, hostResponse);
            }

            if (ApprovedExceptCashbackHandler.IsApprovedExceptCashback(hostResponse, responseTagsForPinPad))
            {
                ApprovedExceptCashbackHandler.HandleApprovedExceptCashback(hostResponse, TransactionData);
            }

            // The pre-read event asks for no signature and sends Approved as false. The caller
            // reads the card's answer from the returned tags.
            var finalizeTransactionBeginningEventArgs = GetFinalizeTransactionForPreReadEvent(responseTagsForPinPad, hostResponse);

            var getSignatureEntryBeginningEventArgs = GetSignatureEntryBeginningEvent(hostResponse);

            // For AnyEDC lanes the finalize will just fail
            try
            {
                if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired() && !LaneContext.PinPad.CanDoSignatureEntry)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                }

                // The lane status moves to card removal before the pad call. The enhanced status
                // uses the prompting value.
                LaneContext.LaneStatus = LaneContext.Config.Application.EnhancedLaneStatus ? LaneStatus.PromptingToRemoveCard : LaneStatus.RemovingCard;

                returnValue = await LaneContext.PinPad.FinalizeTransactionAsync(finalizeTransactionBeginningEventArgs, getSignatureEntryBeginningEventArgs).ConfigureAwait(false);

                returnValue.Tags[EmvTag.CryptogramInformationData] = new byte[] { 0x80 };
            }
            catch (PinPadException e)
            {
                // A failure-state error is rethrown so the caller can report it. Before that, an
                // approved unattended transaction of a listed type is marked SignatureRequired on
                // both objects.
                if (e.Status == TransactionFlowStatus.PinPadReturnedFailureState)
                {
                    if (hostResponse.IsApproved &&
                        TransactionData.Lane.Config.PinPad.IsUnattended &&
                        TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains(TransactionData.TransactionType))
                    {
                        returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
                    }

                    throw;
                }

                // Every other PinPadException is logged and swallowed. The caller gets a fresh
                // result with SignatureRequiredPinPadError and none of the pad's tags.
                returnValue = new FinalizedTransactionData
                {
                    SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError,
                };

                Log.Error(string.Format(ErrorMessages.DeviceConnectionLost, LaneContext.Config?.LaneId), e, TransactionData);
                // We don't want to throw the exception because then
                // we will attempt a reversal which will fail because the
                // pin pad was disconnected.
            }

            return returnValue;
        }

        /// <summary>
        /// Finished the transaction on host response
        /// </summary>
        /// <param name="hostResponse">Host Response</param>
        /// <returns>Results of the transaction finalization</returns>
        internal override async Task<FinalizedTransactionData> FinishTransactionAsync(IHostResponse hostResponse)
        {
            TransactionData.ThrowIfArgIsNull("transactionData");
            hostResponse.ThrowIfArgIsNull(nameof(hostResponse));

            var returnValue = new FinalizedTransactionData
            {
                SignatureStatusCodeDto = TransactionData.SignatureStatusCodeDto
            };

            Log.Debug("Finalizing transaction", TransactionData);

            if (!string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage))
            {
                string logMsg;
                logMsg = "Processor response message: " + hostResponse.HostResponseMessage;

                Log.Trace(logMsg, TransactionData);
                Log.Certification(logMsg);
            }

            // Unlike the pre-read finalize, tags are collected according to IsOfflineTransaction.
            TlvCollection responseTagsForPinPad = _postHostProcessingTagsCollector.GetPostHostProcessingTagsForPinPad(IsOfflineTransaction, hostResponse);

            if (!HostResponseCodeChecker.IsHostResponseCodeValidForReceipt(hostResponse))
            {
                HostResponseCodeChecker.ReplaceHostResponseCodeWithTag8AValueIfValid(responseTagsForPinPad, hostResponse);
            }

            if (ApprovedExceptCashbackHandler.IsApprovedExceptCashback(hostResponse, responseTagsForPinPad))
            {
                ApprovedExceptCashbackHandler.HandleApprovedExceptCashback(hostResponse, TransactionData);
            }

            // The event carries the host decision and whether a signature is needed.
            // RejectOfflineApproval is copied onto it before the pad call.
            var finalizeTransactionBeginningEventArgs = GetFinalizeTransactionEvent(responseTagsForPinPad, hostResponse);
            // Declining Tokenized Debit Transactions if there is a dress back from Host - Apply PIN
            finalizeTransactionBeginningEventArgs.RejectOfflineApproval = TransactionData.RejectOfflineApproval;

            var getSignatureEntryBeginningEventArgs = GetSignatureEntryBeginningEvent(hostResponse);

            // For AnyEDC lanes the finalize will just fail
            try
            {
                // Marked as a pad error up front when a signature is required but the pad cannot
                // capture one. The non-QuickChip branch reapplies this to the result the pad
                // returns.
                if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired() && !LaneContext.PinPad.CanDoSignatureEntry)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                }

                LaneContext.LaneStatus = LaneContext.Config.Application.EnhancedLaneStatus ? LaneStatus.PromptingToRemoveCard : LaneStatus.RemovingCard;

                // QuickChip
                if (LaneContext.PinPad.IsStandAloneQuickChip || LaneContext.QuickChipData != null && LaneContext.QuickChipData.QuickChip && LaneContext.QuickChipData.WaitingForAmount)
                {
                    // The QuickChip path never calls the pad's FinalizeTransactionAsync. It shows
                    // the approved or declined prompt, waits 2000 ms and collects a signature
                    // itself, with GotoIdle off for that signature request.
                    getSignatureEntryBeginningEventArgs.GotoIdle = false;
                    var qcFinalizedTransactionData = new FinalizedTransactionData();
                    if (finalizeTransactionBeginningEventArgs == null)
                    {
                        finalizeTransactionBeginningEventArgs = new FinalizeTransactionBeginningEventArgs(BeginningEventAction.DefaultEmvResponse);
                    }
                    // GetFinalizeTransactionEvent always sets CardDataEntryMethod to ContactIcc,
                    // so this branch runs whenever the event came from there.
                    if (finalizeTransactionBeginningEventArgs.CardDataEntryMethod == CardDataEntryMethods.ContactIcc)
                    {
                        var offlineResult = OfflineProcessingResult.Approved;

                        finalizeTransactionBeginningEventArgs.IsOfflineTransaction = true;
                        finalizeTransactionBeginningEventArgs.Approved = true;
                        finalizeTransactionBeginningEventArgs.Approved = offlineResult == OfflineProcessingResult.Approved || finalizeTransactionBeginningEventArgs.IsOfflineTransaction;
                        var prompts = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo);
                        await PinPadHelper.ShowPinPadMessageAsync(hostResponse.IsApproved ? prompts.Approved : prompts.Declined, LaneContext);
                        await Task.Delay(2000);

                        // sign
                        if (hostResponse.IsApproved && finalizeTransactionBeginningEventArgs.Approved && finalizeTransactionBeginningEventArgs.GetSignature)
                        {
                            // A signature is collected only after a host approval and only when
                            // the event asks for one. A pad without signature entry gets
                            // SignatureRequiredPinPadError, and a null signature leaves the status
                            // unset.
                            if (!LaneContext.PinPad.CanDoSignatureEntry)
                            {
                                qcFinalizedTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                            }
                            else
                            {
                                qcFinalizedTransactionData.Signature = await PinPadHelper.GetSignatureDataAsync(LaneContext, getSignatureEntryBeginningEventArgs ).ConfigureAwait(false);
                                if (qcFinalizedTransactionData.Signature != null)
                                    qcFinalizedTransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
                            } 
                        }
                    }
                    // Replaces the result built at the start of the method, so the QuickChip
                    // result carries only what was set in this branch.
                    returnValue = qcFinalizedTransactionData;
                }
                else
                {
                    returnValue = await LaneContext.PinPad.FinalizeTransactionAsync(finalizeTransactionBeginningEventArgs, getSignatureEntryBeginningEventArgs).ConfigureAwait(false);

                    if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired() && !LaneContext.PinPad.CanDoSignatureEntry)
                    {
                        returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                    }
                }

                // On an unattended lane, an approved event for a listed type ends with
                // SignatureRequired on both the result and TransactionData, replacing whatever
                // status the pad returned.
                if (finalizeTransactionBeginningEventArgs.Approved && TransactionData.Lane.Config.PinPad.IsUnattended && TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains(TransactionData.TransactionType))
                {
                    // 204-Signature not captured due to second tap.
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
                    TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
                }
            }
            catch (PinPadException e)
            {
                // Only PinPadReturnedFailureState is rethrown, and that makes
                // PostHostProcessingAsync queue a reversal of an online approval. Cancelled maps
                // to cancelled by cardholder; Timeout and every other status map to a pad error.
                // None of these are rethrown.
                if (e.Status == TransactionFlowStatus.PinPadReturnedFailureState)
                {
                    if (hostResponse.IsApproved &&
                        TransactionData.Lane.Config.PinPad.IsUnattended &&
                        TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains(TransactionData.TransactionType))
                    {
                        returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
                    }

                    throw;
                }

                if (e.Status == TransactionFlowStatus.Cancelled)
                {
                    returnValue = new FinalizedTransactionData
                    {
                        SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder,
                    };
                }
                else if (e.Status == TransactionFlowStatus.Timeout)
                {
                    returnValue = new FinalizedTransactionData
                    {
                        SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError,
                    };
                }
                else
                {
                    returnValue = new FinalizedTransactionData
                    {
                        SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError,
                    };
                }

                // All non-rethrown PIN pad errors are logged with the same message, whatever their
                // status.
                Log.Error(ErrorMessages.InvalidResponse, e, TransactionData);
            }

            return returnValue;
        }

        /// <summary>
        /// Sets and returns a event for when we finalize the transaction
        /// </summary>
        /// <param name="responseTags">The tags to be used in the finalize event</param>
        /// <param name="hostResponse">Host Response</param>
        /// <returns>Event for when to gather signature</returns>
        internal FinalizeTransactionBeginningEventArgs GetFinalizeTransactionForPreReadEvent(TlvCollection responseTags, IHostResponse hostResponse)
        {
            FinalizeTransactionBeginningEventArgs eventArgs = new FinalizeTransactionBeginningEventArgs(BeginningEventAction.DefaultEmvResponse)
            {
                GetSignature = false,
                Approved = false
            };
            eventArgs.CurrencyCode = LaneContext.Config.Transaction.CurrencyCode;
            // ProcessedOnline is false when the host connection failed or FailedToGoOnline is set.
            // IsOfflineTransaction is not part of this test, because the caller forces it to true.
            eventArgs.ProcessedOnline = hostResponse.StatusCode != TransactionFlowStatus.FailedDeviceToHostConnection && !FailedToGoOnline;
            eventArgs.ApprovalCode = hostResponse.HostApprovalNumber;
            eventArgs.CardDataEntryMethod = CardDataEntryMethods.ContactIcc;
            eventArgs.ResponseTags = responseTags;
            eventArgs.IsOfflineTransaction = IsOfflineTransaction;
            // The approval prompt is fixed text, while the decline prompt is localized in the
            // pad's culture.
            eventArgs.Prompt = "Pre-Read Successful";
            eventArgs.DeclinePrompt = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Declined;
            eventArgs.IsPreReadTransaction = LaneContext.QuickChipData != null && LaneContext.QuickChipData.PreRead;

            return eventArgs;
        }

        /// <summary>
        /// Sets and returns a event for when we finalize the transaction
        /// </summary>
        /// <param name="responseTags">The tags to be used in the finalize event</param>
        /// <param name="hostResponse">Host Response</param>
        /// <returns>Event for when to gather signature</returns>
        internal FinalizeTransactionBeginningEventArgs GetFinalizeTransactionEvent(TlvCollection responseTags, IHostResponse hostResponse)
        {
            // The pad is asked for a signature whenever the current status requires one, and it is
            // told the host's decision.
            FinalizeTransactionBeginningEventArgs eventArgs = new FinalizeTransactionBeginningEventArgs(BeginningEventAction.DefaultEmvResponse)
            {
                GetSignature = TransactionData.SignatureStatusCodeDto.SignatureIsRequired(),
                Approved = hostResponse.IsApproved
            };
            eventArgs.CurrencyCode = LaneContext.Config.Transaction.CurrencyCode;
            // Example: an online reply with a status other than FailedDeviceToHostConnection,
            // IsOfflineTransaction false and FailedToGoOnline false gives true. Any offline
            // transaction gives false.
            eventArgs.ProcessedOnline = hostResponse.StatusCode != TransactionFlowStatus.FailedDeviceToHostConnection && !IsOfflineTransaction && !FailedToGoOnline;
            eventArgs.ApprovalCode = hostResponse.HostApprovalNumber;
            eventArgs.CardDataEntryMethod = CardDataEntryMethods.ContactIcc;
            eventArgs.ResponseTags = responseTags;
            eventArgs.IsOfflineTransaction = IsOfflineTransaction;
            eventArgs.TransactionType = TransactionData.TransactionType;
            // The token-account types use the account-created or account-updated texts. All other
            // types use approved or declined, each in the pad's culture.
            switch (TransactionData.TransactionType)
            {
                case TransactionType.AddToken:
                    eventArgs.Prompt = hostResponse.IsApproved ? new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).PaymentAccountCreated : new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).PaymentAccountCreationFailed;
                    eventArgs.DeclinePrompt = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).PaymentAccountCreationFailed;
                    break;
                case TransactionType.UpdateToken:
                    eventArgs.Prompt = hostResponse.IsApproved ? new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).PaymentAccountUpdated : new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).PaymentAccountUpdateFailed;
                    eventArgs.DeclinePrompt = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).PaymentAccountUpdateFailed;
                    break;
                default:
                    eventArgs.Prompt = hostResponse.IsApproved ? new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Approved : new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Declined;
                    eventArgs.DeclinePrompt = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Declined;
                    break;
            }

            return eventArgs;
        }
        /// <summary>
        /// Sets and returns a event for when we finalize the transaction
        /// </summary>
        /// <param name="hostResponse">Host Response</param>
        /// <returns>Event for when to gather signature</returns>
        internal GetSignatureEntryBeginningEventArgs GetSignatureEntryBeginningEvent(IHostResponse hostResponse)
        {
            var eventArgs = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.DefaultEmvResponse)
            {
                Format = LaneContext.Config.Transaction.SignatureFormat
            };

            // A non-blank host response message replaces the localized signature prompt,
            // upper-cased with the invariant culture. For example, "Sign below" becomes "SIGN
            // BELOW".
            eventArgs.Prompt = !string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage) ?
                hostResponse.HostResponseMessage.ToUpper(CultureInfo.InvariantCulture) :
                new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Signature;

            return eventArgs;
        }

        /// <inheritdoc />
        public override void InitializeSignatureStatus()
        {
            Log.Debug("Initializing whether signature is required", TransactionData);

            if (TransactionData == null)
            {
                throw new TransactionFlowException("TransactionData is null.");
            }

            // The prompt depends on the cvmPerformed field, so GetCvmPerformed must already have
            // run for this card.
            var prompt = SignaturePromptFactory.GetPrompt(TransactionData, cvmPerformed);

            //Initializing a prompt that has been decorated to see if it has an amount associated to it. If so then we set
            //the values.
            var hasAmountPrompt = prompt as IHasAmountSignaturePrompt ??
                          (prompt as ISignaturePromptDecorator)?.WrappedPrompt as IHasAmountSignaturePrompt;
            // Only one layer of decoration is unwrapped. A prompt that takes an amount receives
            // the total and the credit sale threshold before its status is read.
            if (hasAmountPrompt != null)
            {
                hasAmountPrompt.TransactionAmount = TransactionData.TotalAmount;
                hasAmountPrompt.ThresholdAmount = TransactionData.CreditSaleSignatureThresholdAmount;
            }

            TransactionData.SignatureStatusCodeDto = prompt.GetStatus();
        }

        /// <summary>
        /// Gets the signature data from the host response
        /// </summary>
        /// <param name="hostResponse">Host Response</param>
        /// <returns />
        protected async Task GetSignatureData(IHostResponse hostResponse)
        {
            // The pad is asked only when a signature is required and the host approved. A host
            // decline sets cancelled by cardholder; an approval needing no signature leaves the
            // status as it is.
            if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired() && hostResponse.IsApproved)
            {
                if (!LaneContext.PinPad.CanDoSignatureEntry)
                {


                    // When the pad has no signature entry, the pad is not called. Unattended lanes
                    // record SignatureRequired and attended lanes record a pad error.
                    TransactionData.SignatureStatusCodeDto =
                        LaneContext.Config.PinPad.IsUnattended ? SignatureStatusCodeDto.SignatureRequired : SignatureStatusCodeDto.SignatureRequiredPinPadError;
                }
                else
                {
                    try
                    {
                        var getSignatureEntryBeginningEventArgs = GetSignatureEntryBeginningEvent(hostResponse);
                        // This will get the signature data from the pin pad
                        TransactionData.SignatureData = await LaneContext.PinPad.GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs).ConfigureAwait(false);
                        // A null signature from the pad leaves the status unchanged.
                        if (TransactionData.SignatureData != null)
                        {
                            TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
                        }
                    }
                    catch (PinPadException e) when (e.Status == TransactionFlowStatus.Cancelled)
                    {
                        // The filtered catches match Cancelled and Timeout before the unfiltered
                        // catch below, which rethrows every other PinPadException. A
                        // TimeoutException also maps to a pad error.
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                        Log.Debug("Cardholder cancelled getting the signature", TransactionData);
                    }
                    catch (PinPadException e) when (e.Status == TransactionFlowStatus.Timeout)
                    {
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                        Log.Debug("PIN pad timed out getting the signature", TransactionData);
                    }
                    catch (TimeoutException)
                    {
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                        Log.Debug("PIN pad timed out while getting the signature", TransactionData);
                    }
                    catch (PinPadException)
                    {
                        // for AnyEDC we want to if the pin pad fails the signature to leave the signature status code as is
                        // it is currently setup to set the signature to sign failed or sign on pin pad
                        // for AnyEDC we don't want to record SignatureStatusCodeDto.SignatureRequiredPinPadError
                        throw;
                    }
                }
            }
            else if (!hostResponse.IsApproved)
            {
                // A host decline is recorded as cancelled by cardholder, whatever the signature
                // status was.
                TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
            }
        }

        /// <summary>
        /// Get the Cardholder Verification Method which was performed on a Contact ICC Card Entry.
        /// </summary>
        /// <returns>the CVM Performed</returns>
        private CvmPerformed GetCvmPerformed()
        {
            // The last CVM Performed tag may not be present on some cards
            // we need to look at the second CVM byte which the cardholder verification method was performed
            // we need to look at the third CVM byte which list the cardholder verification method was attempted
            var cardData = CardData as ContactIccCardData;
            if (cardData == null)
            {
                throw new TransactionFlowException("Transaction card data is not contact ICC");
            }

            // Sets the field directly as well as returning it, so InitializeSignatureStatus sees
            // the new value even if a caller ignores the return. PinVerified comes from the same
            // tag read.
            this.cvmPerformed = EmvUtility.GetCvmPerformed(cardData.Tags, out var pinVerified);
            TransactionData.PinVerified = pinVerified;
            return cvmPerformed;
        }

        /// <summary>
        /// Check if the Contact ICC Card was approved offline or went online
        /// </summary>
        /// <returns>the offline processing result</returns>
        private OfflineProcessingResult CheckOfflineResult()
        {
            var cardData = CardData as ContactIccCardData;

            if (cardData == null)
            {
                throw new TransactionFlowException("Transaction card data is not contact ICC");
            }

            // Reads the tags already merged into CardData, so it must come after the continue
            // step's merge.
            return EmvUtility.CheckOfflineResult(cardData.Tags);
        }

        /// <summary>
        /// Gets a list of EMV Tags the host requires
        /// </summary>
        /// <param name="requiredTags">list of additional emv tags to request from PIN pad</param>
        /// <returns>Task</returns>
        private async Task GetRequiredEmvTagsAsync(EmvTag[] requiredTags = null)
        {
            // A null argument requests Host.RequiredEmvTags. The transaction type and entry mode
            // go with the request.
            GetRequiredEmvTagsBeginningEventArgs eventArgs = new GetRequiredEmvTagsBeginningEventArgs(BeginningEventAction.DefaultEmvResponse)
            {
                CurrencyCode = LaneContext.Config.Transaction.CurrencyCode,
                Prompt = string.Empty,
                TransactionType = TransactionData.TransactionType,
                RequestedTags = requiredTags ?? Host.RequiredEmvTags,
                TransactionDataEntryMode = TransactionData.EntryMode,

            };

            // request the tags from the pin pad
            var emvTags = await LaneContext.PinPad.GetRequiredEmvTagsAsync(eventArgs).ConfigureAwait(false);

            // save the tags locally into the transaction data object for use later
            MergeEmvTags(emvTags);
        }

        /// <summary>
        /// Merges the new emv tags into the existing emv tag collection
        /// </summary>
        /// <param name="tags">new emv tags to merge</param>
        protected void MergeEmvTags(TlvCollection tags)
        {
            var cardData = CardData as ContactIccCardData;
            if (cardData == null)
            {
                throw new TransactionFlowException("Transaction card data is not contact ICC");
            }

            // The collection is created before the null check on the input. After any call,
            // CardData therefore carries a non-null collection that later code indexes without
            // checking.
            if (cardData.Tags == null)
            {
                cardData.Tags = new TlvCollection();
            }

            if (tags == null)
            {
                Log.Debug("Merge EMV tags, tags is null", TransactionData);
                return;
            }
            
            // A new key is always added, even with an empty value. An existing key is overwritten
            // only by a non-empty value and only when IsPreRead is false. Example: existing X=01
            // with incoming X=02 and an empty Y gives X=02 and an empty Y; during pre-read it
            // gives X=01 and an empty Y.
            foreach (KeyValuePair<EmvTag, byte[]> tag in tags)
            {
                if (cardData.Tags.ContainsKey(tag.Key))
                {
                    if (tag.Value.Length != 0 && !IsPreRead)  // we aready know the value is "0" from pre-read, don't overlap with a new value from the pinpad's finalize response
                    {
                        cardData.Tags[tag.Key] = tag.Value;
                    }
                }
                else
                {
                    cardData.Tags.Add(tag.Key, tag.Value);
                }
            }
        }

        /// <summary>
        /// Put together the data to queue a reversal
        /// </summary>
        /// <param name="hostResponse">host response</param>
        private void QueueReversal(IHostResponse hostResponse)
        {
            // The amount and transaction id come from the host response, so this must run before
            // the callers' finally blocks clear them. The terminal environment code follows the
            // unattended setting.
            var reversal = new ReversalRequestDto
            {
                CardHolderPresentCode = TransactionData.CardHolderPresentCode,
                Configuration = new TransactionIdRequestConfigurationDto
                {
                    MarketCode = TransactionData.MarketCode,
                },
                PaymentType = TransactionData.PaymentType,
                ReferenceNumber = TransactionData.ReferenceNumber,
                ClerkNumber = TransactionData.ClerkNumber,
                ConvenienceFeeAmount = TransactionData.ConvenienceFeeAmount,
                ShiftId = TransactionData.ShiftId,
                TicketNumber = TransactionData.TicketNumber,
                TerminalId = TransactionData.Credentials.TerminalId,
                TransactionAmount = hostResponse.HostApprovedAmount,
                TransactionId = hostResponse.HostTransactionId,
                AccountToken = TransactionData.Credentials.AccountToken,
                AccountId = TransactionData.Credentials.AccountId,
                AcceptorId = TransactionData.Credentials.AcceptorId,
                ApplicationId = TransactionData.ApplicationSection.ApplicationId,
                ApplicationVersion = TransactionData.ApplicationSection.ApplicationVersion,
                ApplicationName = TransactionData.ApplicationSection.ApplicationName,
                TestMode = LaneContext.Config.Application.TestMode,
                RequestId = TransactionData.RequestId,
                LaneId = LaneContext.Config.LaneId,
                CardData = CardData,
                TerminalModel = LaneContext.PinPad.Model,
                TerminalSerialNumber = LaneContext.PinPad.SerialNumber,
                TerminalEMVKernelVersion = LaneContext.PinPad.EmvKernelVersion,
                PinPadCapability = new PinPadCapability(
                    LaneContext.PinPad.CanDoContactlessIccCardEntry,
                    LaneContext.PinPad.CanDoContactIccCardEntry,
                    LaneContext.PinPad.CanDoContactlessMsdCardEntry,
                    LaneContext.PinPad.CanDoSwipedCardEntry,
                    LaneContext.PinPad.CanDoKeyedCardEntry),
                TerminalEnvironmentCode = LaneContext.Config.PinPad.IsUnattended
                    ? TerminalEnvironmentCode.LocalUnattended.ToString()
                    : TerminalEnvironmentCode.LocalAttended.ToString(),
                TerminalType = LaneContext.Config.PinPad.TerminalType,
                EmvEnabled = true,
                AllowPartialApprovals = TransactionData.AllowPartialApprovals,
                DuplicateCheckDisable = !TransactionData.CheckForDuplicateTransactions
            };

            // RequestId must be a GUID string, because new Guid throws FormatException otherwise.
            // Every caller wraps this in a catch that logs that the transaction needs to be
            // reversed.
            _channelMessagePublisher.CreateAndSaveAutoPublishingMessage(reversal, new Guid(TransactionData.RequestId), Channel.PostReversalToHost);

            var message = $"Queued Reversal. Amount:[{reversal.TransactionAmount}] RequestId:[{reversal.RequestId}]";
            Log.Info(message, TransactionData);
            Log.Certification(message); // add to cert log
        }

        /// <summary>
        /// Put together the data to queue a force
        /// </summary>
        private void QueueForce()
        {
            // The force posts TotalAmount and the ApprovalNumber already on TransactionData, not
            // values from a host response.
            var force = new CardForceOfflineRequestDto
            {
                ClerkNumber = TransactionData.ClerkNumber,
                TotalAmount = TransactionData.TotalAmount,
                ReferenceNumber = TransactionData.ReferenceNumber,
                ShiftId = TransactionData.ShiftId,
                TicketNumber = TransactionData.TicketNumber,
                CardHolderPresentCode = TransactionData.CardHolderPresentCode,
                ApprovalNumber = TransactionData.ApprovalNumber,
                AccountToken = TransactionData.Credentials.AccountToken,
                AccountId = TransactionData.Credentials.AccountId,
                AcceptorId = TransactionData.Credentials.AcceptorId,
                ApplicationId = TransactionData.ApplicationSection.ApplicationId,
                ApplicationVersion = TransactionData.ApplicationSection.ApplicationVersion,
                ApplicationName = TransactionData.ApplicationSection.ApplicationName,
                TestMode = LaneContext.Config.Application.TestMode,
                TerminalId = TransactionData.Credentials.TerminalId,
                CardData = CardData,
                RequestId = TransactionData.RequestId,
                LaneId = LaneContext.Config.LaneId
            };

            // Uses the same RequestId GUID as reversals, on the force channel. Neither caller
            // catches errors here, so a failure to publish propagates.
            _channelMessagePublisher.CreateAndSaveAutoPublishingMessage(force, new Guid(TransactionData.RequestId), Channel.PostForceToHost);

            var message = $"Queued transaction as Force. Amount:[{force.TotalAmount}] RequestId:[{force.RequestId}]";
            Log.Info(message, TransactionData);
            Log.Certification(message); // add to cert log
        }

        /// <summary>
        /// Removes the card from the pin pad by accessing the pin pad driver
        /// make sure this is called after the resetting the pad and asking for signature
        /// </summary>
        protected async Task RemoveCardAsync(bool isReset)
        {
            if (LaneContext.Config.Application.EnhancedLaneStatus)
            {
                LaneContext.LaneStatus = LaneStatus.PromptingToRemoveCard;
            }

            try
            {
                // The pad is told to remove the card only while a card is detected. The reset
                // needs both isReset and the pad's WaitForCardToBeRemoved setting.
                if (await LaneContext.PinPad.IsCardInsertedAsync().ConfigureAwait(false))
                {
                    await LaneContext.PinPad.RemoveCardAsync().ConfigureAwait(false);
                }

                if (isReset && LaneContext.PinPad.WaitForCardToBeRemoved)
                {
                    await LaneContext.PinPad.ResetAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                // Every error from removal or reset is logged and swallowed, so this step never
                // fails the transaction.
                Log.Error("Error with PIN pad remove card or reset", e, TransactionData);
            }
        }

        /// <summary>
        /// Verify that the cardData has the correct pinpad serial number, insert if it doesn't.
        /// </summary>
        private void VerifyPinPadSerialNumber()
        {
            var serialNumber = LaneContext.PinPad.SerialNumber;
            // Keeps only the last eight characters: "SN1234567890" becomes "34567890". Shorter
            // serials are used whole.
            if (serialNumber?.Length > 8)
            {
                serialNumber = serialNumber.Substring(serialNumber.Length - 8);
            }
            var cardData = CardData as ContactIccCardData;
            if (cardData == null)
            {
                Log.Info("Transaction card data is not contact ICC", TransactionData);
                Log.Certification("Transaction card data is not contact ICC");
                throw new TransactionFlowException("Transaction card data is not contact ICC");
            }

            // The serial fills the tag only when it is absent, null or empty. A value the card
            // already supplied is kept.
            if (!cardData.Tags.ContainsKey(EmvTag.InterfaceDeviceSerialNumber))
            {
                cardData.Tags.Add(EmvTag.InterfaceDeviceSerialNumber, Encoding.ASCII.GetBytes(serialNumber));
            }
            else if (cardData.Tags[EmvTag.InterfaceDeviceSerialNumber] == null || cardData.Tags[EmvTag.InterfaceDeviceSerialNumber].Length == 0)
            {
                cardData.Tags[EmvTag.InterfaceDeviceSerialNumber] = Encoding.ASCII.GetBytes(serialNumber);
            }
        }

        /// <summary>
        /// Check to see if an IssuerScriptsResult exists
        /// </summary>
        /// <param name="tags">  EMV Tags</param>
        /// <returns>If IssuerScriptResult exists then true; else false;</returns>
        private bool HasIssuerScriptsResult(TlvCollection tags)
        {
            // Callers pass finalize tags already checked to be non-null and non-empty.
            return tags.ContainsKey(EmvTag.IssuerScriptResults);
        }

        /// <summary>
        /// Put together the data to queue a transaction update
        /// </summary>
        /// <param name="hostResponse"> host response</param>
        /// <param name="tags">EMV tags</param>
        private void QueueTransactionUpdate(IHostResponse hostResponse, TlvCollection tags)
        {
            // Only the issuer script results are sent, copied under the same key. The caller has
            // already checked that the key exists.
            var emvIssuerScriptResults = new TlvCollection
            {
                new KeyValuePair<EmvTag, byte[]>(EmvTag.IssuerScriptResults, tags[EmvTag.IssuerScriptResults])
            };

            var update = new TransactionUpdateRequestDto
            {
                AccountToken = TransactionData.Credentials.AccountToken,
                AccountId = TransactionData.Credentials.AccountId,
                AcceptorId = TransactionData.Credentials.AcceptorId,
                ApplicationId = TransactionData.ApplicationSection.ApplicationId,
                ApplicationVersion = TransactionData.ApplicationSection.ApplicationVersion,
                ApplicationName = TransactionData.ApplicationSection.ApplicationName,
                TestMode = LaneContext.Config.Application.TestMode,
                RequestId = TransactionData.RequestId.ToString(),
                TransactionId = hostResponse.HostTransactionId,
                IssuerScriptResults = emvIssuerScriptResults
            };

            // Published on the transaction update channel, keyed by the RequestId GUID. A
            // RequestId that is not a GUID throws to the caller.
            _channelMessagePublisher.CreateAndSaveAutoPublishingMessage(update, new Guid(TransactionData.RequestId), Channel.PostTransactionUpdateToHost);
            string strMessage = "Queued TransactionUpdate. TransactionId:[" + update.TransactionId + "] RequestId:[" + TransactionData.RequestId + "]";
            Log.Info(strMessage, TransactionData);
            Log.Certification(strMessage); // add to cert log
        }

        /// <summary>
        /// Writes one text to the certification log, one to the host response and one to the info
        /// or error log, so the three can differ. hostResponse.LogMessages must already exist.
        /// </summary>
        private void LogHostError(IHostResponse hostResponse, string certMsg, string hostRespMsg, string logMsg, bool info = false)
        {
            Log.Certification(certMsg);
            hostResponse.LogMessages.Add(hostRespMsg);
            if (info)
            {
                Log.Info(logMsg, TransactionData);
            }
            else
            {
                Log.Error(logMsg, TransactionData);
            }
        }

        private bool PinBypassed(byte[] terminalVerificationResults)
        {
            // Compared as a string, so only an exact "1" from GetEmvTagBit counts as a PIN bypass.
            var terminalVerificationResultBit = EmvUtility.GetEmvTagBit(terminalVerificationResults, 3, 4);
            if (terminalVerificationResultBit.Equals("1"))
            {
                //'byte3, bit4 PIN entry bypassed                               0 = False                               1 = True'
                return true;
            }

            return false;
        }
    }
}
