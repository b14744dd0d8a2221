using System;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using TriPos.Hosts;
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;

namespace TriPos.Pipeline.Pipelines.Operations {
    /// <summary>
    /// Sends the transaction to the host, or stores it for later forwarding when it cannot go
    /// online and is storable, and then resets the reader.
    /// </summary>
    public class DelayedHostProcessingOperation : Operation<IDelayedHostProcessingDto> {
        private readonly IOperation<IHostProcessingDto> _hostProcessingOperation;
        private readonly IOperation<IPinPadPostHostProcessingDto> _pinPadPostHostProcessingOperation;
        private readonly IOperation<IStoreAndForwardDto> _handleStoredTransactionOperation;
        private readonly IOperation<IStorableTransaction> _determineStorableOperation;
        private readonly HostConnectionStatus _hostConnectionStatus;
        /// <summary>
        /// Never used in the shown code.
        /// </summary>
        private const int FinalizeOfflineProcessingDelay = 3000;
        private const string TransactionFlowExceptionMessage = "The transaction is cancelled due to an unexpected post-host processing result.";

        public DelayedHostProcessingOperation(
            IOperation<IHostProcessingDto> hostProcessing,
            IOperation<IPinPadPostHostProcessingDto> pinPadPostHostProcessing,
            IOperation<IStoreAndForwardDto> handleStoredTransaction,
            IOperation<IStorableTransaction> determineStorableOperation,
            HostConnectionStatus hostConnectionStatus) {
            _hostProcessingOperation = hostProcessing;
            _pinPadPostHostProcessingOperation = pinPadPostHostProcessing;
            _handleStoredTransactionOperation = handleStoredTransaction;
            _determineStorableOperation = determineStorableOperation;
            _hostConnectionStatus = hostConnectionStatus;
        }

