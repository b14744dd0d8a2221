/*
 * Handles failures in a payment transaction pipeline by first trying to return the PIN pad to a
 * usable state and then turning the exception into an error response or rethrowing it.
 * HandleOperationExceptionAsync and HandleExceptionAsync each run device cleanup inside a try
 * block, log and swallow any cleanup failure, and then pass the exception to
 * FinishHandlingExceptions so the mapping still runs. BuildErrorResponse fills a
 * TransactionProcessResponse in a fixed order: transaction data, then host data or local defaults,
 * then EMV data, then the exception's message and status. The TData instance is the shared state:
 * its Lane, HostResponse and Response are read throughout, and Response is replaced with the built
 * error response.
 */
using System;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;

namespace TriPos.Pipeline.Pipelines
{
    /// <summary>
    /// Base for transaction pipelines whose data object carries the lane, card data and host
    /// response. TData must have a parameterless constructor and implement ITransactionPipelineDto.
    /// </summary>
    public abstract class TransactionPipelineBase<TInitialize, TData> : Pipeline<TInitialize, TData>
        where TInitialize : class, IRequestId where TData : class, ITransactionPipelineDto, new()
    {
        /// <summary>
        /// These two texts are appended to error logs to show whether data.Response had been set
        /// when the failure was handled.
        /// </summary>
        private const string NoProcessorRequestAttempted = "No processor request attempted.";
        private const string ProcessorRequestMade = "Processor request made.";
        private const string PinPadExceptionMsg = "A PIN pad exception occurred.";
        private const string TransactionFlowExceptionMsg = "A transaction flow exception occurred.";
        /// <summary>
        /// Passed to Mask with 0 when the local account number is copied into an error response.
        /// </summary>
        private const int AccountNumberMasking = 4;

        /// <summary>
        /// Null-tolerant cleanup path. The connection check runs only outside the cloud and only
        /// when lane, pad and config are all present. Prompt and card handling run only when a pad
        /// exists.
        /// </summary>
        protected override async Task HandleOperationExceptionAsync(Exception exception, TData data)
        {
            try
            {
                if (!EnvironmentUtility.IsCloud()&& data?.Lane?.PinPad != null && data.Lane.Config != null)
                {
                    Log.Debug($"Verifying PIN Pad connection for lane {data.Lane.Config.LaneId}", data);
                    await data.Lane.PinPad.CheckConnectionAfterExceptionAsync().ConfigureAwait(false);
                }

                if (data?.Lane != null)
                {
                    Log.Debug("Canceling transaction on PIN pad.", data.Lane);
                }

                if (data?.Lane?.PinPad != null)
                {
                    // The prompt comes before card removal so its message is shown before any
                    // reset done in ProcessCardRemoval.
                    await PinPadPrompt(data, exception);
                    await ProcessCardRemoval(data);
                }
            }
            catch (Exception)
            {
                // Cleanup failures are only logged so the exception below is still mapped into a
                // response.
                Log.Warn("Unable to cancel Transaction", data);
            }

            FinishHandlingExceptions(exception, data);
        }

        /// <summary>
        /// Unlike the operation handler, this path dereferences Lane, PinPad and Config without
        /// null checks. A missing lane throws inside the try and ends up as the warning below.
        /// </summary>
        protected override async Task HandleExceptionAsync(Exception exception, TData data)
        {
            try
            {
                if (!EnvironmentUtility.IsCloud())
                {
                    Log.Debug($"Verifying PIN Pad connection for lane {data.Lane.Config.LaneId}", data);
                    await data.Lane.PinPad.CheckConnectionAfterExceptionAsync().ConfigureAwait(false);
                }

                // Cancels with the current response's status if one exists; otherwise it uses
                // ExceptionEncountered.
                await PinPadHelper.CancelTransactionAsync(data.Lane, data.Response?.StatusCode ?? TransactionFlowStatus.ExceptionEncountered).ConfigureAwait(false);
            }
            catch (Exception)
            {
                Log.Warn("Unable to cancel Transaction", data);
            }

            FinishHandlingExceptions(exception, data);
        }

        /// <summary>
        /// Persistence, unsupported-payment and unsupported-card failures are logged and rethrown.
        /// PIN pad, flow, timeout and custom flow exceptions become an error response in
        /// data.Response. A null exception does nothing. For any other exception, an error response
        /// is built only if data.Response is already set; otherwise the exception is rethrown.
        /// </summary>
        private void FinishHandlingExceptions(Exception exception, TData data)
        {
            switch (exception)
            {
                case UnableToPersistTransactionException _:
                    Log.Error(exception, data);
                    throw exception;
                case UnsupportedPaymentTypeException _:
                case CardNotSupportedException _:
                    Log.Error(exception, data);
                    throw exception;
                case PinPadException pinPadException:
                    LogException(PinPadExceptionMsg, data, pinPadException);

                    data.Response = BuildErrorResponse(pinPadException, data.HostResponse, data);
                    break;
                case TransactionFlowException ex:
                    LogException(TransactionFlowExceptionMsg, data, ex);

                    data.Response = BuildErrorResponse(ex, data.HostResponse, data);
                    break;
                // A bare TimeoutException is wrapped in a flow exception with Timeout status, so
                // the response reports Timeout instead of a generic error.
                case TimeoutException _:
                    LogException(ErrorMessages.TransactionTimeout, data, exception);

                    var transactionFlowException = new TransactionFlowException(ErrorMessages.TransactionTimeout,
                        TransactionFlowStatus.Timeout);

                    data.Response = BuildErrorResponse(transactionFlowException, data.HostResponse, data);

                    break;
                // The message is kept, but the status is forced to Unknown.
                case CustomTransactionFlowException _:
                    var isProcessorRequestAttempted = data.Response == null ? NoProcessorRequestAttempted : ProcessorRequestMade;
                    Log.Error(exception.Message + " " + isProcessorRequestAttempted, exception, data);

                    var tfException = new TransactionFlowException(exception.Message, TransactionFlowStatus.Unknown);

                    data.Response = BuildErrorResponse(tfException, data.HostResponse, data);
                    break;
                case null:
                    return;
                // A non-null data.Response counts as a processor request having been made. In that
                // case the response is replaced by a generic ExceptionEncountered error rather
                // than the exception escaping.
                default:
                    var isAttempted = data.Response == null ? NoProcessorRequestAttempted : ProcessorRequestMade;
                    Log.Fatal(ExceptionMessages.ExceptionThrown + " " + isAttempted, exception, data);

                    if (data.Response != null)
                    {
                        data.Response = BuildErrorResponse(new TransactionFlowException(ExceptionMessages.Error, TransactionFlowStatus.ExceptionEncountered), data.HostResponse, data);
                    }
                    else
                    {
                        Log.Error(exception, data);
                        throw exception;
                    }

                    break;
            }
        }


        /// <summary>
        /// Each helper overwrites fields set by the previous one, so the order matters. The EMV
        /// step reads StatusCode to pick its required tags, so it must run after the host data
        /// step. The exception's status is applied last and is the final StatusCode. Example: host
        /// data with PostHostProcessingResult Declined sets OfflineDeclined, EMV data then uses the
        /// declined tag set, and the final status becomes ex.Status.
        /// </summary>
        internal TransactionProcessResponse BuildErrorResponse(TransactionFlowException ex, IHostResponse hostResponse, TData data)
        {
            Log.Debug("Building error response.", data);
            var processResponse = new TransactionProcessResponse();

            // populate processResponse with transaction data
            PopulateTransactionResponseWithTransactionData(processResponse, data);

            processResponse.StatusCode = ex.Status;

            // Populate transaction response with host response data, if the host reached out for a response
            if (hostResponse != null)
            {
                PopulateTransactionResponseWithHostResponseData(hostResponse, processResponse, data);
            }
            else
            {
                // With no host response, the result is marked not approved, with no raw response,
                // a local round-trip ("O") timestamp and ExceptionEncountered status.
                processResponse.Processor.ProcessorRequestFailed = false;
                processResponse.Processor.ProcessorRequestWasApproved = false;
                processResponse.Processor.RawResponse = null;
                processResponse.TransactionDateTime = DateTime.Now.ToString("O");
                processResponse.IsApproved = false;
                processResponse.StatusCode = TransactionFlowStatus.ExceptionEncountered;
            }

            PopulateTransactionResponseWithEmvData(processResponse, data);

            if (ex != null)
            {
                // The exception text is added to the processor log list. For host-backed
                // responses, that list was taken from hostResponse.LogMessages.
                processResponse.Processor.Logs.Add(ex.Message);
                processResponse.AddError(ex);
                processResponse.StatusCode= ex.Status;
            }

            return processResponse;
        }

        /// <summary>
        /// Copies local card and amount data. Lane.Config.Transaction must be non-null because
        /// currency, country and language are read from it.
        /// </summary>
        private void PopulateTransactionResponseWithTransactionData(TransactionProcessResponse processResponse, TData data)
        {
            // The masked account number and the BIN are copied only when an account number is
            // present. A blank number leaves both unset.
            if (!String.IsNullOrWhiteSpace(data.AccountNumber))
            {
                processResponse.AccountNumber = data.AccountNumber.Mask(0, AccountNumberMasking);
                processResponse.BinValue = data.BinValue;
            }

            processResponse.CardHolderName = data.CardHolderName;
            processResponse.PaymentType = data.PaymentType;
            processResponse.CashbackAmount = data.CashbackAmount;
            processResponse.ConvenienceFeeAmount = data.ConvenienceFeeAmount;
            processResponse.CreditSaleSignatureThresholdAmount = data.CreditSaleSignatureThresholdAmount;
            processResponse.CurrencyCode = data.Lane.Config.Transaction.CurrencyCode;
            processResponse.CountryCode = data.Lane.Config.Transaction.CountryCode;
            processResponse.Language = data.Lane.Config.Transaction.Language;
            processResponse.EntryMode = data.EntryMode.ParseToEnum<TransactionDataEntryModeDto>();
            processResponse.SignatureData = data.SignatureData;
            processResponse.SignatureStatusCodeDto = data.SignatureStatusCodeDto;
            processResponse.SubTotalAmount = data.OriginalAmount;
            processResponse.TipAmount = data.TipAmount;
            processResponse.TotalAmount = data.TotalAmount;
            processResponse.ExpirationMonth = data.ExpirationMonth;
            processResponse.ExpirationYear = data.ExpirationYear;

            // NonFinancialCard is reported only when the transaction expected a non-financial
            // card.
            if (data.NonFinancialExpected)
            {
                processResponse.NonFinancialCard = data.NonFinancialCard;
            }

            // Healthcare values or either kind of balance inquiry make the FSA field applicable.
            // With a BIN entry it is Used or NotUsed according to IsCardHealthcareCapable. Without
            // one it is Indeterminate. Example: a BalanceInquiry with HasBinEntry false gives
            // IndeterminateFsaCard.
            if ((data.Healthcare != null && data.Healthcare.HasValues || data.TransactionType == TransactionType.BalanceInquiry || data.TransactionType == TransactionType.BalanceInquiryRedeemable) && data.HasBinEntry)
            {
                processResponse.FsaCard = data.IsCardHealthcareCapable ? FsaCardUsed.Used : FsaCardUsed.NotUsed;
            }
            else if (data.Healthcare != null && data.Healthcare.HasValues || data.TransactionType == TransactionType.BalanceInquiry || data.TransactionType == TransactionType.BalanceInquiryRedeemable)
            {
                processResponse.FsaCard = FsaCardUsed.IndeterminateFsaCard;
            }
            else
            {
                processResponse.FsaCard = FsaCardUsed.NotApplicable;
            }
        }

        /// <summary>
        /// Emv is cleared first, so it stays null unless the transaction is a Refund, Return or
        /// PreAuth and the card data is contact chip data.
        /// </summary>
        private void PopulateTransactionResponseWithEmvData(TransactionProcessResponse processResponse, TData data)
        {
            processResponse.Emv = null;

            if (!IsEmvSupportedTransactionType(data)) return;

            if (!(data.CardData is ContactIccCardData dataIccCardData)) return;

            EmvTag[] requiredTags = null;

            // The declined tag set is requested only for OfflineDeclined. In every other case null
            // is passed for the required tags.
            if (processResponse.StatusCode == TransactionFlowStatus.OfflineDeclined)
            {
                requiredTags = EmvDto.RequiredDeclinedEmvTags;
            }

            processResponse.Emv = new EmvDto(dataIccCardData, requiredTags, data.Lane.Config.Emv);

            // PinBypassed is copied only when the data object implements the EMV response
            // interface.
            if (data is IBuildEmvTransactionProcessResponseDto dataCast)
            {
                processResponse.Emv.PinBypassed = dataCast.PinBypassed;
            }
        }


        /// <summary>
        /// Copies the host's reply into the response and then lets the post-host offline result
        /// override the status and approval.
        /// </summary>
        private void PopulateTransactionResponseWithHostResponseData(IHostResponse hostResponse, TransactionProcessResponse processResponse, TData data)
        {
            processResponse.ApprovedAmount = hostResponse.HostApprovedAmount;
            processResponse.ApprovalNumber = hostResponse.HostApprovalNumber;
            processResponse.CardLogo = hostResponse.HostCardLogo;
            processResponse.PaymentAccountId = hostResponse.HostPaymentAccountId;
            processResponse.PaymentAccountReferenceNumber = hostResponse.HostPaymentAccountReferenceNumber;
            processResponse.PaymentBrand = hostResponse.HostPaymentBrand;
            processResponse.TransactionId = hostResponse.HostTransactionId;
            // When the host request failed, the local current time is used instead of the host's
            // transaction time.
            processResponse.TransactionDateTime = (hostResponse.HostRequestFailed ? DateTime.Now : hostResponse.HostTransactionDateTime).ToString("O");

            var responseCode = hostResponse.TriPosHostResponseCode;
            // The same code supplies both the parsed enum and its text description.
            processResponse.ProcessorResponseCode = responseCode.ParseToEnum<ProcessorResponseCodeDto>();
            processResponse.ProcessorResponseCodeDescription = responseCode.ToString();

            processResponse.Processor.ExpressResponseCode = hostResponse.ExpressResponseCode;
            processResponse.Processor.ExpressResponseMessage = hostResponse.ExpressResponseMessage;
            processResponse.Processor.HostResponseCode = hostResponse.HostResponseCode;
            processResponse.Processor.HostResponseMessage = hostResponse.HostResponseMessage;
            processResponse.Processor.RawResponse = hostResponse.HostRawResponse;
            processResponse.Processor.ProcessorReferenceNumber = hostResponse.HostReferenceNumber;
            processResponse.Processor.ProcessorRequestFailed = hostResponse.HostRequestFailed;
            processResponse.Processor.ProcessorRequestWasApproved = hostResponse.HostRequestWasApproved;
            processResponse.IsApproved = hostResponse.IsApproved;
            processResponse.Processor.Logs = hostResponse.LogMessages;

            // A masked number from the host replaces the locally masked one, but only when the
            // host supplied one.
            if (!String.IsNullOrWhiteSpace(hostResponse.HostCardNumberMasked))
            {
                processResponse.AccountNumber = hostResponse.HostCardNumberMasked;
            }

            SetPinVerifiedResult(processResponse, hostResponse, data);

            // Example: Approved with a host that did not approve gives OfflineApproved and
            // IsApproved true. SignatureLimitExceeded and Declined both zero ApprovedAmount and
            // mark the response not approved.
            switch (data.PostHostProcessingResult)
            {
                case OfflineProcessingResult.SignatureLimitExceeded:
                    processResponse.StatusCode = TransactionFlowStatus.ExceptionEncountered;
                    processResponse.IsApproved = false;
                    processResponse.ApprovedAmount = Decimal.Zero;
                    break;
                case OfflineProcessingResult.Approved:
                    processResponse.StatusCode = hostResponse.HostRequestWasApproved ? hostResponse.StatusCode : TransactionFlowStatus.OfflineApproved;
                    processResponse.IsApproved = true;
                    break;
                case OfflineProcessingResult.Declined:
                    processResponse.StatusCode = TransactionFlowStatus.OfflineDeclined;
                    processResponse.IsApproved = false;
                    processResponse.ApprovedAmount = Decimal.Zero;
                    break;
                default:
                    processResponse.StatusCode = hostResponse.StatusCode;
                    break;
            }
        }

        private void SetPinVerifiedResult(TransactionProcessResponse processResponse, IHostResponse hostResponse, TData data)
        {
            // The && binds tighter than ||. A locally verified PIN is enough; otherwise the PIN
            // must have been sent online and the host must have approved.
            processResponse.PinVerified = data.PinVerified || PinSentOnline(hostResponse, data) && PinVerifiedOnline(hostResponse);
        }
        private static bool PinSentOnline(IHostResponse hostResponse, TData data)
        {
            // A PIN counts as sent online when the host status is not Idle and the card carries
            // PIN data.
            return hostResponse.StatusCode != TransactionFlowStatus.Idle && data.CardPinData != null;
        }
        private static bool PinVerifiedOnline(IHostResponse hostResponse)
        {
            return hostResponse.IsApproved;
        }

        /// <summary>
        /// Only these three transaction types get EMV data in an error response.
        /// </summary>
        private static bool IsEmvSupportedTransactionType(TData data)
        {
            return data.TransactionType == TransactionType.Refund || data.TransactionType == TransactionType.Return || data.TransactionType == TransactionType.PreAuth;
        }

        /// <summary>
        /// Shows at most one outcome message chosen by the first matching case. Any failure while
        /// prompting is logged and swallowed.
        /// </summary>
        private async Task PinPadPrompt(TData data, Exception exception)
        {
            try
            {
                var prompts = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);
                var blockedCardErr = "ApplicationBlocked";
                var notSupportedCardErr = "CardNotSupported";
                // 3000 is used as the duration for the manual-entry message; the other messages
                // pass 1000.
                var transactionTime = 3 * 1000;

                // An unencrypted card in a non-financial flow just shows Processing and skips the
                // other prompts.
                if (data.CardData != null && data.NonFinancialExpected && !data.CardData.IsEncrypted)
                {
                    await PinPadHelper.DisplayTimedMessageAsync(prompts.Processing, resetPinPad: false, data.Lane, 1000).ConfigureAwait(false);
                    return;
                }

                if (data.IsCreditOnlyEndPoint && data.IsCardDebitOnly)
                {
                    await CreditOnlyEndPointAsync(data, exception, prompts).ConfigureAwait(false);
                    return;
                }

                if (!data.Lane.PinPad.CanDoKeyedCardEntry && data.InvokeManualEntry)
                {
                    await PinPadHelper.DisplayTimedMessageAsync(prompts.ManualEntryNotAllowed, resetPinPad: true, data.Lane, transactionTime).ConfigureAwait(false);
                }
                else if (exception.Message == blockedCardErr && data.Lane.PinPad.Type == PinPadType.VX805 && data.Lane.Config.Host.Processor == ProcessorName.Propel)
                {
                    await PinPadHelper.DisplayTimedMessageAsync(prompts.TryAnotherCard, resetPinPad: false, data.Lane, 1000).ConfigureAwait(false);
                    await SetEmvTDataToResumeEmvAsync(data).ConfigureAwait(false);
                }
                else if (exception.Message == notSupportedCardErr && data.Lane.PinPad.Type == PinPadType.VX805)
                {
                    await PinPadHelper.DisplayTimedMessageAsync(prompts.TryAnotherCard, resetPinPad: false, data.Lane, 1000).ConfigureAwait(false);
                    await SetEmvTDataToResumeEmvAsync(data).ConfigureAwait(false);
                }
                else if (data.Lane.PinPad.Type != PinPadType.VX520 || (data.Lane.PinPad.Type == PinPadType.VX520 && data.CardData != null || CheckTimeoutStatus(exception)))
                {
                    await PinPadHelper.DisplayTimedMessageAsync(prompts.Cancelled, resetPinPad: false, data.Lane, 1000).ConfigureAwait(false);
                    await SetEmvTDataToResumeEmvAsync(data).ConfigureAwait(false);
                }
            }

            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Resuming EMV applies only to a VX805 pad with contact chip entry.
        /// </summary>
        private static async Task SetEmvTDataToResumeEmvAsync(TData data)
        {
            if (data.Lane.PinPad.Type == PinPadType.VX805 && data.EntryMode == TransactionDataEntryModeDto.ContactIcc)
            {
                await data.Lane.PinPad.SetEmvTDataToResumeEmvAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Shows the debit-not-allowed and declined messages in turn. For VX805 with Propel, it
        /// soft-resets, asks for removal and then waits for the card to leave.
        /// </summary>
        private static async Task CreditOnlyEndPointAsync(TData data, Exception exception, PinPadPromptMessagesLocalized prompts)
        {
            await PinPadHelper.DisplayTimedMessageAsync(prompts.DebitNotAllowed, resetPinPad: false, data.Lane, 1000);
            await PinPadHelper.DisplayTimedMessageAsync(prompts.Declined, resetPinPad: false, data.Lane, 1000);

            if (data.Lane.PinPad.Type == PinPadType.VX805 && data.Lane.Config.Host.Processor == ProcessorName.Propel)
            {
                await data.Lane.PinPad.SoftResetAsync().ConfigureAwait(false);
                await PinPadHelper.DisplayTimedMessageAsync(prompts.RemoveCard, resetPinPad: false, data.Lane, 1000);

                var cardInserted = true;

                // Polls back-to-back with no delay or limit. It ends only when no card is detected
                // or the check throws.
                while (cardInserted)
                {
                    cardInserted = await PinPadHelper.CheckIfACardIsInsertedAsync(data.Lane).ConfigureAwait(false);
                }

                // A full reset follows only for an UnsupportedPaymentTypeException with a
                // non-empty message.
                if (CheckUnsupportedPaymentTypeException(exception))
                {
                    await data.Lane.PinPad.ResetAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Returns true for a flow exception whose status text equals Timeout, or for a
        /// TimeoutException. Example: a flow exception with status Unknown returns false.
        /// </summary>
        private bool CheckTimeoutStatus(Exception exception)
        {

            string status = "";
            if (exception is TransactionFlowException)
            {
                status = ((TransactionFlowException)exception).Status.ToString();
            }
            if (!String.IsNullOrEmpty(status) && TransactionFlowStatus.Timeout.ToString() == status ||
                (exception is TimeoutException))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        private static bool CheckUnsupportedPaymentTypeException(Exception exception)
        {
            return exception is UnsupportedPaymentTypeException && !String.IsNullOrEmpty(exception.Message);
        }



        private async Task ProcessCardRemoval(TData data)
        {

            // Because of short-circuiting, the device is queried only when there is no card data
            // or the card was keyed. Removal is needed only if that query finds a card.
            var cardRemove = (data.CardData?.EntryMode == TransactionDataEntryModeDto.Keyed || data.CardData == null) && await PinPadHelper.CheckIfACardIsInsertedAsync(data.Lane).ConfigureAwait(false);

            // if we didn't get out of the transaction properly
            if (cardRemove)
            {
                // mark the lane dirty to prevent recovery during the removal
                data.Lane.LaneStatus = data.Lane.Config.Application.EnhancedLaneStatus ? LaneStatus.Dirty : LaneStatus.RequiresReset;

                // Healthcare-capable cards wait with the largest Int32 value and true before
                // resetting; other cards go through RemoveCardAsync.
                if (data.IsCardHealthcareCapable)
                {
                    await data.Lane.PinPad.WaitForCardToBeRemovedAsync(Int32.MaxValue, true).ConfigureAwait(false);
                    await data?.Lane?.PinPad.ResetAsync();
                }
                else
                {
                    await PinPadHelper.RemoveCardAsync(data.Lane).ConfigureAwait(false);
                    // After removal, the pad is reset unless entry was keyed, or whenever the
                    // pad's WaitForCardToBeRemoved flag is set.
                    if (data?.EntryMode != TransactionDataEntryModeDto.Keyed && data?.EntryMode != TransactionDataEntryModeDto.Keyed || data.Lane.PinPad.WaitForCardToBeRemoved)
                    {
                        await data?.Lane?.PinPad.ResetAsync();
                    }
                }
            }
            else if (data?.EntryMode == TransactionDataEntryModeDto.Keyed &&
                     data.IsCardDebitOnly &&
                     data.Lane.PinPad.Type == PinPadType.VX805 &&
                     data.Lane.Config.Host.Processor == ProcessorName.Propel)
            {
                await PinPadHelper.WaitToRemoveCardAsync(data.Lane).ConfigureAwait(false);
            }
            else
            {
                // In all other cases, non-keyed entry or the WaitForCardToBeRemoved flag forces a
                // reset. Keyed entry without the flag resets only when no card is detected.
                // Example: keyed with the flag off and a card still inserted gives no reset.
                cardRemove = data?.EntryMode != TransactionDataEntryModeDto.Keyed || data.Lane.PinPad.WaitForCardToBeRemoved;
                if (!cardRemove)
                {
                    cardRemove = !await PinPadHelper.CheckIfACardIsInsertedAsync(data.Lane).ConfigureAwait(false);
                }

                if(cardRemove)
                {
                    await data?.Lane?.PinPad.ResetAsync();
                } 
            }
        }

        /// <summary>
        /// Appends whether data.Response was set, as a hint of whether a processor request was
        /// made.
        /// </summary>
        private void LogException(string message, TData data, Exception exception)
        {
            var processorRequestMade = data.Response == null ? NoProcessorRequestAttempted : ProcessorRequestMade;
            Log.Error(message + " " + processorRequestMade, exception, data);
        }
    }
}
