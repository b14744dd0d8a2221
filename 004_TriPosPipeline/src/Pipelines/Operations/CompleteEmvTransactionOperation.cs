/*
 * Finishes an EMV chip transaction that was read ahead of the host call, without sending anything
 * to a host: it builds a host response locally and feeds it to the flow's post-host processing.
 * ExecuteAsync picks a path from the cloud and online state, the pre-read flag and the storable
 * check. An offline transaction gets an approved response and is handed to the stored-transaction
 * operation. A pre-read gets an approved response plus card-removal and prompt handling, and an
 * unreachable host gets a failure response. Every path writes data.HostResponse before post-host
 * processing reads it, and post-host processing saves its result on data.PostHostProcessingResult.
 */
namespace TriPos.Pipeline.Pipelines.Operations
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using TriPos.Hosts;
    using TriPos.Hosts.Common;
    using TriPos.PinPads.Ingenico.UPPDevice;
    using TriPos.Pipeline.Common;
    using TriPos.Pipeline.Pipelines.Dto;
    using TriPos.Shared.Common;
    using TriPos.Shared.Exceptions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Messaging;
    using TriPos.Shared.Models;
    using TriPos.Shared.Requests;
    using TriPos.Shared.Resources;
    using TriPos.Shared.Utilities;
    using PinPadHelper = TriPos.Pipeline.Common.PinPadHelper;

    public class CompleteEmvTransactionOperation : Operation<ICompleteEmvTransactionDto>
    {
        /// <summary>
        /// Runs only after an offline transaction's post-host processing returns Successful, and it
        /// receives the same data object.
        /// </summary>
        private readonly IOperation<IStoreAndForwardDto> handleStoredTransactionOperation;
        /// <summary>
        /// Its outcome is read back through data.CustomFlow.IsOfflineTransaction right after each
        /// call; it is skipped in the cloud and, on the first pass, for pre-reads.
        /// </summary>
        private readonly IOperation<IStorableTransaction> determineStorableOperation;
        /// <summary>
        /// IsOnline is read both to choose between the approval and failure paths and inside
        /// CommunicationError.
        /// </summary>
        private readonly HostConnectionStatus hostConnectionStatus;

        public CompleteEmvTransactionOperation(
            IOperation<IStoreAndForwardDto> handleStoredTransaction,
            IOperation<IStorableTransaction> determineStorableOperation,
            HostConnectionStatus hostConnectionStatus)
        {
            this.handleStoredTransactionOperation = handleStoredTransaction;
            this.determineStorableOperation = determineStorableOperation;
            this.hostConnectionStatus = hostConnectionStatus;
        }

        /// <summary>
        /// Does nothing when data.HostResponse is already set, so a transaction that already has a
        /// response passes through unchanged.
        /// </summary>
        public override async Task ExecuteAsync(ICompleteEmvTransactionDto data)
        {
            Log.Trace("Executing completion of QuickChip Pre-read.", data);
            if (data.HostResponse == null)
            {
                try
                {
                    // The lane is marked as busy with the PIN pad before any branch runs;
                    // EnhancedLaneStatus selects the more specific status.
                    data.CustomFlow.LaneContext.LaneStatus = data.CustomFlow.LaneContext.Config.Application.EnhancedLaneStatus
                        ? LaneStatus.ResumingEmv
                        : LaneStatus.PinPad;
                    // In the cloud the transaction is never treated as offline, so the first
                    // branch below cannot be taken there.
                    if (EnvironmentUtility.IsCloud())
                    {
                        data.CustomFlow.IsOfflineTransaction = false;
                    }
                    else if (!data.CustomFlow.IsPreRead)
                    {
                        await this.determineStorableOperation.ExecuteAsync(data);
                    }

                    // The three branches are exclusive: offline non-pre-read stores the
                    // transaction, pre-read completes locally, and the rest depend on host
                    // reachability.
                    if (data.CustomFlow.IsOfflineTransaction && !data.CustomFlow.IsPreRead)
                    {
                        await this.ProcessOfflineTransactionAsync(data);
                    }
                    else if (data.CustomFlow.IsPreRead)
                    {
                        data.HostResponse = this.BuildSuccessfulHostResponse(data);
                        Log.Trace("Finalizing QuickChip Pre-read transaction");
                        await this.PostHostProcessingForPreReadOperation(data);
                        // Card-removal waiting is skipped for the one PIN pad class excluded by
                        // this type test.
                        if (!(data.Lane.PinPad is IngenicoUppPinPad))
                        {
                            await this.CheckAndWaitForCard(data);
                        }

                        // The amount prompt is shown unless the card was read by contact chip and
                        // the pad does not wait for removal. For example, a swiped card always
                        // gets it, while a contact-chip card gets it only when
                        // WaitForCardToBeRemoved is true.
                        if (!(data is IHostDataDto &&
                              ((IHostDataDto)data).EntryMode == TransactionDataEntryModeDto.ContactIcc)
                            ||
                            data.Lane.PinPad.WaitForCardToBeRemoved)
                        {
                            // Swiped entries on a pad of the tested type first get their EMV data
                            // set so EMV processing can resume.
                            if (data is IHostDataDto &&
                                ((IHostDataDto)data).EntryMode == TransactionDataEntryModeDto.Swiped &&
                                data.Lane.PinPad.Type == PinPadType.Ingenico)
                            {
                                await data.Lane.PinPad.SetEmvTDataToResumeEmvAsync().ConfigureAwait(false);
                            }

                            await data.CustomFlow.LaneContext.PinPad.ShowPinPadMessageAsync("Waiting for Amount");
                        }
                    }
                    else
                    {
                        // With an online host or in the cloud, the transaction is approved locally
                        // unless a communication error is detected; otherwise the host is
                        // unreachable and the transaction is failed.
                        if (this.hostConnectionStatus.IsOnline || EnvironmentUtility.IsCloud())
                        {
                            // CommunicationError is false while HostResponse is null, as it is on
                            // entry to ExecuteAsync, so this path needs an earlier step to have
                            // set a response; it reruns the storable check and then stores or
                            // fails the transaction.
                            if (this.CommunicationError(data) && !EnvironmentUtility.IsCloud())
                            {
                                await this.determineStorableOperation.ExecuteAsync(data);
                                if (data.CustomFlow.IsOfflineTransaction)
                                {
                                    await this.ProcessOfflineTransactionAsync(data);
                                }
                                else
                                {
                                    await this.HandleNonStorableTransactionAsync(data);
                                }
                            }
                            else
                            {
                                // This is the same local approval as the pre-read path, but the
                                // card wait here is unconditional and the prompt depends only on
                                // WaitForCardToBeRemoved.
                                data.HostResponse = this.BuildSuccessfulHostResponse(data);
                                Log.Trace("Finalizing QuickChip Pre-read transaction");
                                await this.PostHostProcessingForPreReadOperation(data);
                                await this.CheckAndWaitForCard(data);
                                if (data.CustomFlow.LaneContext.PinPad.WaitForCardToBeRemoved)
                                {
                                    await data.CustomFlow.LaneContext.PinPad.ShowPinPadMessageAsync("Waiting for Amount");
                                }
                            }
                        }
                        else
                        {
                            await this.HandleNonStorableTransactionAsync(data);
                        }
                    }
                }
                catch (NonStorableTransactionException)
                {
                    await this.HandleNonStorableTransactionAsync(data);
                }
            }
        }

        /// <summary>
        /// Hands the data to the stored-transaction operation only if post-host processing reports
        /// Successful. Any other result, including the value left unchanged when post-host
        /// processing threw, raises TransactionFlowException.
        /// </summary>
        private async Task ProcessOfflineTransactionAsync(ICompleteEmvTransactionDto data)
        {
            data.HostResponse = this.BuildSuccessfulHostResponse(data);
            await this.PostHostProcessingForPreReadOperation(data);
            if (data.PostHostProcessingResult == OfflineProcessingResult.Successful)
            {
                await this.handleStoredTransactionOperation.ExecuteAsync(data);
            }
            else
            {
                throw new TransactionFlowException("The transaction is cancelled due to an unexpected post-host processing result.");
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed after cancelling the transaction on the PIN pad, so
        /// callers continue with PostHostProcessingResult left as it was before the call.
        /// </summary>
        private async Task PostHostProcessingForPreReadOperation(ICompleteEmvTransactionDto data)
        {
            try
            {
                Log.Trace("Post host processing for pre-read", data);
                var postHostProcessResult = await data.CustomFlow.PostHostProcessingPreReadAsync(data.HostResponse);
                // A PIN pad input error resets the device only when the pad waits for the card to
                // be removed.
                if (postHostProcessResult == OfflineProcessingResult.PinPadInputError
                    && data.Lane.PinPad.WaitForCardToBeRemoved)
                {
                    Log.Debug("Resetting PIN pad after pre-read post-host processing error");
                    await data.Lane.PinPad.ResetAsync();
                }

                Log.Debug($"Pre-Read Post-host process result is {postHostProcessResult}", data);
                Log.Trace(LogMessages.BuildTransactionResponse, data);
                data.PostHostProcessingResult = postHostProcessResult;
            }
            catch (Exception ex)
            {
                Log.Error("Pre-Read PostHostProcessing failed", ex, data);
                await PinPadHelper.CancelTransactionAsync(data.Lane, TransactionFlowStatus.CommError);
                // A signature that was required is recorded as SignatureRequiredPinPadError after
                // the failure; other signature states are left unchanged.
                if (data.SignatureStatusCodeDto.SignatureIsRequired())
                {
                    data.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                }
            }
        }

        /// <summary>
        /// FailedToGoOnline is set before post-host processing receives a declined response with
        /// UnableToGoOnline status.
        /// </summary>
        private async Task HandleNonStorableTransactionAsync(ICompleteEmvTransactionDto data)
        {
            data.CustomFlow.FailedToGoOnline = true;
            data.HostResponse = this.BuildFailedToProcessOfflineHostResponse(data);
            await this.PostHostProcessingForPreReadOperation(data);
        }

        /// <summary>
        /// The approval covers the full TotalAmount; all host identifiers are empty strings and the
        /// timestamp is the current UTC time.
        /// </summary>
        private HostResponse BuildSuccessfulHostResponse(IHostProcessingDto data)
        {
            // Post-host processing receives these fixed tags in place of host-sent ones: a
            // one-byte zero authorisation code and a constant two-byte response code.
            var emvTags = new TlvCollection
                              {
                                  new KeyValuePair<EmvTag, byte[]>(EmvTag.AuthorisationCode, new byte[1]),
                                  new KeyValuePair<EmvTag, byte[]>(EmvTag.AuthorisationResponseCode, new byte[] { 0x5a, 0x33 })
                              };

            return new HostResponse
                       {
                           HostApprovalNumber = string.Empty,
                           HostApprovedAmount = data.TotalAmount,
                           HostCardLogo = Common.CardLogo.Get(data.AccountNumber),
                           EmvTags = emvTags,
                           HostPaymentAccountId = string.Empty,
                           HostPaymentAccountReferenceNumber = string.Empty,
                           HostPaymentBrand = string.Empty,
                           HostRawResponse = string.Empty,
                           TriPosHostResponseCode = TriPosHostResponseCode.Approved,
                           HostResponseCode = "00",
                           HostResponseMessage = string.Empty,
                           HostTransactionDateTime = DateTime.UtcNow,
                           HostTransactionId = string.Empty,
                           HostReferenceNumber = string.Empty,
                           HostRequestWasApproved = true,
                           IsApproved = true,
                           StatusCode = TransactionFlowStatus.Processed,
                           LogMessages = new System.Collections.Generic.List<string>()
                       };
        }

        /// <summary>
        /// This is the failure counterpart of BuildSuccessfulHostResponse: zero approved amount, no
        /// EMV tags, a CommunicationError code and both approval flags false. HostResponseCode is
        /// left unset.
        /// </summary>
        private HostResponse BuildFailedToProcessOfflineHostResponse(IHostProcessingDto data)
        {
            return new HostResponse
                        {
                            HostApprovalNumber = string.Empty,
                            HostApprovedAmount = 0m,
                            HostCardLogo = Common.CardLogo.Get(data.AccountNumber),
                            EmvTags = null,
                            HostPaymentAccountId = string.Empty,
                            HostPaymentAccountReferenceNumber = string.Empty,
                            HostPaymentBrand = string.Empty,
                            HostRawResponse = string.Empty,
                            TriPosHostResponseCode = TriPosHostResponseCode.CommunicationError,
                            HostResponseMessage = string.Empty,
                            HostTransactionDateTime = DateTime.UtcNow,
                            HostTransactionId = string.Empty,
                            HostReferenceNumber = string.Empty,
                            HostRequestWasApproved = false,
                            IsApproved = false,
                            StatusCode = TransactionFlowStatus.UnableToGoOnline,
                            LogMessages = new System.Collections.Generic.List<string>()
                        };
        }

        /// <summary>
        /// True only when a response exists, its status is NoResponseFromHostControl or CommError,
        /// and the host is currently reported offline; a null response gives false.
        /// </summary>
        private bool CommunicationError(ICompleteEmvTransactionDto data)
        {
            if (data.HostResponse != null)
            {
                if ((data.HostResponse.StatusCode == TransactionFlowStatus.NoResponseFromHostControl ||
                     data.HostResponse.StatusCode == TransactionFlowStatus.CommError) &&
                    !this.hostConnectionStatus.IsOnline)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Waits for removal when there is no card data or the card was not swiped, and the PIN pad
        /// reports a card inserted. A swiped card returns at once without querying the pad, because
        /// the &amp;&amp; short-circuits.
        /// </summary>
        protected virtual async Task CheckAndWaitForCard(ICompleteEmvTransactionDto data)
        {
            if (((data as IHostDataDto)?.CardData == null
                 || data.CardData.EntryMode != TransactionDataEntryModeDto.Swiped)
                && await PinPadHelper.CheckIfACardIsInsertedAsync(data.CustomFlow.LaneContext))
            {
                // While the customer removes the card, the lane shows the signing status, or the
                // in-progress status when enhanced status is off.
                data.CustomFlow.LaneContext.LaneStatus = data.CustomFlow.LaneContext.Config.Application.EnhancedLaneStatus
                    ? LaneStatus.SigningEmv
                    : LaneStatus.TransactionInProgress;
                await PinPadHelper.WaitToRemoveCardAsync(data.CustomFlow.LaneContext);
            }
        }
    }
}
