/*
 * Finishes a QuickChip transaction after the host step, picking one of two paths from the lane's
 * QuickChip flags. When the transaction is QuickChip, not a pre-read and waiting for an amount, it
 * captures a signature if one is needed, waits for the card to be removed, shows an approved or
 * declined message, pauses and may reset the PIN pad. Every other flag combination, including
 * missing QuickChip data, takes the pre-read path. That path hands a locally built approved
 * response to the custom flow, waits for the card and may show a waiting prompt. Any exception is
 * logged and cancels the transaction, and it is not rethrown.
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
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <summary>
    /// Pre-read Post-host processing operation
    /// </summary>
    public class PreReadPostHostProcessingOperation : Operation<IPreReadPostHostProcessingDto>
    {
        public override async Task ExecuteAsync(IPreReadPostHostProcessingDto data)
        {
            try
            {
                // Missing QuickChip data counts as false for all three flags, which sends
                // execution down the pre-read path below.
                var preRead = data.CustomFlow.LaneContext.QuickChipData?.PreRead ?? false;
                var quickChip = data.CustomFlow.LaneContext.QuickChipData?.QuickChip ?? false;
                var waitingForAmount = data.CustomFlow.LaneContext.QuickChipData?.WaitingForAmount ?? false;
                if (!preRead && quickChip && waitingForAmount)//Post-Host-Processing
                {
                    // Signature capture runs before the card check and the result message, so its
                    // status is settled first; PIN pad errors other than cancel or timeout reach
                    // the outer catch.
                    await GetSignatureData(data.HostResponse, data);
                    if (await PinPadHelper.CheckIfACardIsInsertedAsync(data.Lane))
                    {
                        // Lane status is set to card-present before waiting for removal, using the
                        // enhanced variant when configuration asks for it.
                        data.Lane.LaneStatus = data.Lane.Config.Application.EnhancedLaneStatus ? LaneStatus.CardDuringEnhanced : LaneStatus.IdleWithCard;
                        await PinPadHelper.WaitToRemoveCardAsync(data.Lane);
                    }

                    var messagesForPinPad = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);
                    await PinPadHelper.ShowPinPadMessageAsync(data.HostResponse?.StatusCode == TransactionFlowStatus.Approved ? messagesForPinPad.Approved : messagesForPinPad.Declined, data.Lane);
                    // A declined host answer marks the signature as cancelled by the cardholder
                    // whatever capture did.
                    if (!data.HostResponse.IsApproved && data.HostResponse.StatusCode == TransactionFlowStatus.Declined)
                        data.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;

                    // The 2000 ms pause sits between the result message and any reset.
                    await Task.Delay(2000);

                    // The reset is skipped only for contact chip entry on a pad that does not wait
                    // for card removal; any other entry, or a waiting pad, resets.
                    if (!(((IHostDataDto)data)?.EntryMode == TransactionDataEntryModeDto.ContactIcc) || data.Lane.PinPad.WaitForCardToBeRemoved)
                    {
                        if (((IHostDataDto)data)?.EntryMode == TransactionDataEntryModeDto.ContactlessIcc && data.Lane.PinPad.Type == PinPadType.V400c)
                        {
                            // On a V400c after contactless entry, EMV resume data is set on the
                            // pad before the reset.
                            await data.Lane.PinPad.SetEmvTDataToResumeEmvAsync().ConfigureAwait(false);
                        }
                        await PinPadHelper.ResetPinPadAsync(data.Lane);
                    }

                    return;
                }

                Log.Trace("Post host processing for pre-read", data);
                // The incoming host response is replaced with the locally built approved one
                // before the custom flow finalizes the pre-read.
                data.HostResponse = BuildSuccessfulHostResponse(data);
                Log.Trace("Finalizing QuickChip Pre-read transaction");
                var postHostProcessResult = await data.CustomFlow.PostHostProcessingPreReadAsync(data.HostResponse);
                // Only a Failed result resets the pad; the result is stored on the data either
                // way.
                if (postHostProcessResult == OfflineProcessingResult.Failed)
                {
                    Log.Debug("Resetting PIN pad after pre-read post-host processing error");
                    await data.Lane.PinPad.ResetAsync();
                }

                Log.Debug("Pre-Read Post-host process result is " + postHostProcessResult, data);
                Log.Trace(LogMessages.BuildTransactionResponse, data);

                data.PostHostProcessingResult = postHostProcessResult;

                // Card removal is awaited before any waiting-for-amount prompt appears.
                await CheckAndWaitForCard(data);

                if (preRead)
                {
                    // The prompt shows only for a pre-read whose entry was not contact chip, or
                    // whose pad waits for removal, and whose finalization did not fail.
                    if (!(((IHostDataDto)data)?.EntryMode == TransactionDataEntryModeDto.ContactIcc) || data.Lane.PinPad.WaitForCardToBeRemoved)
                    {
                        if (postHostProcessResult != OfflineProcessingResult.Failed)
                        {
                            await data.CustomFlow.LaneContext.PinPad.ShowPinPadMessageAsync("Waiting for Amount");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Pre-Read PostHostProcessing failed", ex, data);
                await PinPadHelper.CancelTransactionAsync(data.Lane, TransactionFlowStatus.Error);
                // The exception is not rethrown; a signature status that still requires a
                // signature becomes the PIN pad error variant.
                if (data.SignatureStatusCodeDto.SignatureIsRequired()) data.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
            }
        }

        /// <summary>
        /// Builds an approved response with no host round trip: response code "00", approved amount
        /// 1.0, card logo from the account number, empty identifiers, current UTC time and the
        /// pre-read response code.
        /// </summary>
        private HostResponse BuildSuccessfulHostResponse(IPreReadPostHostProcessingDto data)
        {
            // The EMV tags hold two fixed entries: tag 0x89 with a single zero byte, and tag 0x8A
            // with a two-byte value.
            var tlvCollection = new TlvCollection();
            tlvCollection.Add(new KeyValuePair<EmvTag, byte[]>((EmvTag)0x89, new byte[1]));
            tlvCollection.Add(new KeyValuePair<EmvTag, byte[]>((EmvTag)0x8A, new byte[] { 0x5A, 0x33 }));

            HostResponse hostResponse = new HostResponse()
            {
                HostApprovalNumber = string.Empty,
                HostApprovedAmount = 1.0m,
                HostCardLogo = CardLogo.Get(data.AccountNumber),
                EmvTags = tlvCollection,
                HostPaymentAccountId = string.Empty,
                HostPaymentAccountReferenceNumber = string.Empty,
                HostPaymentBrand = string.Empty,
                HostRawResponse = string.Empty,
                TriPosHostResponseCode = TriPosHostResponseCode.PreReadTransaction,
                HostResponseCode = "00",
                HostResponseMessage = string.Empty,
                HostTransactionDateTime = DateTime.UtcNow,
                HostTransactionId = string.Empty,
                HostReferenceNumber = string.Empty,
                HostRequestWasApproved = true,
                IsApproved = true,
                StatusCode = TransactionFlowStatus.Approved,
                LogMessages = new List<string>()
            };
            return hostResponse;
        }

        /// <summary>
        /// Declared virtual, so a derived operation can replace it; it reads the lane from the
        /// custom flow's context rather than from data.Lane.
        /// </summary>
        protected virtual async Task CheckAndWaitForCard(IPreReadPostHostProcessingDto data)
        {
            if (await PinPadHelper.CheckIfACardIsInsertedAsync(data.CustomFlow.LaneContext))
            {
                data.CustomFlow.LaneContext.LaneStatus = data.CustomFlow.LaneContext.Config.Application.EnhancedLaneStatus ? LaneStatus.CardDuringEnhanced : LaneStatus.IdleWithCard;
                await PinPadHelper.WaitToRemoveCardAsync(data.CustomFlow.LaneContext);
            }
        }

        /// <summary>
        /// Changes the signature status only when a signature is required and the host approved, or
        /// when the host did not approve; an approved response that needs no signature leaves the
        /// status unchanged.
        /// </summary>
        private async Task GetSignatureData(IHostResponse hostResponse, IPreReadPostHostProcessingDto TransactionData)
        {
            if (TransactionData.SignatureStatusCodeDto.SignatureIsRequired() && hostResponse.IsApproved)
            {
                if (!TransactionData.Lane.PinPad.CanDoSignatureEntry)
                {
                    // A pad that cannot take signatures makes the signature not required, blamed
                    // on the unattended setting or on the payment type.
                    TransactionData.SignatureStatusCodeDto = TransactionData.Lane.Config.PinPad.IsUnattended ? SignatureStatusCodeDto.SignatureNotRequiredByUnattendedPinPad : SignatureStatusCodeDto.SignatureNotRequiredByPaymentType;
                    return;
                }

                try
                {
                    var getSignatureBeginningEvent = GetSignatureEntryBeginningEvent(hostResponse, TransactionData);
                    // GotoIdle is cleared before capture; the result message, pause and reset are
                    // left to ExecuteAsync.
                    getSignatureBeginningEvent.GotoIdle = false;
                    TransactionData.SignatureData = await TransactionData.Lane.PinPad.GetSignatureEntryAsync(getSignatureBeginningEvent).ConfigureAwait(false);
                    // A null capture leaves the status unchanged, so it still reads as required.
                    if (TransactionData.SignatureData != null)
                    {
                        TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
                    }
                }
                catch (PinPadException ex) when (ex.Status == TransactionFlowStatus.SignatureEntryCancelled)
                {
                    TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                    Log.Debug("Cardholder cancelled getting the signature", TransactionData);
                }
                catch (PinPadException ex) when (ex.Status == TransactionFlowStatus.Timeout)
                {
                    // Both a pad timeout and a TimeoutException leave the signature marked
                    // required rather than cancelled.
                    TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
                    Log.Debug("PIN pad timed out getting the signature", TransactionData);
                }
                catch (TimeoutException)
                {
                    TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired;
                    Log.Debug("PIN pad timed out while getting the signature", TransactionData);
                }
                catch (PinPadException)
                {
                    // Any other PIN pad error goes on to the catch in ExecuteAsync, which cancels
                    // the transaction.
                    throw;
                }
            }
            else if (!hostResponse.IsApproved)
            {
                TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
            }
        }

        internal GetSignatureEntryBeginningEventArgs GetSignatureEntryBeginningEvent(IHostResponse hostResponse, IPreReadPostHostProcessingDto TransactionData)
        {
            // The prompt is the host response message upper-cased with the invariant culture, for
            // example "sign below" becomes "SIGN BELOW"; a null or blank message falls back to the
            // localized Signature prompt.
            var getSignatureBeginningEvent = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.CaptureIfRequired)
            {
                Format = TransactionData.Lane.Config.Transaction.SignatureFormat,
                Prompt = !string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage) ? hostResponse.HostResponseMessage.ToUpper(CultureInfo.InvariantCulture) : new PinPadPromptMessagesLocalized(TransactionData.Lane.PinPad.CultureInfo).Signature
            };

            return getSignatureBeginningEvent;
        }
    }
}
