/*
 * Runs the host step of a payment only when there is no host response yet, dynamic currency
 * conversion is enabled, or the express response message reads "pending". In that case the
 * storable-determination operation decides whether the transaction is handled offline. Offline
 * transactions get a synthetic approved response, pin pad post-host processing and
 * store-and-forward. Online ones go to the host, and a timeout or error while the connection is
 * down sends them back through the offline decision. Non-storable outcomes get a synthetic
 * declined response. When a final host response already exists, only some quick chip lanes show
 * the result and reset the pin pad.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using TriPos.Hosts;
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <summary>
    /// Used when the host needs to be conditionally delayed until after a quick chip check.
    /// </summary>
    public class StandardDelayedHostProcessingOperation : Operation<IStandardDelayedHostProcessingDto>
    {
        private readonly IOperation<IHostProcessingDto> _hostProcessingOperation;
        private readonly IOperation<IPinPadPostHostProcessingDto> _pinPadPostHostProcessingOperation;
        private readonly IOperation<IStoreAndForwardDto> _handleStoredTransactionOperation;
        private readonly IOperation<IStorableTransaction> _determineStorableOperation;
        /// <summary>
        /// The IsOnline value is read at several points: it chooses the online path, decides
        /// whether a host timeout counts as a communication error, and decides whether a reversal
        /// is sent.
        /// </summary>
        private readonly HostConnectionStatus _hostConnectionStatus;

        private const int FinalizeOfflineProcessingDelay = 3000;
        /// <summary>
        /// Thrown by the offline path when pin pad post-host processing does not return
        /// OfflineProcessingResult.Ok.
        /// </summary>
        private const string TransactionFlowExceptionMessage = "The transaction is cancelled due to an unexpected post-host processing result.";

        /// <inheritdoc cref="StandardDelayedHostProcessingOperation"/>
        public StandardDelayedHostProcessingOperation(IOperation<IHostProcessingDto> hostProcessing,
            IOperation<IPinPadPostHostProcessingDto> pinPadPostHostProcessing,
            IOperation<IStoreAndForwardDto> handleStoredTransaction,
            IOperation<IStorableTransaction> determineStorableOperation,
            HostConnectionStatus hostConnectionStatus)
        {
            _hostProcessingOperation = hostProcessing;
            _pinPadPostHostProcessingOperation = pinPadPostHostProcessing;
            _handleStoredTransactionOperation = handleStoredTransaction;
            _determineStorableOperation = determineStorableOperation;

            _hostConnectionStatus = hostConnectionStatus;
        }

        /// <inheritdoc />
        public override async Task ExecuteAsync(IStandardDelayedHostProcessingDto data)
        {
            // A missing lane, config or transaction section counts as DCC disabled instead of
            // throwing.
            var isDynamicCurrencyConversionEnabled = data.Lane?.Config?.Transaction?.IsDynamicCurrencyConversionEnabled ?? false;

            var expressResponseMessage = data.HostResponse?.ExpressResponseMessage;

            // The pending check lowercases both sides, so "PENDING" and "Pending" both match. Any
            // other non-empty message with DCC off skips to the display-only branch below.
            if (data.HostResponse == null || isDynamicCurrencyConversionEnabled ||
                (!string.IsNullOrEmpty(expressResponseMessage) && expressResponseMessage.ToLower() == TransactionFlowStatus.Pending.ToString().ToLower()))
            {
                // This is set only by the catch below, so the recovery work runs after the try
                // block has ended.
                var isNonStorable = false;

                try
                {
                    // Cloud deployments never store offline, so the storable check is skipped and
                    // the transaction always takes the online path.
                    if (EnvironmentUtility.IsCloud())
                    {
                        data.CustomFlow.IsOfflineTransaction = false;
                    }
                    else
                    {
                        // The decision is read back from data.CustomFlow.IsOfflineTransaction on
                        // the next line.
                        await ((IOperation)_determineStorableOperation).ExecuteAsync(data);
                    }

                    if (data.CustomFlow.IsOfflineTransaction)
                    {
                        await ProcessOfflineTransactionAsync(data);
                    }
                    else if (_hostConnectionStatus.IsOnline || EnvironmentUtility.IsCloud())
                    {
                        // ProcessOnlineTransactionAsync applies the same gate as the outer
                        // condition, so the host operation runs here.
                        await ProcessOnlineTransactionAsync(data);

                        // True only for a Timeout or Error status while the connection is now
                        // offline. Cloud is excluded, so cloud never falls back to storing.
                        if (CommunicationError(data) && !EnvironmentUtility.IsCloud())
                        {
                            // The storable decision is re-run because the host attempt failed
                            // after the first check.
                            await ((IOperation)_determineStorableOperation).ExecuteAsync(data);

                            if (data.CustomFlow.IsOfflineTransaction)
                            {
                                // Saved because createReversalRequest changes TransactionType on
                                // the same DTO, and the original value must be restored before
                                // offline processing.
                                var requestId = data.RequestId;
                                var transactionType = data.TransactionType;

                                if (!_hostConnectionStatus.IsOnline)
                                {
                                    // The reversal is queued only if the host is still
                                    // unreachable. It uses the same object with TransactionType
                                    // set to Reversal.
                                    await ((IOperation)_handleStoredTransactionOperation).ExecuteAsync(createReversalRequest(data, requestId)).ConfigureAwait(false);

                                    // Restores the original type so the offline path stores the
                                    // sale, not a reversal.
                                    data.TransactionType = transactionType;
                                }

                                await ProcessOfflineTransactionAsync(data).ConfigureAwait(false);
                            }
                            else
                            {
                                await HandleNonStorableTransactionAsync(data);
                            }
                        }
                        else
                        {
                            // This is the normal online outcome: pin pad post-host processing runs
                            // with the real host response.
                            await _pinPadPostHostProcessingOperation.ExecuteAsync(data);

                            // Card removal may be needed after any quick chip stage (pre-read,
                            // quick chip, waiting for amount), or for BLE entry on a lane with
                            // quick chip enabled in config.
                            var isCardRemovedRequired = (data.CustomFlow.LaneContext.QuickChipData?.PreRead ?? false) ||
                                (data.CustomFlow.LaneContext.QuickChipData?.QuickChip ?? false) ||
                                (data.CustomFlow.LaneContext.QuickChipData?.WaitingForAmount ?? false) ||
                                (data.EntryMode == TransactionDataEntryModeDto.Ble &&
                                 (data.CustomFlow.LaneContext.QuickChipData?.IsQuickChipEnabledInConfig ?? false));

                            if (isCardRemovedRequired)
                            {
                                // External-device entry never waits for card removal. A null
                                // CardData still goes on to the insertion check.
                                isCardRemovedRequired = (data.CardData == null || data.CardData.EntryMode != TransactionDataEntryModeDto.ExternalDevice);
                                if (isCardRemovedRequired)
                                {
                                    // The wait happens only if a card is actually detected in the
                                    // reader.
                                    isCardRemovedRequired = await PinPadHelper.CheckIfACardIsInsertedAsync(data.Lane);
                                }

                                if (isCardRemovedRequired)
                                {
                                    // With enhanced lane status the lane reports Reset while
                                    // waiting; otherwise it reports ProcessingTransactions.
                                    data.Lane.LaneStatus = data.Lane.Config.Application.EnhancedLaneStatus ? LaneStatus.Reset : LaneStatus.ProcessingTransactions;
                                    await PinPadHelper.WaitToRemoveCardAsync(data.Lane);
                                }

                                // The reset is skipped only for BLE entry when the pin pad does
                                // not wait for card removal. The same rule appears in the other
                                // reset paths.
                                if (data.EntryMode != TransactionDataEntryModeDto.Ble || data.Lane.PinPad.WaitForCardToBeRemoved)
                                {
                                    await PinPadHelper.ResetPinPadAsync(data.Lane);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The host is unreachable and the transaction is not offline-storable, so
                        // it is declined locally.
                        await HandleNonStorableTransactionAsync(data);
                    }
                }
                catch (NonStorableTransactionException)
                {
                    // Any step in the try block that throws this exception ends here. Other
                    // exceptions, such as TransactionFlowException, propagate to the caller.
                    isNonStorable = true;
                }

                if (isNonStorable)
                {
                    // The null checks on CustomFlow matter here because this path also covers
                    // failures that happened before CustomFlow was used.
                    var isStandAloneQuickChip = data.CustomFlow != null && data.CustomFlow.LaneContext != null &&
                        data.CustomFlow.LaneContext.PinPad.IsStandAloneQuickChip;

                    // Quick chip flows show the result themselves instead of running post-host
                    // processing. A true isStandAloneQuickChip already implies that CustomFlow is
                    // non-null.
                    if ((data.CustomFlow != null && data.CustomFlow.IsQuickChip) || isStandAloneQuickChip)
                    {
                        data.CustomFlow.FailedToGoOnline = true;
                        // The failed response carries Declined status, so the prompt below picks
                        // the declined message.
                        data.HostResponse = BuildFailedToProcessOfflineHostResponse(data);

                        var messages = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);

                        await PinPadHelper.ShowPinPadMessageAsync(data.HostResponse?.StatusCode == TransactionFlowStatus.Approved ? messages.Approved : messages.Declined, data.Lane);

                        // Keeps the prompt on screen for two seconds before the pin pad is reset.
                        await Task.Delay(2000);

                        if ((data.EntryMode != TransactionDataEntryModeDto.Ble) || (data.Lane.PinPad.WaitForCardToBeRemoved))
                        {
                            await PinPadHelper.ResetPinPadAsync(data.Lane);
                        }
                    }
                    else
                    {
                        // Non-quick-chip flows get the full non-storable handling, including
                        // post-host processing with the declined response.
                        await HandleNonStorableTransactionAsync(data);
                    }
                }
            }
            else if (data != null && data.HostResponse != null)
            {
                // A final host response exists here. The result is shown only when quick chip is
                // enabled but no quick chip stage is active, and only when the transaction type's
                // name is defined in QuickChipTransactionType.
                if (data.Lane != null && data.Lane.QuickChipData != null && data.Lane.QuickChipData.IsQuickChipEnabledInConfig && !data.Lane.QuickChipData.PreRead &&
                   !data.Lane.QuickChipData.QuickChip && !data.Lane.QuickChipData.WaitingForAmount && Enum.IsDefined(typeof(QuickChipTransactionType), data.TransactionType.ToString()))
                {
                    var messages = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);

                    await PinPadHelper.ShowPinPadMessageAsync(data.HostResponse?.StatusCode == TransactionFlowStatus.Approved ? messages.Approved : messages.Declined, data.Lane);

                    await Task.Delay(2000);

                    // Post-host processing runs in this branch only for a zero-amount AddValue
                    // entered through an external device on a VXE pin pad.
                    if (data.EntryMode == TransactionDataEntryModeDto.ExternalDevice && data.Lane.PinPad.Type == PinPadType.VXE &&
                        data.TransactionType == TransactionType.AddValue && data.TotalAmount == 0.00M)
                    {
                        await _pinPadPostHostProcessingOperation.ExecuteAsync(data);
                    }

                    // Unlike the other paths, this reset does not check BLE entry or
                    // WaitForCardToBeRemoved.
                    await PinPadHelper.ResetPinPadAsync(data.Lane);
                }
            }
        }

        /// <summary>
        /// Mutates and returns the same DTO rather than a copy, so the caller must restore
        /// TransactionType afterwards.
        /// </summary>
        private IStandardDelayedHostProcessingDto createReversalRequest(IStandardDelayedHostProcessingDto reversalData, string requestId)
        {
            reversalData.TransactionType = TransactionType.Reversal;
            reversalData.RequestId = requestId;

            return reversalData;
        }

        /// <summary>
        /// Marks the flow as failed to go online and replaces the host response with a declined
        /// one. It then runs post-host processing, and either finalizes offline handling or resets
        /// the pin pad.
        /// </summary>
        private async Task HandleNonStorableTransactionAsync(IStandardDelayedHostProcessingDto data)
        {
            data.CustomFlow.FailedToGoOnline = true;
            data.HostResponse = BuildFailedToProcessOfflineHostResponse(data);

            await _pinPadPostHostProcessingOperation.ExecuteAsync(data).ConfigureAwait(false);

            if (data.CustomFlow.IsOfflineTransaction)
            {
                await PinPadFinalizeOfflineProcessingAsync(data).ConfigureAwait(false);
            }
            else if ((data.Lane != null) && (!(data.EntryMode == TransactionDataEntryModeDto.Ble) || (data.Lane.PinPad.WaitForCardToBeRemoved)))
            {
                await PinPadHelper.ResetPinPadAsync(data.Lane).ConfigureAwait(false);
            }
        }

        private async Task ProcessOnlineTransactionAsync(IStandardDelayedHostProcessingDto data)
        {
            var isDynamicCurrencyConversionEnabled = data.Lane?.Config?.Transaction?.IsDynamicCurrencyConversionEnabled ?? false;

            var expressResponseMessage = data.HostResponse?.ExpressResponseMessage;

            if (data.HostResponse == null || isDynamicCurrencyConversionEnabled ||
               (!string.IsNullOrEmpty(expressResponseMessage) && expressResponseMessage.ToLower() == TransactionFlowStatus.Pending.ToString().ToLower()))
            {
                await _hostProcessingOperation.ExecuteAsync(data).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A Timeout or Error status while the connection is still online is not treated as a
        /// communication error, so it takes the normal post-host path.
        /// </summary>
        private bool CommunicationError(IStandardDelayedHostProcessingDto data)
        {
            if (data.HostResponse != null && (data.HostResponse.StatusCode == TransactionFlowStatus.Timeout || data.HostResponse.StatusCode == TransactionFlowStatus.Error ))
            {              
                return !_hostConnectionStatus.IsOnline;
            }

            return false;
        }

        private async Task ProcessOfflineTransactionAsync(IStandardDelayedHostProcessingDto data)
        {
            // An empty or null indicator defaults to "0" before the transaction is stored.
            data.EstimatedAmountIndicator = string.IsNullOrEmpty(data.EstimatedAmountIndicator) ? "0" : data.EstimatedAmountIndicator;
            // The synthetic response approves the full TotalAmount with status QuickChip and
            // response code Offline.
            data.HostResponse = BuildSuccessfulHostResponse(data);

            // With this status the prompt below always resolves to the approved message.
            if (data.Lane != null && data.Lane.QuickChipData != null && data.Lane.QuickChipData.QuickChip && data.Lane.QuickChipData.WaitingForAmount)
            {
                var messages = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);

                await PinPadHelper.ShowPinPadMessageAsync(data.HostResponse?.StatusCode == TransactionFlowStatus.QuickChip ? messages.Approved : messages.Declined,
                    data.Lane);

                await Task.Delay(2000);
            }

            await _pinPadPostHostProcessingOperation.ExecuteAsync(data).ConfigureAwait(false);

            // The transaction is stored only after the pin pad accepts the offline result.
            // Otherwise TransactionFlowException is thrown, and ExecuteAsync does not catch it.
            if (data.PostHostProcessingResult == OfflineProcessingResult.Ok)
            {
                await ((IOperation)_handleStoredTransactionOperation).ExecuteAsync(data).ConfigureAwait(false);

                await PinPadFinalizeOfflineProcessingAsync(data).ConfigureAwait(false);
            }
            else
            {
                throw new TransactionFlowException(TransactionFlowExceptionMessage);
            }
        }

        private HostResponse BuildSuccessfulHostResponse(IHostProcessingDto data)
        {
            return new HostResponse()
            {
                HostApprovalNumber = string.Empty,
                HostApprovedAmount = data.TotalAmount,
                HostCardLogo = CardLogo.Get(data.AccountNumber),
                EmvTags = null,
                HostPaymentAccountId = string.Empty,
                HostPaymentAccountReferenceNumber = string.Empty,
                HostPaymentBrand = string.Empty,
                HostRawResponse = string.Empty,
                TriPosHostResponseCode = TriPosHostResponseCode.Offline,
                HostResponseMessage = string.Empty,
                HostTransactionDateTime = DateTime.UtcNow,
                HostTransactionId = string.Empty,
                HostReferenceNumber = string.Empty,
                HostRequestWasApproved = true,
                IsApproved = true,
                StatusCode = TransactionFlowStatus.QuickChip,
                LogMessages = new List<string>()
            };
        }

        /// <summary>
        /// Approved amount is 0, the response code is Rejected and the status is Declined. The card
        /// logo is still derived from the account number.
        /// </summary>
        private HostResponse BuildFailedToProcessOfflineHostResponse(IHostProcessingDto data)
        {
            return new HostResponse()
            {
                HostApprovalNumber = string.Empty,
                HostApprovedAmount = 0.00M,
                HostCardLogo = CardLogo.Get(data.AccountNumber),
                EmvTags = null,
                HostPaymentAccountId = string.Empty,
                HostPaymentAccountReferenceNumber = string.Empty,
                HostPaymentBrand = string.Empty,
                HostRawResponse = string.Empty,
                TriPosHostResponseCode = TriPosHostResponseCode.Rejected,
                HostResponseMessage = string.Empty,
                HostTransactionDateTime = DateTime.UtcNow,
                HostTransactionId = string.Empty,
                HostReferenceNumber = string.Empty,
                HostRequestWasApproved = false,
                IsApproved = false,
                StatusCode = TransactionFlowStatus.Declined,
                LogMessages = new List<string>()
            };
        }

        private async Task PinPadFinalizeOfflineProcessingAsync(IStandardDelayedHostProcessingDto data)
        {
            // The reset is skipped only for PreAuthCapture entered through an external device
            // outside a quick chip flow. For example, a keyed PreAuthCapture still resets.
            if (data.TransactionType != TransactionType.PreAuthCapture || data.EntryMode != TransactionDataEntryModeDto.ExternalDevice || data.CustomFlow.IsQuickChip)
            {
                if ((data.EntryMode != TransactionDataEntryModeDto.Ble) || (data.Lane.PinPad.WaitForCardToBeRemoved))
                {
                    await PinPadHelper.ResetPinPadAsync(data.Lane).ConfigureAwait(false);
                }
            }
        }

        private async Task ProcessTransactionDataAsync(IStandardDelayedHostProcessingDto data)
        {
            if (data.CustomFlow.IsOfflineTransaction)
            {
                await ProcessOfflineTransactionAsync(data).ConfigureAwait(false);
            }
            else if (_hostConnectionStatus.IsOnline || EnvironmentUtility.IsCloud())
            {
                await ProcessOnlineTransactionAsync(data).ConfigureAwait(false);

                if (CommunicationError(data) && !EnvironmentUtility.IsCloud())
                {
                     await HandleDirectCommunicationErrorAsync(data).ConfigureAwait(false);
                } 
                else 
                {
                    await _pinPadPostHostProcessingOperation.ExecuteAsync(data).ConfigureAwait(false);
                }
            }
            else
            {
                 await HandleNonStorableTransactionAsync(data).ConfigureAwait(false);
            }
        }
        
        private async Task HandleDirectCommunicationErrorAsync(IStandardDelayedHostProcessingDto data)
        {
            await ((IOperation)_determineStorableOperation).ExecuteAsync(data).ConfigureAwait(false);

            if (data.CustomFlow.IsOfflineTransaction)
            {
                await ProcessOfflineTransactionAsync(data).ConfigureAwait(false);
            }
            else
            {
                await HandleNonStorableTransactionAsync(data).ConfigureAwait(false);
            }
        }
    }
}