        public override async Task ExecuteAsync(IDelayedHostProcessingDto data) {
            bool isDccEnabled = data.Lane?.Config?.Transaction?.IsDynamicCurrencyConversionEnabled == true;
            string responseMessage = data.HostResponse?.ExpressResponseMessage;
            // Host processing runs when there is no host response yet, when DCC is on, or when the
            // host is still waiting for currency selection; the text match ignores case.
            if (data.HostResponse == null || isDccEnabled || !string.IsNullOrEmpty(responseMessage) && responseMessage.ToLower() == TransactionFlowStatus.WaitingForCurrencySelection.ToString().ToLower()) {
                bool exceptionOccurred = false;
                try {
                    // Cloud deployments never store offline, so the storability check is skipped
                    // and the offline flag is cleared.
                    if (EnvironmentUtility.IsCloud()) {
                        data.CustomFlow.IsOfflineTransaction = false;
                    } else {
                        await _determineStorableOperation.ExecuteAsync(data);
                    }

                    if (data.CustomFlow.IsOfflineTransaction) {
                        await ProcessOfflineTransactionAsync(data);
                    } else if (_hostConnectionStatus.IsOnline || EnvironmentUtility.IsCloud()) {
                        await ProcessOnlineTransactionAsync(data);
                        // On a failed or timed-out reply with the host now offline, storability is
                        // checked again before deciding to store or decline.
                        if (CommunicationError(data) && !EnvironmentUtility.IsCloud()) {
                            await _determineStorableOperation.ExecuteAsync(data);
                            if (data.CustomFlow.IsOfflineTransaction) {
                                string originalRequestId = data.RequestId;
                                var originalTransactionType = data.TransactionType;

                                // When the host has gone offline, a reversal of the first attempt
                                // is stored under the same request id before the offline approval
                                // is stored.
                                if (!_hostConnectionStatus.IsOnline) {
                                    // Communication error but transaction is storable and host has since gone offline.
                                    // Now create a SAF request and store the message for later retry.
                                    await _handleStoredTransactionOperation.ExecuteAsync(createReversalRequest(data, originalRequestId)).ConfigureAwait(false);
                                    //restore original transaction type since it was set to reversal in createReversalRequest
                                    data.TransactionType = originalTransactionType;
                                }

                                // Runs whether or not the reversal was stored, as long as the
                                // transaction is storable.
                                await ProcessOfflineTransactionAsync(data).ConfigureAwait(false);
                            } else { //if Communication error but, transaction is not storable.
                                await HandleNonStorableTransactionAsync(data);
                            }
                        } else {
                            await _pinPadPostHostProcessingOperation.ExecuteAsync(data);

                            // If quick chip card but not pre-read, remove card here.
                            var isQuickChip = data.CustomFlow.LaneContext.QuickChipData?.PreRead == true ||
                                              data.CustomFlow.LaneContext.QuickChipData?.QuickChip == true ||
                                              data.CustomFlow.LaneContext.QuickChipData?.WaitingForAmount == true ||
                                              (data?.EntryMode == TransactionDataEntryModeDto.ContactIcc && data.CustomFlow.LaneContext.QuickChipData?.IsQuickChipEnabledInConfig == true);

                            if (isQuickChip) {
                                bool isNonPreReadFallback = data?.CardData?.EntryMode == TransactionDataEntryModeDto.MagStripeFallback;
                                // Fallback entry skips the reader query and treats the card as
                                // already removed.
                                bool cardStillPresent = !isNonPreReadFallback && await PinPadHelper.CheckIfACardIsInsertedAsync(data.Lane);

                                if (cardStillPresent) {
                                    data.Lane.LaneStatus = data.Lane.Config.Application.EnhancedLaneStatus ? LaneStatus.MessageAndLogo : LaneStatus.Logo;
                                    await PinPadHelper.WaitToRemoveCardAsync(data.Lane);
                                }
                                // Quick chip without waiting for removal skips the reset, because
                                // the lane is reset elsewhere and a second reset can upset the
                                // device.
                                if (data?.EntryMode == TransactionDataEntryModeDto.ContactIcc && !data.Lane.PinPad.WaitForCardToBeRemoved) {
                                    // Don't call reset pinpad a second time.
                                } else {
                                    await PinPadHelper.ResetPinPadAsync(data.Lane);
                                }
                            }
                        }
                    } else {
                        await HandleNonStorableTransactionAsync(data);
                    }
                } catch (NonStorableTransactionException) {
                    exceptionOccurred = true;
                };

                if (exceptionOccurred) {
                    // NOTE: if quick chip transaction, we still do this logic, we still need to reset pin pad, and sync up with host.
                    // These scenarios include deadlocks or timeouts. Fallback is handled later.
                    if (data.CustomFlow?.IsQuickChip == true || data.CustomFlow?.LaneContext?.PinPad.IsStandAloneQuickChip == true) {
                        // Set this so that if fallback transaction, we do not reverse it since QuickChip transactions are done on CP.
                        data.CustomFlow.FailedToGoOnline = true;
                        // The built response is always Declined, so the message shown below is
                        // always the declined text.
                        data.HostResponse = BuildFailedToProcessOfflineHostResponse(data);
                        var pinPadMessages = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);
                        await PinPadHelper.ShowPinPadMessageAsync(data.HostResponse?.StatusCode == TransactionFlowStatus.Approved ? pinPadMessages.Approved : pinPadMessages.Declined, data.Lane);
                        await Task.Delay(2000);
                        if (data?.EntryMode != TransactionDataEntryModeDto.ContactIcc || data.Lane.PinPad.WaitForCardToBeRemoved) {
                            await PinPadHelper.ResetPinPadAsync(data.Lane);  // Synchs host at this point.
                        }
                    } else {
                        await HandleNonStorableTransactionAsync(data);
                    }
                }
            } else if (data != null && data.HostResponse != null) {
                // Case of no host processing -- CurrencyConversion.
                if (data.Lane?.QuickChipData != null
                    && data.Lane.QuickChipData.IsQuickChipEnabledInConfig == true
                    && data.Lane.QuickChipData.PreRead == false
                    && data.Lane.QuickChipData.QuickChip == false
                    && data.Lane.QuickChipData.WaitingForAmount == false
                    && System.Enum.IsDefined(typeof(QuickChipTransactionType), data.TransactionType.ToString())) {
                    // Quick Chip transaction: show the result, then reset the lane.
                    var pinPadMessages = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);
                    await PinPadHelper.ShowPinPadMessageAsync(data.HostResponse?.StatusCode == TransactionFlowStatus.Approved ? pinPadMessages.Approved : pinPadMessages.Declined, data.Lane);
                    await Task.Delay(2000); // show APPROVED for 2 sec
                    await PinPadHelper.ResetPinPadAsync(data.Lane); // Synchs host
                }
            }
        }

        /// <summary>
        /// Need to build a top level create reversal type where the request ID and isSaf are set such that the origin reference will pick-up the original approved transaction. 
        /// Since these ids are set to pickup the original transaction, when the reversal is actually stored in the db, it will overwrite it since a reversal can't overwrite the approval.
        /// This special request is internal and is not needed if we didn't reset the request ID and IsSaf at this level. 
        /// SEE HostProcessingOperation: since we are setting reversal to the transaction type, the SAF setup will just work.
        /// </summary>
        private IDelayedHostProcessingDto createReversalRequest(IDelayedHostProcessingDto reversalData, string requestId) {
            // Changes the passed DTO in place and returns the same object, so the caller must
            // restore TransactionType afterward.
            reversalData.TransactionType = TransactionType.Reversal;
            reversalData.RequestId = requestId;
            return reversalData;
        }

        private async Task HandleNonStorableTransactionAsync(IDelayedHostProcessingDto data) {
            // The failure is recorded and a declined response is set before post-host processing,
            // so the reader shows a decline.
            data.CustomFlow.FailedToGoOnline = true;
            data.HostResponse = BuildFailedToProcessOfflineHostResponse(data);
            await _pinPadPostHostProcessingOperation.ExecuteAsync(data).ConfigureAwait(false);
            if (data.CustomFlow.IsOfflineTransaction) {
                await PinPadFinalizeOfflineProcessingAsync(data).ConfigureAwait(false);
            } else if (data.Lane != null) {
                // ignore if quick chip since it's already called from operations and we don't want to run into lane reset synchronization issues.
                if (data?.EntryMode != TransactionDataEntryModeDto.ContactIcc || data.Lane.PinPad.WaitForCardToBeRemoved) {
                    await PinPadHelper.ResetPinPadAsync(data.Lane).ConfigureAwait(false);
                }
            }
        }

        private async Task ProcessOnlineTransactionAsync(IDelayedHostProcessingDto data) {
            // Since DDC can be called after a host response has already occurred, only call this operation for non-host responsed data or DDC.
            bool isDccEnabled = data.Lane?.Config?.Transaction?.IsDynamicCurrencyConversionEnabled == true;
            string responseMessage = data.HostResponse?.ExpressResponseMessage;
            if (data.HostResponse == null ||
                isDccEnabled ||
                !string.IsNullOrEmpty(responseMessage) && responseMessage.ToLower() == TransactionFlowStatus.WaitingForCurrencySelection.ToString().ToLower()) {
                await _hostProcessingOperation.ExecuteAsync(data).ConfigureAwait(false);
            }
        }

        private bool CommunicationError(IDelayedHostProcessingDto data) {
            //if we have connectivity still (host processing resulted in Failed, a failed request or timeout) and we are offline
            return data.HostResponse != null &&
                   (data.HostResponse.StatusCode == TransactionFlowStatus.Failed || data.HostResponse.StatusCode == TransactionFlowStatus.HostRequestFailed ||
                    data.HostResponse.StatusCode == TransactionFlowStatus.ResponseTimeout) &&
                   !_hostConnectionStatus.IsOnline;
        }

        private async Task ProcessOfflineTransactionAsync(IDelayedHostProcessingDto data) {
            // The offline response is an OnlineForced approval for the full TotalAmount, with
            // empty host identifiers and no approval number.
            data.HostResponse = BuildSuccessfulHostResponse(data);

            // Give customers a chance to see statement if quickchip standalone mode.
            if (data.Lane?.QuickChipData?.QuickChip == true && data.Lane?.QuickChipData?.WaitingForAmount == true) {
                var pinPadMessages = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);
                await PinPadHelper.ShowPinPadMessageAsync(data.HostResponse?.StatusCode == TransactionFlowStatus.OnlineForced ? pinPadMessages.Approved : pinPadMessages.Declined, data.Lane);
                await Task.Delay(2000); // show APPROVED for 2 sec
            }

            await _pinPadPostHostProcessingOperation.ExecuteAsync(data).ConfigureAwait(false);
            // Storing happens only after post-host processing approves (the chip flows answer
            // Approved, the swipe flow Successful); any other result throws and nothing is stored.
            if (data.PostHostProcessingResult == OfflineProcessingResult.Approved || data.PostHostProcessingResult == OfflineProcessingResult.Successful) {
                await _handleStoredTransactionOperation.ExecuteAsync(data).ConfigureAwait(false);
                await PinPadFinalizeOfflineProcessingAsync(data).ConfigureAwait(false);
            } else {
                throw new TransactionFlowException(TransactionFlowExceptionMessage);
            }
        }

        private HostResponse BuildSuccessfulHostResponse(IHostProcessingDto data) {
            return new HostResponse {
                HostApprovalNumber = string.Empty,
                HostApprovedAmount = data.TotalAmount,
                HostCardLogo = TriPos.Pipeline.Common.CardLogo.Get(data.AccountNumber),
                EmvTags = null,
                HostPaymentAccountId = string.Empty,
                HostPaymentAccountReferenceNumber = string.Empty,
                HostPaymentBrand = string.Empty,
                HostRawResponse = string.Empty,
                TriPosHostResponseCode = TriPosHostResponseCode.Approved,
                HostResponseMessage = string.Empty,
                HostTransactionDateTime = DateTime.UtcNow,
                HostTransactionId = string.Empty,
                HostReferenceNumber = string.Empty,
                HostRequestWasApproved = true,
                IsApproved = true,
                StatusCode = TransactionFlowStatus.OnlineForced,
                LogMessages = new System.Collections.Generic.List<string>() };
        }

        /// <summary>
        /// A declined response with a zero approved amount, used whenever the transaction could not
        /// go online.
        /// </summary>
        private HostResponse BuildFailedToProcessOfflineHostResponse(IHostProcessingDto data) {
            return new HostResponse {
                HostApprovalNumber = string.Empty,
                HostApprovedAmount = 0.0M,
                HostCardLogo = TriPos.Pipeline.Common.CardLogo.Get(data.AccountNumber),
                EmvTags = null,
                HostPaymentAccountId = string.Empty,
                HostPaymentAccountReferenceNumber = string.Empty,
                HostPaymentBrand = string.Empty,
                HostRawResponse = string.Empty,
                TriPosHostResponseCode = TriPosHostResponseCode.Decline,
                HostResponseMessage = string.Empty,
                HostTransactionDateTime = DateTime.UtcNow,
                HostTransactionId = string.Empty,
                HostReferenceNumber = string.Empty,
                HostRequestWasApproved = false,
                IsApproved = false,
                StatusCode = TransactionFlowStatus.Declined,
                LogMessages = new System.Collections.Generic.List<string>() };
        }

        private async Task PinPadFinalizeOfflineProcessingAsync(IDelayedHostProcessingDto data) {
            // Deal with restart <Please remove card> on fallback request.
            if (data.TransactionType == TransactionType.Refund && data.EntryMode == TransactionDataEntryModeDto.MagStripeFallback && !data.CustomFlow.IsQuickChip) {
                // Don't do anything since defines an additional quickchip screen. DO NOTHING - no lane reset.
            } else if (data?.EntryMode == TransactionDataEntryModeDto.ContactIcc && !data.Lane.PinPad.WaitForCardToBeRemoved) {
                // Don't call reset lane a second time.
                // This avoids a second lane reset which can cause problems depending on the device.
            } else {
                // Reset errors are logged and swallowed so that an approved, already stored
                // offline transaction is not turned into a failure.
                try {
                    // NOTE: QuickChip will do a reset here ONLY IF the config specifies it.
                    await PinPadHelper.ResetPinPadAsync(data.Lane).ConfigureAwait(false);
                } catch (Exception e) { Log.Error(e.Message, e); }
            }
        }

        /// <summary>
        /// Not called anywhere in the shown code.
        /// </summary>
        private async Task ProcessTransactionDataAsync(IDelayedHostProcessingDto data) {
            if (data.CustomFlow.IsOfflineTransaction) {
                await ProcessOfflineTransactionAsync(data).ConfigureAwait(false);
            } else if (_hostConnectionStatus.IsOnline || EnvironmentUtility.IsCloud()) {
                await ProcessOnlineTransactionAsync(data).ConfigureAwait(false);
                if (CommunicationError(data) && !EnvironmentUtility.IsCloud()) {
                    await HandleDirectCommunicationErrorAsync(data).ConfigureAwait(false);
                } else {
                    await _pinPadPostHostProcessingOperation.ExecuteAsync(data).ConfigureAwait(false);
                }
            } else {
                await HandleNonStorableTransactionAsync(data).ConfigureAwait(false);
            }
        }

        private async Task HandleDirectCommunicationErrorAsync(IDelayedHostProcessingDto data) {
            await _determineStorableOperation.ExecuteAsync(data).ConfigureAwait(false);
            if (data.CustomFlow.IsOfflineTransaction) {
                await ProcessOfflineTransactionAsync(data).ConfigureAwait(false);
            } else {
                await HandleNonStorableTransactionAsync(data).ConfigureAwait(false);
            }
        }
    }
}
