/*
 * Runs the chip-card (contact EMV) part of a payment across its three stages: before the host
 * call, during cardholder interaction, and after the host responds. Before the host call, the PIN
 * pad runs the EMV kernel and returns tags and PIN data, and the flow decides whether the card
 * settled the transaction offline. During interaction, the Application Usage Control byte and the
 * country codes decide whether cashback may be offered. After the host responds, the pad finalizes
 * the card with the host result, and any disagreement between card and host is queued to the host
 * as a reversal, a force or a transaction update through the channel publisher. State is shared
 * through the card's ContactIccCardData tag collection (merged at each pad call), the cvmPerformed
 * field and TransactionData's signature fields, so a pre-host method must run before post-host
 * processing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TriPos.Hosts;
using TriPos.Hosts.Common;
using TriPos.Hosts.Express;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Signature;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using EmvUtility = TriPos.Shared.Utilities.EmvUtility;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// Defines a payment flow
    /// </summary>
    internal abstract class EmvTransactionFlowOld : CustomTransactionFlow
    {
        #region private fields

        /// <summary>
        /// Defines the transaction types that require pre host processing
        /// </summary>
        private static readonly TransactionType[] TransactionTypesThatRequirePreHostProcessing =
            {
                TransactionType.Charge,
                TransactionType.Credit,
                TransactionType.PaymentAccountCreate,
                TransactionType.PaymentAccountUpdate
            };

        /// <summary>
        /// Defines the transaction types that require online processing
        /// </summary>
        private static readonly TransactionType[] TransactionTypesThatRequireOnlineProcessing = { TransactionType.Charge, TransactionType.Credit };

        /// <summary>
        /// Defines the transaction types that require post host processing
        /// </summary>
        private static readonly TransactionType[] TransactionTypesThatRequirePostHostProcessing =
            {
                TransactionType.Charge,
                TransactionType.PaymentAccountCreate,
                TransactionType.PaymentAccountUpdate
            };

        /// <summary>
        /// Publishes reversal, force and transaction-update requests onto host channels; these are
        /// queued messages, not direct host calls.
        /// </summary>
        private readonly IChannelMessagePublisher _channelMessagePublisher;
        /// <summary>
        /// Cardholder verification result, written by GetCvmPerformed during pre-host processing
        /// and read later by InitializeSignatureStatus and the debit-to-credit check; until then it
        /// holds the enum's default value.
        /// </summary>
        private CvmPerformed cvmPerformed;
        /// <summary>
        /// Builds the TLV set handed to the pin pad at finalization from the transaction data and
        /// host response; it is bound to TransactionData once in the constructor.
        /// </summary>
        private readonly EmvSpecificLogic.PostHostProcessingTagsCollector _postHostProcessingTagsCollector;
        #endregion

        //There is no "DEFINED" HostApprovedAmount in TriPos.Pinpads, since this amount is always zero
        //it is defined here, rather than add a Public constant to TriPos.Pinpads
        // ReSharper disable once InconsistentNaming
        private const decimal HostApprovedAmount = 0.00m;
        #region protected fields

        /// <summary>
        /// Gets the transaction data
        /// </summary>
        protected readonly IEmvTransactionFlowDto TransactionData;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the EmvTransactionFlow class
        /// </summary>
        /// <param name="laneContext">
        /// The lane context
        /// </param>
        /// <param name="host">
        /// The host being used to process authorizations
        /// </param>
        /// <param name="transactionData">
        /// The transaction data
        /// </param>
        /// <param name="cardData">
        /// The card data from the card
        /// </param>
        /// <param name="channelMessagePublisher">
        /// The channel message publisher
        /// </param>
        protected EmvTransactionFlowOld(ILaneContext laneContext, IHost host, IEmvTransactionFlowDto transactionData, CardData cardData, IChannelMessagePublisher channelMessagePublisher = null)
            : base(laneContext, host, transactionData, cardData)
        {
            // Assigned before the tag collector is built, because the collector is constructed
            // from this field.
            TransactionData = transactionData;
            // An injected publisher takes precedence; passing null falls back to the one resolved
            // from the host context.
            _channelMessagePublisher = channelMessagePublisher ?? HostContextResolver.GetMessagePublisher();
            _postHostProcessingTagsCollector = new EmvSpecificLogic.PostHostProcessingTagsCollector(TransactionData);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Method to complete EMV transaction after the host has responded and before the transaction has been finalized
        /// </summary>
        /// <param name="hostResponse">
        /// The pre-read host response
        /// </param>
        /// <returns>
        /// Returns an offline result to be used in the receipt
        /// </returns>
        public override async Task<OfflineProcessingResult> PostHostProcessingPreReadAsync(IHostResponse hostResponse)
        {
            // Post-host stage for the pre-read flow: the card is finalized as if offline, the
            // response is then marked approved, and the card's verdict from its final tags is
            // returned. Only pin pad exceptions are turned into an Error result; any other
            // exception propagates.
            Log.Debug("EMV post host pre-read processing", TransactionData);
            #region validation
            // Both inputs are checked up front because every later branch dereferences them; a
            // failure is raised as a TransactionFlowException with Unexpected status.
            if (TransactionData == null)
            {
                throw new TransactionFlowException("EMV pre-read post host processing, transaction data is null", TransactionFlowStatus.Unexpected);
            }

            if (hostResponse == null)
            {
                throw new TransactionFlowException("EMV pre-read post host processing, host response is null", TransactionFlowStatus.Unexpected);
            }
            #endregion

            // NotUsed is what callers get when this transaction type skips card finalization.
            OfflineProcessingResult returnValue = OfflineProcessingResult.NotUsed;

            // LogHostError and the reconciliation helpers append to this list, so it must exist
            // before any branch runs.
            if (hostResponse.LogMessages == null)
            {
                hostResponse.LogMessages = new List<string>();
            }

            // ReSharper disable once InvertIf
            if (!TransactionTypesThatRequirePostHostProcessing.Contains(TransactionData.TransactionType))
            {
                // Types outside the post-host list, such as Credit, are not finalized with the
                // card; the pad only shows the host outcome and a signature may be captured.
                var message = $"Transaction type '{TransactionData.TransactionType}' does not require EMV pre-read post host processing.";

                LogHostError(hostResponse, message, message, message, true);
                
                // The prompt follows hostResponse.IsApproved, so a host decline shows the
                // localized Declined text even though no card finalization occurs.
                await PinPadHelper.DisplayTimedMessageAsync(
                    hostResponse.IsApproved ? new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Approved : new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Declined,
                    false,
                    LaneContext);
                // Signature capture happens only after the outcome message, and only when a
                // signature is required and the host approved.
                await GetSignatureData(hostResponse);
            }
            else
            {
                FinalizedTransactionData finalizedData;

                try
                {
                    // IsOfflineTransaction is temporarily forced to true so the finalize event
                    // built inside FinishPreReadTransactionAsync reports an offline transaction;
                    // the saved value is put back once the call returns.
                    bool currentIsOfflineTransaction = IsOfflineTransaction;
                    IsOfflineTransaction = true;
                    finalizedData = await FinishPreReadTransactionAsync(hostResponse);
                    // The response is marked approved only after the pad finalization returns
                    // without throwing; an exception skips this line.
                    hostResponse.IsApproved = true;
                    IsOfflineTransaction=currentIsOfflineTransaction;
                    Log.Info($"TransactionUpdateRequired: {hostResponse.TransactionUpdateRequired}", TransactionData);
                }
                catch (Exception e)
                {
                    // Only the two pin pad exception types are caught here and turned into an
                    // Error result; any other exception is rethrown unchanged.
                    if (!(e is PinPadDriverException) && !(e is PinPadException))
                    {
                        throw;
                    }

                    string certMsg = "[GENAC2 -> Error] Error finishing EMV pre-read transaction. Exception: " +
                                     e.Message;
                    string hostRespMsg = "An error occurred while completing EMV pre-read transaction";
                    string logMsg = "[GENAC2 -> Error] Error finishing EMV pre-read transaction. Exception: " + e.Message;
                    LogHostError(hostResponse, certMsg, hostRespMsg, logMsg);
                    return OfflineProcessingResult.Error;
                }

                // Tags from finalization are merged into the card data so the certification logger
                // below and later steps see the final values.
                MergeEmvTags(finalizedData.Tags);

                
                // Signature image and status are copied from the pad result only when that result
                // says a signature is required; otherwise TransactionData keeps its earlier
                // values.
                if (finalizedData.SignatureStatusCodeDto.SignatureIsRequired())
                {
                    TransactionData.SignatureData = finalizedData.Signature;
                    TransactionData.SignatureStatusCodeDto = finalizedData.SignatureStatusCodeDto;
                }

                EmvSpecificLogic.EmvCertificationTagsLogger.LogEmvTagsForCertification(CardData);

                // ReSharper disable once InvertIf
                if (finalizedData.Tags != null && finalizedData.Tags.Count > 0)
                {
                    // The result is computed from the finalized tags, where
                    // FinishPreReadTransactionAsync has already overwritten the cryptogram
                    // information data tag.
                    returnValue = EmvUtility.CheckOfflineResult(finalizedData.Tags);

                    // Only the two user-responded outcomes trigger further work; any other value
                    // is returned as computed.
                    switch (returnValue)
                    {
                        // A card approval may queue a force when the host did not approve, and may
                        // queue a transaction update for issuer script results.
                        case OfflineProcessingResult.ApprovedUserResponded: 
                            PostHostProcessingCardApprove(hostResponse, finalizedData.Tags);
                            break;
                        case OfflineProcessingResult.RejectUserResponded:
                            {
                                // The card decline is logged at info level and RejectUserResponded
                                // is returned; the host response fields are left as they were.
                                string certMsg = "[GENAC2 -> Declined by card after online approval] EMV transaction declined by card after online processing. A reversal has been queued.";
                                string hostRespMsg = "EMV transaction declined by card after online processing";
                                string logMsg = $"EMV transaction declined by card after online processing {TransactionData}";
                                LogHostError(hostResponse, certMsg, hostRespMsg, logMsg, true);
                                break;
                            }
                    }
                }
                else
                {
                    // A null or empty tag set means the card result cannot be read, so the method
                    // reports Error.
                    string certMsg = "An error occurred while completing EMV pre-read transaction, tags are missing or empty";
                    LogHostError(hostResponse, certMsg, certMsg, certMsg);
                    returnValue = OfflineProcessingResult.Error;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Writes one event to three places: the certification log, the host response's LogMessages
        /// (which must already be non-null), and the normal log at info or error level depending on
        /// the flag.
        /// </summary>
        private void LogHostError(IHostResponse hostResponse, string certMsg, string hostRespMsg, string logMsg, bool info=false)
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

        /// <summary>
        /// Method to complete EMV transaction after the host has responded and before the transaction has been finalized
        /// </summary>
        /// <param name="hostResponse">
        /// The host response
        /// </param>
        /// <returns>
        /// Returns an offline result to be used in the receipt
        /// </returns>
        public override async Task<OfflineProcessingResult> PostHostProcessingAsync(IHostResponse hostResponse)
        {
            // Post-host stage for the normal flow: the card is finalized with the host decision,
            // the card's verdict is read from the returned tags and reconciled with the host, and
            // the card is removed. Queued reversals and forces make the final outcome agree when
            // card and host disagree.
            Log.Debug("EMV post host processing", TransactionData);

            #region validation
            if (TransactionData == null)
            {
                throw new TransactionFlowException("EMV post host processing, transaction data is null", TransactionFlowStatus.Unexpected);
            }

            if (hostResponse == null)
            {
                throw new TransactionFlowException("EMV post host processing, host response is null", TransactionFlowStatus.Unexpected);
            }
            #endregion

            // NotUsed is returned when finalization is skipped, and also for offline transactions
            // after finalization.
            OfflineProcessingResult returnValue = OfflineProcessingResult.NotUsed;

            // Reconciliation helpers append messages, so the list is created if the host response
            // arrived without one.
            if (hostResponse.LogMessages == null)
            {
                hostResponse.LogMessages = new List<string>();
            }

            // Offline QuickChip transactions skip finalization entirely and fall through to card
            // removal; because IsOfflineTransaction is true, the pad is not reset.
            if (IsOfflineTransaction && TransactionData.CustomFlow.IsQuickChip)
            {
                Log.Info("Transaction type offline QuickChip transactions does not require EMV post host processing.", TransactionData);
                Log.Certification("Transaction type offline QuickChip transactions does not require EMV post host processing.");

            }
            // ReSharper disable once InvertIf
            else if (!TransactionTypesThatRequirePostHostProcessing.Contains(TransactionData.TransactionType))
            {
                // A type outside the post-host list only shows the host outcome and may capture a
                // signature; the same text is also added to the response's log messages.
                string logMessage = $"Transaction type '{TransactionData.TransactionType}' does not require EMV post host processing.";
                Log.Info(logMessage, TransactionData);
                Log.Certification(logMessage);

                await PinPadHelper.DisplayTimedMessageAsync(
                    hostResponse.IsApproved
                        ? new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Approved
                        : new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Declined,
                    false,
                    LaneContext).ConfigureAwait(false);
                hostResponse.LogMessages.Add(logMessage);
                await GetSignatureData(hostResponse).ConfigureAwait(false);
            }
            else
            {
                FinalizedTransactionData finalizedData;

                try
                {
                    // Finalization sends the host result and post-host tags to the card and
                    // returns its final tags and signature.
                    finalizedData = await FinishTransactionAsync(hostResponse).ConfigureAwait(false);
                    Log.Info($"TransactionUpdateRequired: {hostResponse.TransactionUpdateRequired}", TransactionData);
                }
                catch (Exception e)
                {
                    // A pin pad failure during finalization is handled by
                    // PostHostProcessingFinalizeExceptionAsync, which may queue a reversal and
                    // always removes the card with a reset; the early return skips the removal at
                    // the end of this method.
                    if (e is PinPadDriverException || e is PinPadException)
                    {
                        await PostHostProcessingFinalizeExceptionAsync(hostResponse, e).ConfigureAwait(false);
                        return OfflineProcessingResult.Error;
                    }

                    throw;
                }

                // Only online transactions merge the finalized tags into the card data; offline
                // ones keep the tags gathered before the host step.
                if (!IsOfflineTransaction)
                {
                    MergeEmvTags(finalizedData.Tags);
                }

                // Signature image and status are taken from the pad only when its result says a
                // signature is required.
                if (finalizedData.SignatureStatusCodeDto.SignatureIsRequired())
                {
                    TransactionData.SignatureData = finalizedData.Signature;
                    TransactionData.SignatureStatusCodeDto = finalizedData.SignatureStatusCodeDto;
                }

                EmvSpecificLogic.EmvCertificationTagsLogger.LogEmvTagsForCertification(CardData);

                // ReSharper disable once InvertIf
                if (finalizedData.Tags != null && finalizedData.Tags.Count > 0)
                {
                    returnValue = EmvUtility.CheckOfflineResult(finalizedData.Tags);
                    // When the host declined, the base class's RejectOfflineApprovalAsync may
                    // replace the card's result.
                    if (!hostResponse.IsApproved)
                    {
                        returnValue =
                            await RejectOfflineApprovalAsync(this.TransactionData, returnValue);
                    }
                    // Reconciliation with the host applies only to online transactions; offline
                    // ones report NotUsed whatever the card said.
                    if (!IsOfflineTransaction)
                    {
                        switch (returnValue)
                        {
                            // Card approved: if the host did not approve, a force is queued, and
                            // issuer script results may be queued as a transaction update.
                            case OfflineProcessingResult.ApprovedUserResponded: 
                                PostHostProcessingCardApprove(hostResponse, finalizedData.Tags);
                                break;
                            // Card declined: if the host had approved, a reversal is queued and
                            // the response is rewritten as a decline.
                            case OfflineProcessingResult.RejectUserResponded:
                                PostHostProcessingCardDecline(hostResponse);
                                break;
                        }
                    }
                    else
                    {
                        returnValue = OfflineProcessingResult.NotUsed;
                    }
                }
                else
                {
                    // Without tags the card verdict is unknown; an approved response is reversed
                    // and rewritten as a decline, and the method returns Error.
                    PostHostProcessingMissingTags(hostResponse);
                    returnValue = OfflineProcessingResult.Error;
                }


                // The signature status is dropped to not-required when the card rejected or the
                // host response is not approved, unless the card approved. For example, host
                // approved and card rejected gives the not-required status; host declined and card
                // approved keeps the status. IsApproved is read after the helpers above may have
                // cleared the host fields.
                if ((returnValue==OfflineProcessingResult.RejectUserResponded)||(!hostResponse.IsApproved))
                {
                    if (returnValue != OfflineProcessingResult.ApprovedUserResponded)
                    {
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByThresholdAmount;
                    }
                }
            }


            // The card is always prompted for removal; the pad is reset only for online
            // transactions.
            await RemoveCardAsync(!IsOfflineTransaction).ConfigureAwait(false);
            return returnValue;
        }

        /// <summary>
        /// Returns true when EmvUtility reports the bit at byte 3, bit 4 of the terminal
        /// verification results as "1", using EmvUtility's own indexing. Any other value, including
        /// a short array that EmvUtility might handle differently, gives false here only if
        /// EmvUtility returns something other than "1".
        /// </summary>
        private bool PinBypassed(byte[] terminalVerificationResults)
        {
            if (EmvUtility.GetEmvTagBit(terminalVerificationResults, 3, 4).Equals("1"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method to gather tags from the card before the transaction communicates with the host
        /// </summary>
        /// <returns>
        /// Returns a host response, if necessary
        /// </returns>
        public override async Task<IHostResponse> PreHostProcessingAsync()
        {
            // Pre-host stage: the pad runs the EMV kernel to collect tags and PIN data, online
            // types are sent to the host, and other types may be settled by the card here. A
            // non-null return is an offline host response that stands in for the host call; null
            // means continue to the host.
            Log.Debug("Initiating user interaction for EMV");

            #region validation
            if (TransactionData == null)
            {
                throw new TransactionFlowException("EMV pre host processing, transaction data is null", TransactionFlowStatus.Unexpected);
            }

            // The pad is required for every path below, so a disconnected pad fails fast with
            // PinPadNotConnected status.
            if (!LaneContext.PinPad.IsConnected)
            {
                // ReSharper disable once NotResolvedInText
                throw new TransactionFlowException("EMV pre host processing, PIN pad is not connected", TransactionFlowStatus.PinPadNotConnected);
            }
            #endregion

            // ReSharper disable once InvertIf
            if (!TransactionTypesThatRequirePreHostProcessing.Contains(TransactionData.TransactionType))
            {
                // Types outside the four pre-host types do not run the kernel's continue step;
                // they only fetch the host's required tags, derive the CVM and set the signature
                // status, in that order, because each step reads what the previous one stored.
                var message = $"Transaction type '{TransactionData.TransactionType}' does not require EMV pre host processing.";
                Log.Info(message, TransactionData);
                Log.Certification(message);

                await GetRequiredEmvTagsAsync().ConfigureAwait(false);
                cvmPerformed = GetCvmPerformed();
                InitializeSignatureStatus();
                return null;
            }

            // The requested tags are the host's list plus the EMV DTO's list plus the
            // certification-log list, without duplicates.
            var requiredTags = PreHostProcessingGetRequiredTags();

            // forceOnline is true for Charge and Credit; PaymentAccountCreate and
            // PaymentAccountUpdate run with it false, so the card may decide offline.
            ContinueEmvTransactionData responseData = await PreHostProcessingContinueEmvTransactionAsync(
                TransactionTypesThatRequireOnlineProcessing.Contains(TransactionData.TransactionType), requiredTags.ToArray())
                .ConfigureAwait(false);

            // Runs after the continue call because that call merges the kernel's tags into the
            // card data, and the serial-number tag is filled in only if it is still absent or
            // empty.
            VerifyPinPadSerialNumber();

            // PIN data from the kernel is stored for the host request and is also checked by the
            // debit-to-credit conversion below.
            TransactionData.CardPinData = responseData.PinData;

            // The PinBypassed flag is set only when the terminal verification results tag is
            // present and its bypass bit is set; otherwise the flag is left untouched.
            if (responseData.Tags.ContainsKey(EmvTag.TerminalVerificationResults))
            {
                var testByte = responseData.Tags[EmvTag.TerminalVerificationResults];

                if (PinBypassed(testByte))
                {
                    this.TransactionData.PinBypassed = true;
                }
            }


            // Online types just log here; the host call happens later.
            if (TransactionTypesThatRequireOnlineProcessing.Contains(TransactionData.TransactionType))
            {
                string message = $"Transaction type '{TransactionData.TransactionType}' requires EMV online processing.";
                Log.Info(message, TransactionData);
                Log.Certification(message);

            }
            else
            {
                // For types that were not forced online, a card decision other than
                // OnlineRequested produces an offline host response, which is returned so the host
                // call is skipped.
                IHostResponse hostResponse = await PreHostProcessingResultAsync().ConfigureAwait(false);
                if (hostResponse != null)
                {
                    return hostResponse;
                }
            }

            // Runs only when the transaction continues to the host; it uses the cvmPerformed value
            // set during the continue call.
            PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(cvmPerformed);

            return null;
        }

        /// <summary>
        /// Method to gather tags from the card before the transaction communicates with the host
        /// </summary>
        /// <returns>
        /// Returns a host response, if necessary
        /// </returns>
        public override async Task<IHostResponse> StandardPreHostProcessingAsync()
        {
            // Performs the same pre-host steps as PreHostProcessingAsync in the same order; only
            // the opening debug text differs.
            Log.Debug("Initiating user interaction for USD EMV");

            #region validation
            if (TransactionData == null)
            {
                throw new TransactionFlowException("EMV pre host processing, transaction data is null", TransactionFlowStatus.Unexpected);
            }

            if (!LaneContext.PinPad.IsConnected)
            {
                // ReSharper disable once NotResolvedInText
                throw new TransactionFlowException("EMV pre host processing, PIN pad is not connected", TransactionFlowStatus.PinPadNotConnected);
            }
            #endregion

            // ReSharper disable once InvertIf
            if (!TransactionTypesThatRequirePreHostProcessing.Contains(TransactionData.TransactionType))
            {
                var message = $"Transaction type '{TransactionData.TransactionType}' does not require EMV pre host processing.";
                Log.Info(message, TransactionData);
                Log.Certification(message);

                await GetRequiredEmvTagsAsync().ConfigureAwait(false);
                cvmPerformed = GetCvmPerformed();
                InitializeSignatureStatus();
                return null;
            }

            // The requested tags are built exactly as in PreHostProcessingAsync.
            var requiredTags = PreHostProcessingGetRequiredTags();

            ContinueEmvTransactionData responseData = await PreHostProcessingContinueEmvTransactionAsync(
                TransactionTypesThatRequireOnlineProcessing.Contains(TransactionData.TransactionType), requiredTags.ToArray())
                .ConfigureAwait(false);

            // Fills the interface device serial number tag after the kernel's tags have been
            // merged.
            VerifyPinPadSerialNumber();

            TransactionData.CardPinData = responseData.PinData;

            if (responseData.Tags.ContainsKey(EmvTag.TerminalVerificationResults))
            {
                var testByte = responseData.Tags[EmvTag.TerminalVerificationResults];

                if (PinBypassed(testByte))
                {
                    this.TransactionData.PinBypassed = true;
                }
            }

            // Online types log and proceed to the host; other types may be answered by the card
            // through PreHostProcessingResultAsync.
            if (TransactionTypesThatRequireOnlineProcessing.Contains(TransactionData.TransactionType))
            {
                string message = $"Transaction type '{TransactionData.TransactionType}' requires EMV online processing.";
                Log.Info(message, TransactionData);
                Log.Certification(message);
            }
            else
            {
                IHostResponse hostResponse = await PreHostProcessingResultAsync().ConfigureAwait(false);
                if (hostResponse != null)
                {
                    return hostResponse;
                }
            }

            // Debit may become credit here depending on card logo, CVM and PIN data.
            PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(cvmPerformed);

            return null;
        }

        /// <summary>
        /// Sends commands to the EMV kernel telling it to process an EMV transaction. This is different from the ContinueTransactionAsync() implementation
        /// in that it also waits for the PIN to be entered and sent by the pin pad. It also allows the TC and signature prompt to be overridden
        /// specifically for the prompts that are used in  transactions that communcicate with the host
        /// </summary>
        /// <param name="forceOnline">
        /// Force transaction online?
        /// </param>
        /// <param name="requestedTags">
        /// The emv tags requested
        /// </param>
        /// <returns>
        /// Returns the EMV tags and their values
        /// </returns>
        public async Task<ContinueEmvTransactionData> PreHostProcessingContinueEmvTransactionAsync(bool forceOnline, EmvTag[] requestedTags)
        {
            // Runs the kernel's continue step with localized prompts, merges its tags, derives the
            // CVM and signature status, and, when not forced online, shows the card's offline
            // verdict on the pad. The raw kernel data is returned so the caller can read the PIN
            // data and tags.
            var prompts = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo);

            // When the transaction config section is null, the signature format falls back to
            // 8-bit greyscale bitmap.
            var signatureEvents = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Start)
            {
                Format = LaneContext.Config.Transaction?.SignatureFormat ?? SignatureFormat.Bitmap8BitGreyscale,
                Prompt = prompts.Signature
            };

            // Cashback goes to the kernel as the other amount alongside the total; requested tags
            // and the force-online flag shape what the kernel returns.
            var args = new ContinueEmvTransactionBeginningEventArgs(BeginningEventAction.Start)
            {
                Prompt = prompts.Approved,
                DeclinePrompt = prompts.Declined,
                TotalAmount = TransactionData.TotalAmount,
                OtherAmount = TransactionData.CashbackAmount,
                ForceOnline = forceOnline,
                RequestedTags = requestedTags,
                PaymentType = TransactionData.PaymentType,
                TransactionType = TransactionData.TransactionType
            };

            var data = await LaneContext.PinPad.ContinueEmvTransactionAsync(args, signatureEvents).ConfigureAwait(false);

            // The lane status is advanced only when enhanced lane status is enabled in the lane's
            // application config.
            if(TransactionData.Lane.Config.Application.EnhancedLaneStatus)
            {
                this.TransactionData.Lane.LaneStatus = LaneStatus.PromptingFinishPreProcessing;
            }

            // The order matters: tags are merged first, GetCvmPerformed reads the merged card
            // tags, and InitializeSignatureStatus reads the cvmPerformed field just set.
            MergeEmvTags(data.Tags);

            EmvSpecificLogic.EmvCertificationTagsLogger.LogEmvTagsForCertification(CardData);

            cvmPerformed = GetCvmPerformed();

            InitializeSignatureStatus();

            // ReSharper disable once InvertIf
            if (!forceOnline)
            {
                // The offline verdict is read from the kernel's returned tags rather than the
                // merged card tags.
                OfflineProcessingResult result = EmvUtility.CheckOfflineResult(data.Tags);
                // RejectOfflineApprovalAsync may turn an offline approval into a rejection; only
                // the two user-responded results drive pad messages.
                switch (await RejectOfflineApprovalAsync(this.TransactionData, result))
                {
                    case OfflineProcessingResult.ApprovedUserResponded:
                        // The signature status tested here is the one InitializeSignatureStatus
                        // has just computed; if a signature is required, the kernel's signature
                        // image and status are kept and Approved is shown.
                        if(TransactionData.SignatureStatusCodeDto.SignatureIsRequired())
                        {
                            TransactionData.SignatureData = data.Signature;
                            TransactionData.SignatureStatusCodeDto = data.SignatureStatusCodeDto;
                            await PinPadHelper.ShowPinPadMessageAsync(prompts.Approved, LaneContext).ConfigureAwait(false);
                        } else
                        {
                            // Without a required signature only the kernel's status is kept and no
                            // approval message is shown.
                            TransactionData.SignatureStatusCodeDto = data.SignatureStatusCodeDto;
                        }

                        break;
                    case OfflineProcessingResult.RejectUserResponded:
                        await PinPadHelper.ShowPinPadMessageAsync(prompts.Declined, LaneContext).ConfigureAwait(false);
                        break;
                }
            }

            // The kernel data is returned even when the card decided offline; callers make the
            // offline decision separately.
            return data;
        }

        #region UserInteractAsync region

        /// <summary>
        /// Gets the cashback Amount from the POS
        /// </summary>
        /// <returns>
        /// Returns the DTO containing the transaction data after customer interactions take place
        /// </returns>
        public override async Task UserInteractAsync()
        {
            // Decides whether cashback may be offered for a chip card and passes the verdict to
            // CheckCashback. Cashback is allowed only if the transaction permits it, the
            // application identifier is a debit AID or a credit AID that allows cashback, and the
            // Application Usage Control bit for domestic or international use is set.
            Log.Debug("Initiating user interaction for EMV", TransactionData);

            bool cashbackAllowed = TransactionData.IsCashbackAllowed;

            // ReSharper disable once InvertIf
            if (!cashbackAllowed)
            {
                // When the transaction does not allow cashback, CheckCashback is never called.
                return;
            }

            // From here the flag starts false, and only the usage-control checks below can set it
            // back to true.
            cashbackAllowed = false;

            // Card data must be contact ICC data; other card data raises MissingCardData, but only
            // once the transaction allows cashback.
            var contactIccData = CardData as ContactIccCardData;

            if (contactIccData == null)
            {
                throw new TransactionFlowException("Card data is not ICC card data", TransactionFlowStatus.MissingCardData);
            }

            // Returns without calling CheckCashback when the AID is neither a debit AID nor a
            // credit AID that allows cashback.
            if ((!EmvUtility.IsDebitAid(contactIccData.ApplicationIdentifier))
                && (!EmvUtility.IsCashbackAllowedOnCreditAid(contactIccData.ApplicationIdentifier)))
            {
                return;
            }

            // Only tags not already in the card data are fetched from the pad.
            var requiredTags = new List<EmvTag>
                                   {
                                       EmvTag.ApplicationUsageControl,
                                       EmvTag.IssuerCountryCode,
                                       EmvTag.TerminalCountryCode
                                   };

            if (contactIccData.Tags != null)
            {
                // The list is walked from the end so RemoveAt does not shift entries still to be
                // visited; for example, if usage control and terminal country code are present,
                // indexes 2 and 0 are removed and only the issuer country code is requested.
                for (var i = requiredTags.Count - 1; i >= 0; i--)
                {
                    if (contactIccData.Tags.ContainsKey(requiredTags[i]))
                    {
                        requiredTags.RemoveAt(i);
                    }
                }
            }

            if (requiredTags.Count > 0)
            {
                // GetRequiredEmvTagsAsync merges the fetched tags into contactIccData.Tags, which
                // is why the checks below read that collection.
                await GetRequiredEmvTagsAsync(requiredTags.ToArray()).ConfigureAwait(false);
            }

            // ReSharper disable once InvertIf
            if (contactIccData.Tags == null)
            {
                // Each missing-data case below only logs and leaves cashback false.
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
                byte[] applicationUsageControl = contactIccData.Tags[EmvTag.ApplicationUsageControl];
                // At least two bytes are needed because the cashback bits are in the second byte.
                if (applicationUsageControl.Length < 2)
                {
                    var message = $"ICC card data tags application usage control is too short, length is {applicationUsageControl.Length} but should be {2}";
                    Log.Info(message, TransactionData);
                    Log.Certification(message);
                }
                else
                {
                    Log.Debug("ICC card data application usage control: " + applicationUsageControl.ToHexString(true));

                    // Mask 0xc0 tests both cashback bits at once; for example, a second byte of
                    // 0x3F gives 0 and cashback stays false without any country comparison.
                    if ((applicationUsageControl[1] & 0xc0) == 0)
                    {
                        Log.Info("ICC card data application usage control does not allow cashback", TransactionData);
                    }
                    else if (!contactIccData.Tags.ContainsKey(EmvTag.IssuerCountryCode))
                    {
                        Log.Info("ICC card data tags does not contain issuer country code", TransactionData);
                    }
                    else
                    {
                        // Country codes are BCD-decoded before comparison; bytes 0x01 0x23 decode
                        // to 123.
                        var issuerCountryCode = contactIccData.Tags[EmvTag.IssuerCountryCode].BcdToUInt16();

                        var logMessage = string.Format(
                            "ICC card data issuer country code: {0} ({1})",
                            issuerCountryCode,
                            contactIccData.Tags[EmvTag.IssuerCountryCode].ToHexString());
                        Log.Info(logMessage, TransactionData);
                        Log.Certification(logMessage);

                        // ReSharper disable once InvertIf
                        if (!contactIccData.Tags.ContainsKey(EmvTag.TerminalCountryCode))
                        {
                            Log.Info("ICC card data tags does not contain terminal country code", TransactionData);
                            Log.Certification("ICC card data tags does not contain terminal country code");
                        }
                        else
                        {
                            var terminalCountryCode = contactIccData.Tags[EmvTag.TerminalCountryCode].BcdToUInt16();

                            logMessage = string.Format(
                                "ICC card data terminal country code: {0} ({1})",
                                terminalCountryCode,
                                contactIccData.Tags[EmvTag.TerminalCountryCode].ToHexString());
                            Log.Trace(logMessage, TransactionData);
                            Log.Certification(logMessage);
                            
                            // Equal issuer and terminal codes select the domestic bit 0x80,
                            // otherwise the international bit 0x40; for example, a second byte of
                            // 0x40 allows cashback only when the codes differ.
                            if (issuerCountryCode == terminalCountryCode)
                            {
                                cashbackAllowed = (applicationUsageControl[1] & 0x80) != 0;
                                if (!cashbackAllowed)
                                {
                                    Log.Info("ICC card data application usage control does not allow domestic cashback", TransactionData);
                                    Log.Certification("ICC card data application usage control does not allow domestic cashback");
                                }
                            }
                            else
                            {
                                cashbackAllowed = (applicationUsageControl[1] & 0x40) != 0;
                                // ReSharper disable once InvertIf
                                if (!cashbackAllowed)
                                {
                                    Log.Info("ICC card data application usage control does not allow international cashback", TransactionData);
                                    Log.Certification("ICC card data application usage control does not allow international cashback");

                                }
                            }
                        }
                    }
                }
            }

            // The final verdict goes to the base class, which acts on it for this transaction.
            await CheckCashback(TransactionData, cashbackAllowed).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the cashback Amount from the POS
        /// </summary>
        /// <returns>
        /// Returns the DTO containing the transaction data after customer interactions take place
        /// </returns>
        public override async Task StandardUserInteractAsync()
        {
            // Same cashback decision as UserInteractAsync, but it runs FleetPromptAsync first,
            // before any cashback check, and hands the verdict to StandardCheckCashback.
            Log.Debug("Initiating user interaction for EMV", TransactionData);

            // The fleet prompt runs even when cashback is not allowed, because the early return
            // comes after it.
            await FleetPromptAsync(TransactionData).ConfigureAwait(false);

            bool cashbackAllowed = TransactionData.IsCashbackAllowed;

            // ReSharper disable once InvertIf
            if (!cashbackAllowed)
            {
                return;
            }

            cashbackAllowed = false;

            var contactIccData = CardData as ContactIccCardData;
            if (contactIccData == null)
            {
                throw new TransactionFlowException("Card data is not ICC card data", TransactionFlowStatus.MissingCardData);
            }

            if ((!EmvUtility.IsDebitAid(contactIccData.ApplicationIdentifier))
                && (!EmvUtility.IsCashbackAllowedOnCreditAid(contactIccData.ApplicationIdentifier)))
            {
                return;
            }

            // The required-tag list, pruning loop and bit tests below match UserInteractAsync step
            // for step.
            var requiredTags = new List<EmvTag>
                                   {
                                       EmvTag.ApplicationUsageControl,
                                       EmvTag.IssuerCountryCode,
                                       EmvTag.TerminalCountryCode
                                   };

            if (contactIccData.Tags != null)
            {
                for (var i = requiredTags.Count - 1; i >= 0; i--)
                {
                    if (contactIccData.Tags.ContainsKey(requiredTags[i]))
                    {
                        requiredTags.RemoveAt(i);
                    }
                }
            }

            if (requiredTags.Count > 0)
            {
                await GetRequiredEmvTagsAsync(requiredTags.ToArray()).ConfigureAwait(false);
            }

            // ReSharper disable once InvertIf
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
                byte[] applicationUsageControl = contactIccData.Tags[EmvTag.ApplicationUsageControl];
                if (applicationUsageControl.Length < 2)
                {
                    var message = $"ICC card data tags application usage control is too short, length is {applicationUsageControl.Length} but should be {2}";
                    Log.Info(message, TransactionData);
                    Log.Certification(message);
                }
                else
                {
                    Log.Debug("ICC card data application usage control: " + applicationUsageControl.ToHexString(true));

                    // Mask 0xc0 covers both the domestic and the international bit; zero means
                    // neither use allows cashback.
                    if ((applicationUsageControl[1] & 0xc0) == 0)
                    {
                        Log.Info("ICC card data application usage control does not allow cashback", TransactionData);
                    }
                    else if (!contactIccData.Tags.ContainsKey(EmvTag.IssuerCountryCode))
                    {
                        Log.Info("ICC card data tags does not contain issuer country code", TransactionData);
                    }
                    else
                    {
                        var issuerCountryCode = contactIccData.Tags[EmvTag.IssuerCountryCode].BcdToUInt16();

                        var logMessage = string.Format(
                            "ICC card data issuer country code: {0} ({1})",
                            issuerCountryCode,
                            contactIccData.Tags[EmvTag.IssuerCountryCode].ToHexString());
                        Log.Info(logMessage, TransactionData);
                        Log.Certification(logMessage);

                        // ReSharper disable once InvertIf
                        if (!contactIccData.Tags.ContainsKey(EmvTag.TerminalCountryCode))
                        {
                            Log.Info("ICC card data tags does not contain terminal country code", TransactionData);
                            Log.Certification("ICC card data tags does not contain terminal country code");
                        }
                        else
                        {
                            var terminalCountryCode = contactIccData.Tags[EmvTag.TerminalCountryCode].BcdToUInt16();

                            logMessage = string.Format(
                                "ICC card data terminal country code: {0} ({1})",
                                terminalCountryCode,
                                contactIccData.Tags[EmvTag.TerminalCountryCode].ToHexString());
                            Log.Trace(logMessage, TransactionData);
                            Log.Certification(logMessage);
                            
                            // 0x80 is tested for domestic use and 0x40 for international use, as
                            // in UserInteractAsync.
                            if (issuerCountryCode == terminalCountryCode)
                            {
                                cashbackAllowed = (applicationUsageControl[1] & 0x80) != 0;
                                if (!cashbackAllowed)
                                {
                                    Log.Info("ICC card data application usage control does not allow domestic cashback", TransactionData);
                                    Log.Certification("ICC card data application usage control does not allow domestic cashback");
                                }
                            }
                            else
                            {
                                cashbackAllowed = (applicationUsageControl[1] & 0x40) != 0;
                                // ReSharper disable once InvertIf
                                if (!cashbackAllowed)
                                {
                                    Log.Info("ICC card data application usage control does not allow international cashback", TransactionData);
                                    Log.Certification("ICC card data application usage control does not allow international cashback");
                                }
                            }
                        }
                    }
                }
            }

            // The standard-flow cashback handler receives the verdict.
            await StandardCheckCashback(TransactionData, cashbackAllowed).ConfigureAwait(false);
        }

        #endregion
        #endregion

        #region internal methods

        /// <summary>
        /// Method to finalize the transaction with the pin pad
        /// </summary>
        /// <param name="hostResponse">
        /// The host response
        /// </param>
        /// <returns>
        /// Returns chip data for the batch
        /// </returns>
        internal override async Task<FinalizedTransactionData> FinishPreReadTransactionAsync(IHostResponse hostResponse)
        {
            // Finalizes the card in the pre-read flow: the post-host tags are built with the
            // offline flag false and the pad is finalized with the pre-read event (Approved false,
            // fixed prompt). The cryptogram information data tag of the result is then
            // overwritten. A cancellation is rethrown; any other pin pad error becomes an empty
            // result with a pin-pad-error signature status.
            TransactionData.ThrowIfArgIsNull("transactionData");
            hostResponse.ThrowIfArgIsNull(nameof(hostResponse));

            // The result is seeded with the current signature status, but the pad call below
            // replaces the whole object on success.
            var returnValue = new FinalizedTransactionData
            {
                SignatureStatusCodeDto = this.TransactionData.SignatureStatusCodeDto,
            };

            Log.Debug("Finalizing pre-read transaction", TransactionData);

            // A non-blank host message is logged at trace level and to the certification log.
            if (!string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage))
            {
                var message = "Processor response message: " + hostResponse.HostResponseMessage;
                Log.Trace(message, TransactionData);
                Log.Certification(message);
            }

            // The offline flag is passed as false here regardless of IsOfflineTransaction.
            TlvCollection postHostProcessingTags = _postHostProcessingTagsCollector.GetPostHostProcessingTagsForPinPad(false, hostResponse);
            // When the host response code is not valid for a receipt, the helper may substitute
            // the value carried in tag 8A.
            if (!EmvSpecificLogic.HostResponseCodeChecker.IsHostResponseCodeValidForReceipt(hostResponse))
            {
                EmvSpecificLogic.HostResponseCodeChecker.ReplaceHostResponseCodeWithTag8AValueIfValid(postHostProcessingTags, hostResponse);
            }

            // A response that is approved except for cashback is adjusted on TransactionData
            // before the finalize event is built.
            if (EmvSpecificLogic.ApprovedExceptCashbackHandler.IsApprovedExceptCashback(hostResponse, postHostProcessingTags))
            {
                EmvSpecificLogic.ApprovedExceptCashbackHandler.HandleApprovedExceptCashback(hostResponse, TransactionData);
            }

            var events = GetFinalizeTransactionForPreReadEvent(postHostProcessingTags, hostResponse);

            var signatureEvents = GetSignatureEntryBeginningEvent(hostResponse);

            try
            {
                if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired() && !LaneContext.PinPad.CanDoSignatureEntry)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByPaymentType; 
                }

                // The lane status shows the finalize prompt only with enhanced lane status
                // enabled, otherwise plain Transacting.
                LaneContext.LaneStatus = LaneContext.Config.Application.EnhancedLaneStatus ? LaneStatus.PromptingFinishPostProcessing : LaneStatus.Transacting;
                returnValue = await LaneContext.PinPad.FinalizeTransactionAsync(events, signatureEvents).ConfigureAwait(false);
                // The cryptogram information data tag is set to the single byte 0x40 whatever the
                // pad returned, so the caller's CheckOfflineResult reads this value.
                returnValue.Tags[EmvTag.CryptogramInformationData] = new byte[] { 0x40 };
            }
            catch (PinPadException e)
            {
                // A cancellation is rethrown. Before that, for an approved host response on an
                // unattended pad and a type in
                // TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices, TransactionData
                // is marked as needing a signature the pad cannot take, and that change outlasts
                // the exception.
                if (e.Status == TransactionFlowStatus.Cancelled)
                {
                    if (hostResponse.IsApproved && TransactionData.Lane.Config.PinPad.IsUnattended && TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices.Contains(this.TransactionData.TransactionType))
                    {
                        returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
                    }
                    throw;
                }

                // Any other pin pad error is logged as a lost device connection; the returned
                // result has no tags, so callers take their missing-tags path.
                returnValue = new FinalizedTransactionData {SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError};
                Log.Error(
                    string.Format(ErrorMessages.DeviceConnectionLost, LaneContext.Config.LaneId),
                    e,
                    TransactionData);
            }
            return returnValue;
        }

        /// <summary>
        /// Method to finalize the transaction with the pin pad
        /// </summary>
        /// <param name="hostResponse">
        /// The host response
        /// </param>
        /// <returns>
        /// Returns chip data for the batch
        /// </returns>
        internal override async Task<FinalizedTransactionData> FinishTransactionAsync(IHostResponse hostResponse)
        {
            // Finalizes the card for the normal flow. It differs from
            // FinishPreReadTransactionAsync in that it passes the real offline flag to the tag
            // collector, uses the host-driven finalize event and leaves the cryptogram tag as the
            // pad returned it. An approved finalize on an unattended pad marks the signature as
            // unsupported by the pad.
            TransactionData.ThrowIfArgIsNull("transactionData");
            hostResponse.ThrowIfArgIsNull(nameof(hostResponse));

            var returnValue = new FinalizedTransactionData
            {
                SignatureStatusCodeDto = this.TransactionData.SignatureStatusCodeDto,
            };

            Log.Debug("Finalizing transaction", TransactionData);

            if (!string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage))
            {
                var message = "Processor response message: " + hostResponse.HostResponseMessage;
                Log.Trace(message, TransactionData);
                Log.Certification(message);
            }

            // The offline flag is passed through, so the tag collector can build a different tag
            // set for offline transactions.
            TlvCollection postHostProcessingTags = _postHostProcessingTagsCollector.GetPostHostProcessingTagsForPinPad(this.IsOfflineTransaction, hostResponse);
            if (!EmvSpecificLogic.HostResponseCodeChecker.IsHostResponseCodeValidForReceipt(hostResponse))
            {
                EmvSpecificLogic.HostResponseCodeChecker.ReplaceHostResponseCodeWithTag8AValueIfValid(postHostProcessingTags, hostResponse);
            }

            if (EmvSpecificLogic.ApprovedExceptCashbackHandler.IsApprovedExceptCashback(hostResponse, postHostProcessingTags))
            {
                EmvSpecificLogic.ApprovedExceptCashbackHandler.HandleApprovedExceptCashback(hostResponse, TransactionData);
            }

            FinalizeTransactionBeginningEventArgs events = GetFinalizeTransactionEvent(postHostProcessingTags, hostResponse);

            GetSignatureEntryBeginningEventArgs signatureEvents = GetSignatureEntryBeginningEvent(hostResponse);

            try
            {
                if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired() && !LaneContext.PinPad.CanDoSignatureEntry)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByPaymentType;
                }

                LaneContext.LaneStatus = LaneContext.Config.Application.EnhancedLaneStatus ? LaneStatus.PromptingFinishPostProcessing : LaneStatus.Transacting;
                // The pad's result replaces the seeded object, including its signature status.
                returnValue = await LaneContext.PinPad.FinalizeTransactionAsync(events, signatureEvents).ConfigureAwait(false);
                // events.Approved mirrors hostResponse.IsApproved, so this applies only when the
                // host approved and the pad is configured unattended.
                if (events.Approved && TransactionData.Lane.Config.PinPad.IsUnattended)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad;
                }
            }
            catch (PinPadException e)
            {
                // A cancellation is rethrown unchanged, unlike the pre-read version, which may
                // first adjust the signature status.
                if (e.Status == TransactionFlowStatus.Cancelled)
                {
                    throw;
                }

                // Other pin pad errors produce a result without tags, which
                // PostHostProcessingAsync treats as missing tags.
                returnValue = new FinalizedTransactionData { SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError };
                Log.Error(
                    string.Format(ErrorMessages.DeviceConnectionLost, LaneContext.Config.LaneId),
                    e,
                    TransactionData);
            }
            return returnValue;
        }

        /// <summary>
        /// Method to return finalize transaction event args
        /// </summary>
        /// <param name="responseTags">
        /// The EMV response tags
        /// </param>
        /// <param name="hostResponse">
        /// The host response
        /// </param>
        /// <returns>
        /// Returns finalize transaction event args
        /// </returns>        
        internal FinalizeTransactionBeginningEventArgs GetFinalizeTransactionForPreReadEvent(TlvCollection responseTags, IHostResponse hostResponse)
        {
            // The pre-read event always sends Approved false and a fixed "Pre-Read Successful"
            // prompt, whatever the host decided.
            FinalizeTransactionBeginningEventArgs events =
                            new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Start)
                            {
                                GetSignature = TransactionData.SignatureStatusCodeDto.SignatureIsRequired(),
                                CurrencyCode = LaneContext.Config.Transaction.CurrencyCode,
                                Approved = false
                            };

            // The transaction counts as processed online unless the host status is Unexpected or
            // the flow failed to go online; the offline flag is not part of this test.
            events.ProcessedOnline = hostResponse.StatusCode != TransactionFlowStatus.Unexpected
                                     && !this.FailedToGoOnline;

            events.ApprovalCode = hostResponse.HostApprovalNumber;

            events.CardDataEntryMethod = CardDataEntryMethods.ContactIcc;

            events.ResponseTags = responseTags;

            events.IsOfflineTransaction = IsOfflineTransaction;


            events.Prompt = "Pre-Read Successful";

            // The decline prompt is still localized, unlike the fixed approval prompt.
            events.DeclinePrompt = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Declined;

            return events;
        }

        /// <summary>
        /// Method to return finalize transaction event args
        /// </summary>
        /// <param name="responseTags">
        /// The EMV response tags
        /// </param>
        /// <param name="hostResponse">
        /// The host response
        /// </param>
        /// <returns>
        /// Returns finalize transaction event args
        /// </returns>        
        internal FinalizeTransactionBeginningEventArgs GetFinalizeTransactionEvent(TlvCollection responseTags, IHostResponse hostResponse)
        {
            // Builds the finalize event from the host decision; the signature request follows the
            // current signature status.
            FinalizeTransactionBeginningEventArgs events = 
                new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Start)
                            {
                                GetSignature = TransactionData.SignatureStatusCodeDto.SignatureIsRequired(),
                                CurrencyCode = LaneContext.Config.Transaction.CurrencyCode,
                                Approved = hostResponse.IsApproved
                            };

            // All three conditions must hold: for example, an offline transaction reports
            // ProcessedOnline false even when the host status is Approved.
            events.ProcessedOnline = hostResponse.StatusCode != TransactionFlowStatus.Unexpected
                                     && !IsOfflineTransaction
                                     && !FailedToGoOnline;

            events.ApprovalCode = hostResponse.HostApprovalNumber;

            events.CardDataEntryMethod = CardDataEntryMethods.ContactIcc;

            events.ResponseTags = responseTags;

            events.IsOfflineTransaction = IsOfflineTransaction;

            var messages = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo);

            // Payment account types get their own success and failure prompts; every other type
            // uses the generic Approved or Declined text.
            switch (TransactionData.TransactionType)
            {
                case TransactionType.PaymentAccountCreate:
                    events.Prompt = hostResponse.IsApproved
                                              ? messages.PaymentAccountCreated
                                              : messages.PaymentAccountCreationFailed;

                    events.DeclinePrompt = messages.PaymentAccountCreationFailed;

                    break;
                case TransactionType.PaymentAccountUpdate:
                    events.Prompt = hostResponse.IsApproved
                                              ? messages.PaymentAccountUpdated
                                              : messages.PaymentAccountUpdateFailed;

                    events.DeclinePrompt = messages.PaymentAccountUpdateFailed;

                    break;
                default:
                    events.Prompt = hostResponse.IsApproved ? messages.Approved : messages.Declined;

                    events.DeclinePrompt = messages.Declined;
                    break;
            }

            return events;
        }

        /// <summary>
        /// Method to return signature entry event args
        /// </summary>
        /// <param name="hostResponse">
        /// The host response
        /// </param>
        /// <returns>
        /// Returns signature entry event args
        /// </returns>        
        internal GetSignatureEntryBeginningEventArgs GetSignatureEntryBeginningEvent(IHostResponse hostResponse)
        {
            // The host's message, uppercased with the invariant culture, becomes the signature
            // prompt when it is non-blank; for example, "Approved" becomes "APPROVED". Otherwise
            // the localized signature prompt is used. Unlike the continue step, the format here
            // has no fallback for a null transaction config.
            var signatureEvents = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Start)
            {
                Format = LaneContext.Config.Transaction.SignatureFormat,
                Prompt = !string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage)
                                    ? hostResponse.HostResponseMessage.ToUpper(CultureInfo.InvariantCulture)
                                    : new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Signature
            };
            return signatureEvents;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Method to return whether the card holder performed a PIN, signature, or no CVM. Also gets whether a PIN was entered.
        /// </summary>
        /// <returns>
        /// Returns whether the card holder performed a PIN, signature, or no CVM
        /// </returns>
        private CvmPerformed GetCvmPerformed()
        {
            // The CVM is derived from the merged card tags, so this must run after a pad call has
            // merged them. The result is stored in the field as well as returned.
            var contactIccData = CardData as ContactIccCardData;
            if (contactIccData == null)
            {
                throw new TransactionFlowException("Transaction card data is not contact ICC");
            }

            // EmvUtility also reports whether a PIN was performed, which is recorded as
            // PinVerified.
            cvmPerformed = EmvUtility.GetCvmPerformed(contactIccData.Tags, out bool pinPerformed);
            TransactionData.PinVerified = pinPerformed;

            return cvmPerformed;
        }
        #endregion

        /// <summary>
        /// Method to determine the signature status
        /// </summary>
        public override void InitializeSignatureStatus()
        {
            // Sets TransactionData.SignatureStatusCodeDto from the prompt SignaturePromptFactory
            // picks for the transaction and the current cvmPerformed value.
            Log.Debug("Initializing whether signature is required", TransactionData);

            if(TransactionData == null)
            {
                throw new TransactionFlowException("TransactionData is null.");
            }

            var signaturePrompt = SignaturePromptFactory.GetPrompt(TransactionData, cvmPerformed);

            // ReSharper disable once SuspiciousTypeConversion.Global
            var hasAmountPrompt = signaturePrompt as IHasAmountSignaturePrompt;

            // ReSharper disable once MergeConditionalExpression
            hasAmountPrompt = signaturePrompt as IHasAmountSignaturePrompt
                              ?? (signaturePrompt as ISignaturePromptDecorator)?.WrappedPrompt as IHasAmountSignaturePrompt;

            // ReSharper disable once InvertIf
            if (hasAmountPrompt != null)
            {
                // Amount-based prompts, whether returned directly or wrapped in a decorator, get
                // the total and the credit-sale threshold before their status is read.
                hasAmountPrompt.TransactionAmount = TransactionData.TotalAmount;
                hasAmountPrompt.ThresholdAmount = TransactionData.CreditSaleSignatureThresholdAmount;
            }

            // The status is read last, after any amounts were supplied.
            TransactionData.SignatureStatusCodeDto = signaturePrompt.GetStatus();
        }

        /// <summary>
        /// Method to check the result of the EMV transaction
        /// </summary>
        /// <returns>
        /// Returns a value with regard to the transaction's status offline, if offline
        /// </returns>
        private OfflineProcessingResult CheckOfflineResult()
        {
            // Unlike the calls on finalized tags, this reads the card's merged tags, so it
            // reflects the kernel's continue step.
            if (!(CardData is ContactIccCardData contactIccData))
            {
                throw new TransactionFlowException("Transaction card data is not contact ICC");
            }

            return EmvUtility.CheckOfflineResult(contactIccData.Tags);
        }

        /// <summary>
        /// Method to create an offline host response
        /// </summary>
        /// <param name="offlineProcessingResult">
        /// The offline processing result
        /// </param>
        /// <returns>
        /// Returns a database response
        /// </returns>
        internal IHostResponse CreatePreHostProcessingOfflineHostResponse(OfflineProcessingResult offlineProcessingResult)
        {
            
            // Builds the host response used when the card settled the transaction before the host
            // call; only ApprovedUserResponded counts as approved, and every other result becomes
            // a decline.
            var returnValue = new HostResponse
                                  {
                                      HostCardLogo = CardLogo.Get(TransactionData.AccountNumber),
                                      HostTransactionDateTime = DateTime.UtcNow,
                                      HostRequestWasApproved = offlineProcessingResult == OfflineProcessingResult.ApprovedUserResponded
                                  };

            // The approved amount is set to the full total only on approval; declines leave it
            // unset.
            if (offlineProcessingResult == OfflineProcessingResult.ApprovedUserResponded)
            {
                returnValue.HostApprovedAmount = TransactionData.TotalAmount;
            }

            returnValue.IsApproved = returnValue.HostRequestWasApproved;

            returnValue.StatusCode = returnValue.IsApproved
                                         ? TransactionFlowStatus.Approved
                                         : TransactionFlowStatus.Declined;

            // A single log message records that the card, not the host, made the decision.
            returnValue.LogMessages = new List<string> { "EMV transaction " + (returnValue.IsApproved ? "approved" : "declined") + " by card" };

            return returnValue;
        }

        /// <summary>
        /// Method to get required tags from the pin pad
        /// </summary>
        /// <param name="requiredTags">
        /// The tags required by the pin pad
        /// </param>
        /// <returns>
        /// Returns emv tags and their values
        /// </returns>
        private async Task GetRequiredEmvTagsAsync(EmvTag[] requiredTags = null)
        {
            // Requests tags from the pad without a prompt; when no list is passed, the host's
            // required tags are used.
            var events = new GetRequiredEmvTagsBeginningEventArgs(BeginningEventAction.Start)
            {
                CurrencyCode = LaneContext.Config.Transaction.CurrencyCode,
                Prompt = string.Empty,
                TransactionType = TransactionData.TransactionType,
                RequestedTags = requiredTags ?? Host.RequiredEmvTags,
                TransactionDataEntryMode = this.TransactionData.EntryMode
            };

            TlvCollection tags = await LaneContext.PinPad.GetRequiredEmvTagsAsync(events).ConfigureAwait(false);

            MergeEmvTags(tags);
        }

        /// <summary>
        /// Merges pad-returned tags into the card's tag collection. An existing tag is replaced
        /// only by a non-empty value, and new tags are added even when empty; for example, merging
        /// an empty serial-number value keeps an existing one, but adds an empty entry when none
        /// existed. A null input leaves the collection as it was, created empty if it had been
        /// null.
        /// </summary>
        private void MergeEmvTags(TlvCollection tags)
        {
            if (!(CardData is ContactIccCardData contactIccData))
            {
                throw new TransactionFlowException("Transaction card data is not contact ICC");
            }

            // The collection is created before the null check on the input, so after this call the
            // card data always has a tag collection.
            if (contactIccData.Tags == null)
            {
                contactIccData.Tags = new TlvCollection();
            }

            if (tags == null)
            {
                Log.Debug("Merge EMV tags, tags is null", TransactionData);
                return;
            }

            foreach (KeyValuePair<EmvTag, byte[]> tag in tags)
            {
                if (contactIccData.Tags.ContainsKey(tag.Key))
                {
                    if (tag.Value.Length > 0)
                    {
                        contactIccData.Tags[tag.Key] = tag.Value;
                    }
                }
                else
                {
                    contactIccData.Tags.Add(tag.Key, tag.Value);
                }
            }
        }

        /// <summary>
        /// Queues a host reversal for the host-approved amount and transaction id. Every caller
        /// wraps it in a try block, so a failure here, including a RequestId that is not a valid
        /// Guid string for the Guid constructor, is logged and reported instead of thrown.
        /// </summary>
        private void QueueReversal(IHostResponse hostResponse)
        {
            // The request carries the transaction's credentials and references, the pin pad's
            // identity and capabilities, and the attended or unattended environment code.
            var reversalRequestDto = new ReversalRequestDto
            {
                CardHolderPresentCode = TransactionData.CardHolderPresentCode,
                Configuration = new TransactionIdRequestConfigurationDto
                {
                    MarketCode = TransactionData.MarketCode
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
                RequestId = this.TransactionData.RequestId,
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

                TerminalEnvironmentCode = LaneContext.Config.PinPad.IsUnattended ? TerminalEnvironmentCode.LocalUnattended.ToString() : TerminalEnvironmentCode.LocalAttended.ToString(),
                TerminalType = LaneContext.Config.PinPad.TerminalType,

                EmvEnabled = true,
                AllowPartialApprovals = TransactionData.AllowPartialApprovals,
                DuplicateCheckDisable = TransactionData.CheckForDuplicateTransactions == false
            };

            // The message is keyed by the request's Guid and sent on the reversal channel.
            this._channelMessagePublisher.CreateAndSaveAutoPublishingMessage(reversalRequestDto, new Guid(TransactionData.RequestId), Channel.PostReversalToHost);

            string message = $"Queued Reversal. Amount:[{reversalRequestDto.TransactionAmount}] RequestId:[{reversalRequestDto.RequestId}]";
            Log.Info(message, TransactionData);
            Log.Certification(message);
        }

        /// <summary>
        /// Queues a force that carries the transaction's total amount and approval number. It is
        /// used when the card approved but the host did not: offline before the host call, or after
        /// an online decline.
        /// </summary>
        private void QueueForce()
        {
            var requestDto = new CardForceOfflineRequestDto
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

                                     RequestId = this.TransactionData.RequestId,
                                     LaneId = LaneContext.Config.LaneId,
                                 };

            // Published on the force channel, keyed by the request's Guid.
            this._channelMessagePublisher.CreateAndSaveAutoPublishingMessage(requestDto, new Guid(TransactionData.RequestId), Channel.PostForceToHost);

            string message = $"Queued transaction as Force. Amount:[{requestDto.TotalAmount}] RequestId:[{requestDto.RequestId}]";
            Log.Info(message, TransactionData);
            Log.Certification(message);
        }

        /// <summary>
        /// Prompts card removal and, when asked, resets the pad; any exception is logged and
        /// swallowed so a removal problem cannot change the transaction's outcome.
        /// </summary>
        private async Task RemoveCardAsync(bool isReset)
        {
            if (LaneContext.Config.Application.EnhancedLaneStatus)
            {
                LaneContext.LaneStatus = LaneStatus.PromptingToRemoveCard;
            }
            try
            {
                await LaneContext.PinPad.RemoveCardAsync().ConfigureAwait(false);
                if (isReset)
                {
                    await LaneContext.PinPad.ResetAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                // ReSharper disable once NotResolvedInText
                Log.Error("Error with PIN pad remove card or reset", e, TransactionData);
            }
        }

        /// <summary>
        /// Ensures the card tags carry the interface device serial number as ASCII, keeping at most
        /// the last 8 characters of the pad's serial; for example, "ABCD123456789" becomes
        /// "23456789". An existing non-empty tag is left as is.
        /// </summary>
        private void VerifyPinPadSerialNumber()
        {
            var serialNumber = LaneContext.PinPad.SerialNumber;
            if (serialNumber?.Length > 8)
            {
                // ReSharper disable once PossibleNullReferenceException
                serialNumber = serialNumber.Substring(serialNumber.Length - 8);
            }

            var contactIccData = CardData as ContactIccCardData;
            
            if (contactIccData == null)
            {
                Log.Info("Transaction card data is not contact ICC", this.TransactionData);
                Log.Certification("Transaction card data is not contact ICC");
                throw new TransactionFlowException("Transaction card data is not contact ICC");
            }
            
            if (!contactIccData.Tags.ContainsKey(EmvTag.InterfaceDeviceSerialNumber))
            {
                contactIccData.Tags.Add(EmvTag.InterfaceDeviceSerialNumber, Encoding.ASCII.GetBytes(serialNumber));
            }
            else if ((contactIccData.Tags[EmvTag.InterfaceDeviceSerialNumber] == null)
                || (contactIccData.Tags[EmvTag.InterfaceDeviceSerialNumber].Length == 0))
            {
                contactIccData.Tags[EmvTag.InterfaceDeviceSerialNumber] = Encoding.ASCII.GetBytes(serialNumber);
            }
        }

        /// <summary>
        /// Builds the requested tag list with the host's tags first, then any tags from
        /// EmvDto.RequiredEmvTags and the certification logger not already present, keeping
        /// first-seen order.
        /// </summary>
        private List<EmvTag> PreHostProcessingGetRequiredTags()
        {
            var requiredTags = new List<EmvTag>(Host.RequiredEmvTags);

            foreach (var tag in EmvDto.RequiredEmvTags)
            {
                if (!requiredTags.Contains(tag))
                {
                    requiredTags.Add(tag);
                }
            }

            foreach (var tag in EmvSpecificLogic.EmvCertificationTagsLogger.TagsToLogForCertification)
            {
                if (!requiredTags.Contains(tag))
                {
                    requiredTags.Add(tag);
                }
            }

            return requiredTags;
        }

        /// <summary>
        /// Decides the outcome of a transaction that was not forced online, using the card's merged
        /// tags. An offline approval queues a force, or becomes a rejection for an AtomicPreAuth
        /// that rejects offline approvals. Any result other than OnlineRequested removes the card
        /// with a reset and returns an offline host response; OnlineRequested returns null.
        /// </summary>
        private async Task<IHostResponse> PreHostProcessingResultAsync()
        {
            OfflineProcessingResult offlineProcessingResult = CheckOfflineResult();
            if (offlineProcessingResult == OfflineProcessingResult.ApprovedUserResponded)
            {
                string message = string.Empty;

                // Only an AtomicPreAuth with RejectOfflineApproval set turns the card's approval
                // into a rejection; no force is queued in that case.
                if (this.TransactionData.TransactionType == TransactionType.AtomicPreAuth
                    && this.TransactionData.RejectOfflineApproval)
                {
                    offlineProcessingResult = OfflineProcessingResult.RejectUserResponded;
                    message = $"REJECTED_OFFLINE_APPROVAL: The transaction was declined offline";
                }
                else
                {
                    QueueForce();
                    message = "The transaction was approved offline by the card prior to going online. A request to send a Force online has been queued.";
                }

                Log.Info(message, TransactionData);
                Log.Certification(message);

            }

            // ReSharper disable once InvertIf
            if (offlineProcessingResult != OfflineProcessingResult.OnlineRequested)
            {
                // The card is removed and the pad reset before the offline response is built,
                // since no host step will follow.
                await RemoveCardAsync(true).ConfigureAwait(false);

                return CreatePreHostProcessingOfflineHostResponse(offlineProcessingResult);
            }

            return null;
        }

        /// <summary>
        /// Switches debit to credit based on card logo, CVM and PIN data. For the logo matched in
        /// the first branch, debit with offline PIN becomes credit unless
        /// ProcessMaestroDebitAidWithOffLinePinCvmAsDebit is "true" (any case) and
        /// EmvUtility.IsAidMasterCardMaestroDebitAid accepts the card. For other logos, debit
        /// becomes credit when no PIN CVM was performed, or when online PIN was performed but no
        /// PIN data arrived.
        /// </summary>
        public override void PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(CvmPerformed cvmPerformed)
        {
            if (CardLogo.Get(TransactionData.AccountNumber) == "Mastercard")
            {
                if (TransactionData.PaymentType == PaymentType.Debit &&
                    cvmPerformed == CvmPerformed.OfflinePin)
                {
                    if (string.IsNullOrEmpty(TransactionData.Lane.Config.Transaction.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit) ||
                        !TransactionData.Lane.Config.Transaction.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit.ToLowerInvariant().Equals("true") ||
                        !EmvUtility.IsAidMasterCardMaestroDebitAid(CardData))
                    {
                        TransactionData.PaymentType = PaymentType.Credit;
                    }
                }
            }
            else if (TransactionData.PaymentType == PaymentType.Debit)
            {
                // For example, a CVM of OnlinePin with CardPinData null converts to credit, while
                // OfflinePin alone keeps debit.
                if (((cvmPerformed & (CvmPerformed.OnlinePin | CvmPerformed.OfflinePin)) == CvmPerformed.None)
                    || (((cvmPerformed & CvmPerformed.OnlinePin) != CvmPerformed.None) && (this.TransactionData.CardPinData == null)))
                {
                    Log.Info("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.", TransactionData);
                    Log.Certification("Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.");

                    TransactionData.PaymentType = PaymentType.Credit;
                }
            }

        }


        /// <summary>
        /// Rewrites an approved response as a decline after a post-approval error: host identifiers
        /// and messages are cleared, the approved amount becomes the zero constant and both status
        /// codes are set to decline.
        /// </summary>
        void SetPostHostResponseForErrorAfterOnlineApproval(IHostResponse hostResponse)
        {
            hostResponse.ExpressResponseCode = null;
            hostResponse.ExpressResponseMessage = null;
            hostResponse.HostApprovalNumber = null;
            hostResponse.HostApprovedAmount = HostApprovedAmount;
            hostResponse.HostRawResponse = null;
            hostResponse.HostResponseCode = null;
            hostResponse.HostResponseMessage = null;
            hostResponse.HostTransactionId = null;
            hostResponse.StatusCode = TransactionFlowStatus.Declined;
            hostResponse.TriPosHostResponseCode = TriPosHostResponseCode.Decline;
        }

        /// <summary>
        /// Clears and sets the same fields to the same values as the error variant, for the case
        /// where the card declined after host approval.
        /// </summary>
        void SetPostHostResponseForDeclineAfterOnlineApproval(IHostResponse hostResponse)
        {
            hostResponse.ExpressResponseCode = null;
            hostResponse.ExpressResponseMessage = null;
            hostResponse.HostApprovalNumber = null;
            hostResponse.HostApprovedAmount = HostApprovedAmount;
            hostResponse.HostRawResponse = null;
            hostResponse.HostResponseCode = null;
            hostResponse.HostResponseMessage = null;
            hostResponse.HostTransactionId = null;
            hostResponse.StatusCode = TransactionFlowStatus.Declined;
            hostResponse.TriPosHostResponseCode = TriPosHostResponseCode.Decline;
        }

        /// <summary>
        /// Handles a pin pad failure during finalization. The error is logged and, if the host had
        /// approved, a reversal is queued and the response is rewritten as a decline. The card is
        /// then removed with a pad reset, because the caller returns before its own removal step.
        /// </summary>
        async Task PostHostProcessingFinalizeExceptionAsync(IHostResponse hostResponse, Exception exception)
        {
            string certMsg = "[GENAC2 -> Error] Error finishing EMV transaction. Exception: " +
                                     exception.Message;
            Log.Certification(certMsg);
            Log.Error(certMsg, TransactionData);
            hostResponse.LogMessages.Add("An error occurred while completing EMV transaction");

            // ReSharper disable once InvertIf
            if (hostResponse.IsApproved)
            {
                try
                {
                    // The messages added here record both the online approval and the finalize
                    // error on the response.
                    hostResponse.LogMessages.Add("The transaction was approved online but an error occurred in finalizing the transaction");
                    Log.Info("The transaction was approved online but an error occurred in finalizing the transaction", TransactionData);

                    QueueReversal(hostResponse);

                    hostResponse.LogMessages.Add("A request to reverse the online approval has been queued");
                    Log.Certification("A request to reverse the online approval has been queued");
                    Log.Info("A request to reverse the online approval has been queued", TransactionData);
                }
                catch (Exception reversalException)
                {
                    // A failed queueing is logged with the host transaction id so the approval can
                    // be reversed by other means.
                    Log.Error(
                        "An error occured queueing the reversal",
                        reversalException,
                        TransactionData);

                    hostResponse.LogMessages.Add("An error occured queueing the reversal");
                    hostResponse.LogMessages.Add("The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed");
                    string logMessage = "An error occured queueing the reversal: The transaction with transactionId=" + hostResponse.HostTransactionId + " needs to be reversed";
                    Log.Warn(logMessage, TransactionData);
                    Log.Certification(logMessage);
                }
                finally
                {
                    // Runs whether or not the reversal was queued, so an approved response is
                    // always turned into a decline here.
                    SetPostHostResponseForErrorAfterOnlineApproval(hostResponse);
                }
            }

            // Runs for both approved and declined responses.
            await RemoveCardAsync(true).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles a card decline after online processing: when the host had approved, a reversal
        /// is queued and, in all cases within that branch, the response is rewritten as a decline.
        /// A host-declined response only gets log entries.
        /// </summary>
        void PostHostProcessingCardDecline(IHostResponse hostResponse)
        {
            Log.Certification("[GENAC2 -> Declined by card after online approval] EMV transaction declined by card after online processing. A reversal has been queued.");
            hostResponse.LogMessages.Add("EMV transaction declined by card after online processing");
            Log.Info("EMV transaction declined by card after online processing", TransactionData);

            // ReSharper disable once InvertIf
            if (hostResponse.IsApproved)
            {
                try
                {
                    hostResponse.LogMessages.Add("The transaction was approved online but declined by card after online processing");
                    Log.Info("The transaction was approved online but declined by card after online processing", TransactionData);

                    // The reversal uses the host-approved amount and transaction id before
                    // SetPostHostResponseForDeclineAfterOnlineApproval clears them in the finally
                    // block.
                    QueueReversal(hostResponse);

                    hostResponse.LogMessages.Add("A request to reverse the online approval has been queued");
                    Log.Info("A request to reverse the online approval has been queued", TransactionData);
                }
                catch (Exception reversalException)
                {
                    hostResponse.LogMessages.Add("An error occured queueing the reversal");
                    Log.Error("An error occured queueing the reversal", reversalException, TransactionData);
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
        /// Handles a card approval after online processing. A host decline or failure queues a
        /// force so the host records the approval, and issuer script results are queued as a
        /// transaction update when the host asked for one.
        /// </summary>
        void PostHostProcessingCardApprove(IHostResponse hostResponse, TlvCollection tags)
        {
            var message = "EMV transaction approved by card after online processing";

            Log.Certification("[GENAC2 -> Approved by card after online approval] " + message + ".");
            hostResponse.LogMessages.Add(message);
            Log.Info(message, TransactionData);
            if (!hostResponse.IsApproved)
            {
                QueueForce();
                var logMsg = "The transaction was declined online or failed to be processed online but was approved by the card after online attempt, so a request to force the online approval has been queued";
                hostResponse.LogMessages.Add(logMsg);
                Log.Info(logMsg, TransactionData);
            }

            // The update is queued only when the host requested it and the finalized tags contain
            // issuer script results.
            if (hostResponse.TransactionUpdateRequired)
            {
                if(HasIssuerScriptsResult(tags))
                {
                    QueueTransactionUpdate(hostResponse, tags);
                }
            }
        }

        private bool HasIssuerScriptsResult(TlvCollection tags)
        {
            return tags.ContainsKey(EmvTag.IssuerScriptResults);
        }

        /// <summary>
        /// Queues a transaction update carrying only the issuer script results tag, keyed by the
        /// transaction's RequestId Guid and the host transaction id.
        /// </summary>
        private void QueueTransactionUpdate(IHostResponse hostResponse, TlvCollection tags)
        {
            var tlvCollection = new TlvCollection();
            tlvCollection.Add(new KeyValuePair<EmvTag, byte[]>(EmvTag.IssuerScriptResults, tags[EmvTag.IssuerScriptResults]));

            var transactionUpdateRequestDto = new TransactionUpdateRequestDto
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
                IssuerScriptResults = tlvCollection
            };

            this._channelMessagePublisher.CreateAndSaveAutoPublishingMessage(transactionUpdateRequestDto, new Guid(TransactionData.RequestId), Channel.PostTransactionUpdateToHost);

            string message;
            message = "Queued TransactionUpdate. TransactionId:[" + transactionUpdateRequestDto.TransactionId + "] RequestId:[" + TransactionData.RequestId + "]";
            Log.Info(message, TransactionData);
            Log.Certification(message);
        }


        /// <summary>
        /// Handles finalized tags that are null or empty: the error is logged and, if the host
        /// approved, a reversal is queued and the response is rewritten as a decline, as after a
        /// finalize exception.
        /// </summary>
        void PostHostProcessingMissingTags(IHostResponse hostResponse)
        {
            var message = "An error occurred while completing EMV transaction, tags are missing or empty";
            Log.Certification(message);
            hostResponse.LogMessages.Add(message);
            Log.Error(message, TransactionData);

            // ReSharper disable once InvertIf
            if (hostResponse.IsApproved)
            {
                try
                {
                    hostResponse.LogMessages.Add("The transaction was approved online but an error occurred in post host processing");
                    Log.Info("The transaction was approved online but an error occurred in post host processing", TransactionData);
                    QueueReversal(hostResponse);
                    hostResponse.LogMessages.Add("A request to reverse the online approval has been queued");
                    Log.Info("A request to reverse the online approval has been queued", TransactionData);
                }
                catch (Exception exception)
                {
                    hostResponse.LogMessages.Add("An error occured queueing the reversal");
                    Log.Error("An error occured queueing the reversal", exception, TransactionData);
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
        /// Captures a signature outside card finalization when a signature is required and the host
        /// approved. A pad without signature entry leads to not-supported-by-pad on unattended
        /// lanes and not-required-by-payment-type otherwise. A cardholder cancel is recorded as a
        /// status; other pin pad errors propagate.
        /// </summary>
        private async Task GetSignatureData(IHostResponse hostResponse)
        {
            // ReSharper disable once InvertIf
            if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired() && hostResponse.IsApproved)
            {
                if (!LaneContext.PinPad.CanDoSignatureEntry)
                {
                    TransactionData.SignatureStatusCodeDto = TransactionData.Lane.Config.PinPad.IsUnattended ? SignatureStatusCodeDto.SignatureRequiredNotSupportedByPinPad : SignatureStatusCodeDto.SignatureNotRequiredByPaymentType;
                }
                else
                {
                    try
                    {
                        GetSignatureEntryBeginningEventArgs signatureEvents = GetSignatureEntryBeginningEvent(hostResponse);

                        TransactionData.SignatureData = await LaneContext.PinPad.GetSignatureEntryAsync(signatureEvents)
                                                            .ConfigureAwait(false);
                        
                        // ReSharper disable once InvertIf
                        if (TransactionData.SignatureData != null)
                        {
                            // The status is set to SignatureRequired only when the pad returned an
                            // image; a null result leaves the previous status.
                            TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
                        }
                    }
                    catch (PinPadException e)
                    {
                        // Only cardholder cancellation is absorbed; any other pin pad exception is
                        // rethrown.
                        if (e.Status == TransactionFlowStatus.CancelledByCardholder)
                        {
                            TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                            Log.Debug("Cardholder cancelled getting the signature", TransactionData);
                            return;
                        }

                        throw;
                    }
                }
            }
            else  if (!hostResponse.IsApproved)
            {
                // A host decline always clears the signature requirement, even when the signature
                // status did not require one.
                TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByThresholdAmount;
            }
        }
    }
}
