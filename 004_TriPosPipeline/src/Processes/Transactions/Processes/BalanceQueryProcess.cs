using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Hosts.Express;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Pipeline.Resources;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    /// <summary>A class to encapsulate the steps for performing a balance query.</summary>
    /// <remarks>
    /// Performing a balance query:
    /// 1) Using the TriPos object, get information about the card used (using the PaymentType property, determines if a Gift Card was used)
    /// 2) Create a custom flow (if necessary) to handle user interaction, pre-host and post-host processing
    /// 3) Call the host to process the transaction
    /// 4) If all went well, obtain information about the transaction from the host (such as Host transaction ID and reference number)
    /// 5) Build the response for the integration
    /// </remarks>
    public class BalanceQueryProcess : IDisposable, IEbtTypeDto, IGetPaymentTypeDto, IRequestId
    {
        #region private data members

        private readonly HostResetEvent hostEventReceived;
        private readonly List<string> hostLogs;
        private bool disposed;
        private readonly HostConnectionStatus hostConnectionStatus;
        private const int CardRemovalTimeout = 60000;

        #endregion

        #region construction

        /// <summary>
        ///     Constructs an instance of a BalanceQueryProcess.
        /// </summary>
        /// <param name="laneContext">The triPOS context for the lane on which this process will run.</param>
        /// <param name="host">The triPOS Host that will be used to process the transaction.</param>
        /// <param name="hostConnectionStatus">The host connection status.</param>
        /// <exception cref="System.ArgumentNullException">
        ///     Thrown when the laneContext is null.
        /// </exception>
        public BalanceQueryProcess(ILaneContext laneContext, IHost host, HostConnectionStatus hostConnectionStatus)
        {
            laneContext.ThrowIfArgIsNull(nameof(laneContext));
            Log.Debug("Obtaining the current lane context using the master config and lane Id", laneContext);
            TransactionType = TransactionType.BalanceQuery;
            this.hostConnectionStatus = hostConnectionStatus;
            Init(laneContext);
            Transaction.TransactionAmount = 0;
            TransactionData = new TransactionData(LaneContext.Config.Application.BinFileName, LaneContext.RequestId)
            {
                RequestId = LaneContext.RequestId
            };
            hostEventReceived = new HostResetEvent();
            hostLogs = new List<string>();
            Host = host;
            Host.HostCompleted += HandleHostCompleted;
            Host.HostError += HandleHostError;
        }

        #endregion

        #region public operations

        /// <summary> Gets or sets the application. </summary>
        /// <value> The application. </value>
        public ApplicationSection Application { get; set; }

        /// <summary> Gets or sets the clerk number. </summary>
        /// <value> The clerk. </value>
        public string ClerkNumber { get; set; }

        /// <summary> Gets or sets the credentials. </summary>
        /// <value> The credentials. </value>
        public CredentialsSection Credentials { get; set; }

        /// <summary>Gets or sets the lane context which provides important information about the context of the process.</summary>
        public ILaneContext LaneContext { get; set; }

        /// <summary>Gets or sets the specific host to process the transaction.</summary>
        public IHost Host { get; set; }

        /// <summary>Gets or sets the lane identifier.</summary>
        /// <value>An integer that identifies a point of service lane.</value>
        public int LaneId { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether partial approvals are supported.
        /// </summary>
        /// <value>
        ///     <c>true</c> if [partial approval flag]; otherwise, <c>false</c>.
        /// </value>
        public bool PartialApprovalFlag { get; set; }

        /// <summary> Gets or sets the shift identifier. </summary>
        /// <value> The shift. </value>
        public string ShiftId { get; set; }

        /// <summary> Gets or sets the ticket number. </summary>
        /// <value> The ticket. </value>
        public string TicketNumber { get; set; }

        /// <summary>
        ///     Gets the information about the card gathered from the PIN pad.
        /// </summary>
        public TransactionData TransactionData { get; set; }

        /// <summary>Gets or sets the card data.</summary>
        /// <value>The card data.</value>
        public CardData CardData { get; set; }

        /// <summary> Gets or sets the transaction. </summary>
        /// <value> The transaction. </value>
        public TransactionRequestTransactionSection Transaction { get; set; }

        /// <summary> Gets or sets a value indicating whether the card was swiped, keyed, or read externally. </summary>
        /// <value> The entry mode. </value>
        public TransactionDataEntryModeDto EntryMode { get; set; }

        /// <summary>
        ///     Gets or sets the selection of whether a card allows debit or not.
        /// </summary>
        /// <value> <c>true</c> if [allow debit]; otherwise, <c>false</c>. </value>
        public bool AllowDebit { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is card debit only.
        /// </summary>
        /// <value> <c>true</c> if this instance is card debit only; otherwise, <c>false</c>. </value>
        public bool IsCardDebitOnly => TransactionData?.IsCardDebitOnly ?? false;

        /// <summary>
        ///     Gets a value indicating whether this instance is card credit capable.
        /// </summary>
        /// <value> <c>true</c> if this instance is card credit capable; otherwise, <c>false</c>. </value>
        public bool IsCardCreditCapable => TransactionData?.IsCardCreditCapable ?? false;

        /// <summary>
        ///     Gets a value indicating whether this instance is card debit capable.
        /// </summary>
        /// <value> <c>true</c> if this instance is card debit capable; otherwise, <c>false</c>. </value>
        public bool IsCardDebitCapable => TransactionData?.IsCardDebitCapable ?? false;

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is card gift capable.
        /// </summary>
        /// <value> <c>true</c> if this instance is card gift capable; otherwise, <c>false</c>. </value>
        public bool IsCardGiftCapable { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is card gift only.
        /// </summary>
        /// <value> <c>true</c> if this instance is card gift only; otherwise, <c>false</c>. </value>
        public bool IsCardGiftOnly => TransactionData?.IsCardGiftOnly ?? false;

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is card eBT capable.
        /// </summary>
        /// <value> <c>true</c> if this instance is card eBT capable; otherwise, <c>false</c>. </value>
        public bool IsCardEbtCapable { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is card eBT only.
        /// </summary>
        /// <value> <c>true</c> if this instance is card eBT only; otherwise, <c>false</c>. </value>
        public bool IsCardEbtOnly => TransactionData?.IsCardEbtOnly ?? false;

        /// <summary>
        ///     Gets a value indicating whether this instance is card fleet capable.
        /// </summary>
        /// <value> <c>true</c> if this instance is card fleet capable; otherwise, <c>false</c>. </value>
        public bool IsCardFleetCapable => TransactionData?.IsCardFleetCapable ?? false;

        /// <summary>Gets ot sets the lane.</summary>
        /// <value>The lane.</value>
        public ILaneContext Lane { get; set; }
        /// <summary>Gets or sets the type of the payment.</summary>
        /// <value>The type of the payment.</value>
        public PaymentType PaymentType { get; set; }
        /// <summary>Gets or sets the type of the transaction.</summary>
        /// <value>The type of the transaction.</value>
        public TransactionType TransactionType { get; set; }
        /// <summary>Gets or sets the type of the ebt.</summary>
        /// <value>The type of the ebt.</value>
        public EbtTypeSelection? EbtType { get; set; }
        /// <summary>Gets or sets the food stamp amount.</summary>
        /// <value>The food stamp amount.</value>
        public decimal FoodStampAmount { get; set; }
        /// <summary>Gets or sets the original amount.</summary>
        /// <value>The original amount.</value>
        public decimal OriginalAmount { get; set; }
        /// <summary> Gets or sets a value indicating whether this instance is pin pad interactive mode. </summary>
        /// <value> <c>true</c> if this instance is pin pad interactive mode; otherwise, <c>false</c>. </value>
        public bool IsPinPadInteractiveMode { get; set; }
        /// <summary>Gets or sets the request identifier.</summary>
        /// <value>The request identifier.</value>
        public string RequestId { get; set; }
        /// <summary>
        ///     Gets or sets a value indicating whether to invoke manual entry.
        /// </summary>
        /// <value> <c>true</c> if invoke manual entry; otherwise, <c>false</c>. </value>
        public bool InvokeManualEntry { get; set; }
        /// <summary>Gets or sets the name of the gift card program.</summary>
        /// <value>The name of the gift card program.</value>
        public string GiftCardProgram { get; set; }
        /// <summary>Gets or sets the type of the gift program.</summary>
        /// <value>The type of the gift program.</value>
        public GiftProgramTypes GiftProgramType { get; set; }

        /// <summary> Releases unmanaged and - optionally - managed resources. </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        ///     Processes the request, returning the response of the operation.
        /// </summary>
        /// <returns> The results of processing the request. </returns>
        public async Task<TransactionProcessResponse> ProcessAsync()
        {
            var runCancelOnPinPad = true;
            Log.Debug($"Processing payment for a [{TransactionType}] transaction type", LaneContext);

            if (LaneContext == null)
            {
                throw new MissingConfigurationException(ExceptionMessages.ContextConfigNull);
            }

            if (Transaction == null)
            {
                const string msg = "Transaction section must be specified on a card sale";
                Log.Error(msg, LaneContext);
                throw new PropertyNullException(nameof(Transaction), msg);
            }

            IHostResponse hostResponse = null;
            var exceptionOccured = false;
            TransactionProcessResponse result;

            try
            {
                InitializeTransactionData();

                Log.Trace(LogMessages.ObtainCardInfo, LaneContext);

                var cardRetryMaximum = LaneContext.Config.Transaction.CardReadRetries;
                var cardRetryCount = 0;

                // Each pass of this loop counts as one read attempt, so CardReadRetries caps the
                // reads at the PIN pad. A value of zero or less skips the loop entirely, CardData
                // stays null and the failure only shows up later when the card data is processed.
                while (cardRetryCount < cardRetryMaximum)
                {
                    try
                    {
                        await ObtainCardDataAsync().ConfigureAwait(false);

                        if (CardData != null)
                        {
                            break;
                        }
                    }
                    catch (PinPadException ex)
                    {
                        // A FailedRestart status is rethrown at once, without any retry prompts.
                        // This ends the whole balance query and skips the remaining attempts.
                        if (ex.Status == TransactionFlowStatus.FailedRestart)
                        {
                            throw new PinPadException(TransactionFlowStatus.FailedRestart,
                                $"{ErrorMessages.TransactionCancelled} : IngenicoRBA or IngenicoUPP ");
                        }

                        // Only retryable statuses get the unable-to-read prompt and count toward
                        // fallback. Any other PinPadException is swallowed here, and the loop
                        // simply moves on to the next attempt.
                        var operation = new ObtainCardDataOperation();
                        if (operation.IsRetryAllowed(ex.Status))
                        {
                            await operation.PromptUnableToReadCardAsync(LaneContext).ConfigureAwait(false);

                            // If the chip card is left in the reader, the next attempt would read
                            // it again, so the customer is asked to remove it first.
                            if (await LaneContext.PinPad.IsCardInsertedAsync().ConfigureAwait(false))
                            {
                                await operation.PromptToRemoveCardAsync(LaneContext).ConfigureAwait(false);
                            }

                            // Fallback is only considered on the last allowed attempt. For
                            // example, with CardReadRetries = 3 that is the pass where
                            // cardRetryCount is 2.
                            if (cardRetryCount >= cardRetryMaximum - 1)
                            {
                                // EMV fallback happens only when EMV is enabled and the status
                                // counts as a fallback error. In every other case CardData stays
                                // null and the RetryExceeded exception below is thrown.
                                if (LaneContext.Config.Transaction.IsEmvSupported && operation.IsFallbackError(ex.Status))
                                {
                                    var fallbackSetting = LaneContext.Config.Transaction.EmvFallback.ToString();
                                    // The setting is compared by name. A fallback setting of None
                                    // refuses to drop back from chip to swipe or keyed entry.
                                    if (fallbackSetting.Equals(EmvFallbackDto.NeverAllow.ToString()))
                                    {
                                        throw new EmvFallbackException($"{ex.Status} error occurred, EmvFallback is set to {fallbackSetting} in triPOS.config", ex.Status);
                                    }

                                    // Fallback reads leave out chip and contactless entry on
                                    // purpose. Keyed entry is added only when both the
                                    // configuration and the PIN pad allow it.
                                    var cardDataEntryMethod = CardDataEntryMethods.Swiped;
                                    if (LaneContext.Config.PinPad.IsManualEntryAllowed && LaneContext.PinPad.CanDoKeyedCardEntry)
                                    {
                                        cardDataEntryMethod |= CardDataEntryMethods.Keyed;
                                    }

                                    // The fallback type is recorded on TransactionData so that
                                    // DoHostProcessingAsync sends it to the host as EmvFallback.
                                    TransactionData.EmvFallback = operation.IsTechnicalFallback(ex.Status)
                                                                      ? EmvFallbackType.TechnicalFallback
                                                                      : EmvFallbackType.Business;
                                    CardData = await PinPadHelper.GetCardDataAsync(cardDataEntryMethod, TransactionType,
                                                     LaneContext.Config.Transaction.IsCscSupported,
                                                     LaneContext, false)
                                                .ConfigureAwait(false);
                                    // Together with the increment at the end of the loop, this
                                    // pushes the count past the maximum, so the fallback read is
                                    // always the final attempt.
                                    cardRetryCount++;
                                }

                                // This is reached on the last attempt after a retryable error. It
                                // covers both a fallback read that returned nothing and a case
                                // where fallback did not apply.
                                if (CardData == null)
                                {
                                    throw new PinPadException(PinPadErrorCode.Error, "Unable to obtain card data");
                                }
                            }
                        }
                    }

                    cardRetryCount++;
                }

                Log.Trace(LogMessages.PreProcessCardInfo, LaneContext);

                // CardData is processed before PaymentType is worked out, because the gift and EBT
                // capability flags checked in GetPaymentTypeAync come from this step.
                TransactionData.ProcessCardData(CardData);
                TransactionData.CardData = CardData;
                TransactionData.Lane = LaneContext;
                // A balance query never captures a signature.
                TransactionData.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByThresholdAmount;
                
                // The payment type has to be set before GetCustomFlow, because the flow is chosen
                // by PaymentType and, for EBT, by entry mode.
                await GetPaymentTypeAync().ConfigureAwait(false);

                var customFlow = GetCustomFlow();
                Log.Trace(LogMessages.UserInteraction, LaneContext);
                await customFlow.UserInteractAsync().ConfigureAwait(false);
                
                Log.Trace(LogMessages.PreProcessTransaction, LaneContext);
                // A non-null early response means the custom flow finished the request itself. In
                // that case the host is not called, hostResponse stays null and the response is
                // built from the early response.
                var earlyResponse = await customFlow.PreHostProcessingAsync().ConfigureAwait(false);

                Log.Debug("Pre-host response is " + (earlyResponse == null ? "null" : "set"), LaneContext);

                if (earlyResponse == null)
                {
                    Log.Trace(LogMessages.OnlineProcessing, LaneContext);
                    // LaneStatus reports which stage currently owns the lane. It is set to Host
                    // before the processor call and set back to Pipeline afterwards.
                    LaneContext.LaneStatus = LaneStatus.Host;
                    hostResponse = await DoHostProcessingAsync().ConfigureAwait(false);

                    Log.Trace(LogMessages.PostProcess, LaneContext);
                    LaneContext.LaneStatus = LaneStatus.Pipeline;

                    var tmpResult = await customFlow.PostHostProcessingAsync(hostResponse).ConfigureAwait(false);
                    Log.Debug("Post-host process result is " + tmpResult.ToString(), LaneContext);
                    
                    Log.Trace(LogMessages.BuildTransactionResponse, LaneContext);
                    // This result later overrides the host status code in
                    // PopulateTransactionResponseWithHostResponseData when it is Cancelled,
                    // Approved or Declined.
                    TransactionData.PostHostProcessingResult = tmpResult;
                }

                result = BuildResponse(hostResponse ?? earlyResponse);

                // Cleared only after a response has been built without an exception. Any failure
                // leaves it true, so the PIN pad transaction is cancelled after the finally block.
                runCancelOnPinPad = false;

                // Need to wait for card to be removed
                if (await LaneContext.PinPad.CheckIfACardIsInsertedAsync().ConfigureAwait(false))
                {
                    // Waits up to CardRemovalTimeout (60000 ms, which is 60 seconds) for the card
                    // to be pulled out, then resets the PIN pad for the next request.
                    await LaneContext.PinPad.WaitForCardToBeRemovedAsync(CardRemovalTimeout, true).ConfigureAwait(false);
                    await LaneContext.PinPad.ResetAsync().ConfigureAwait(false);
                }
            }
            catch (PinPadException ppEx)
            {
                exceptionOccured = true;
                var caused = "A PIN pad exception occurred.";
                // The log records whether the processor was contacted, because that decides
                // whether the response carries host data.
                var logRequestMade = hostResponse == null ? "No processor request attempted." : "Processor request made.";
                Log.Error($"{caused} {logRequestMade}", ppEx, LaneContext);
                result = BuildErrorResponse(ppEx, hostResponse);
            }
            catch (TransactionFlowException tfEx)
            {
                exceptionOccured = true;
                var caused = "A transaction flow exception occurred.";
                var logRequestMade = hostResponse == null ? "No processor request attempted." : "Processor request made.";
                Log.Error($"{caused} {logRequestMade}", tfEx, LaneContext);
                result = BuildErrorResponse(tfEx, hostResponse);
            }
            catch (TimeoutException ex)
            {
                exceptionOccured = true;
                var logRequestMade = hostResponse == null ? "No processor request attempted." : "Processor request made.";
                Log.Error($"{ErrorMessages.TransactionTimeout} {logRequestMade}", ex, LaneContext);

                // A timeout is turned into a TimedOut flow exception so the caller receives a
                // response with that status instead of a thrown exception.
                var tfEx = new TransactionFlowException(
                    ErrorMessages.TransactionTimeout,
                    TransactionFlowStatus.Timeout);
                result = BuildErrorResponse(tfEx, hostResponse);
            }
            catch (Exception ex)
            {
                exceptionOccured = true;
                var logRequestMade = hostResponse == null ? "No processor request attempted." : "Processor request made.";
                Log.Fatal($"{ExceptionMessages.ExceptionThrown} {logRequestMade}", ex, LaneContext);
                // Once the processor has been called, an unexpected error still returns a failed
                // response carrying the host data. Before that point the exception is rethrown to
                // the caller.
                if (hostResponse != null)
                {
                    result = BuildErrorResponse(
                        new TransactionFlowException(ExceptionMessages.Error, TransactionFlowStatus.Failed),
                        hostResponse);
                }
                else
                {
                    // When the exception is rethrown, the finally block still runs, but the cancel
                    // step below is skipped.
                    throw;
                }
            }
            finally
            {
                // After any handled or rethrown exception the PIN pad connection is checked,
                // except when running in the cloud.
                if (exceptionOccured && !EnvironmentUtility.IsCloud())
                {
                    Log.Debug($"Verifying PIN Pad connection for lane {LaneId}", LaneContext);
                    await LaneContext.PinPad.CheckConnectionAfterExceptionAsync().ConfigureAwait(false);
                }
            }

            if (runCancelOnPinPad)
            {
                // If result is still null, the cancel falls back to the Failed status.
                await PinPadHelper.CancelTransactionAsync(LaneContext,
                        result?.StatusCode ?? TransactionFlowStatus.Failed)
                    .ConfigureAwait(false);
            }

            return result;
        }

        #endregion

        #region private functions

        /// <summary>
        ///     Builds an error message response for the requester
        /// </summary>
        /// <param name="ex">The exception that was generated.</param>
        /// <param name="hostResponse">The host response, if available.</param>
        /// <returns></returns>
        internal TransactionProcessResponse BuildErrorResponse(TransactionFlowException ex, IHostResponse hostResponse)
        {
            Log.Debug("Building error response.", LaneContext);

            var transactionProcessResponse = new TransactionProcessResponse();
            PopulateTransactionResponseWithTransactionData(transactionProcessResponse);

            if (hostResponse != null)
            {
                PopulateTransactionResponseWithHostResponseData(hostResponse, transactionProcessResponse);
            }
            else
            {
                // No host response exists here, so the processor fields are set to a plain
                // failure: not failed as a request, and not approved.
                transactionProcessResponse.Processor.ProcessorRequestFailed = false;
                transactionProcessResponse.Processor.ProcessorRequestWasApproved = false;
                transactionProcessResponse.Processor.RawResponse = null;
                transactionProcessResponse.IsApproved = false;
                transactionProcessResponse.StatusCode = TransactionFlowStatus.Failed;
            }

            if (ex != null)
            {
                transactionProcessResponse.Processor.Logs.Add(ex.Message);
                transactionProcessResponse.AddError(ex);
                // The exception status replaces the status set above and any status copied from
                // the host response.
                transactionProcessResponse.StatusCode = ex.Status;
            }

            return transactionProcessResponse;
        }

        /// <summary>
        ///     Builds a provided response.
        /// </summary>
        /// <param name="hostResponse">The host response.</param>
        /// <returns></returns>
        internal TransactionProcessResponse BuildResponse(IHostResponse hostResponse)
        {
            var transactionProcessResponse = new TransactionProcessResponse();
            PopulateTransactionResponseWithTransactionData(transactionProcessResponse);

            if (hostResponse != null)
            {
                PopulateTransactionResponseWithHostResponseData(hostResponse, transactionProcessResponse);
            }

            return transactionProcessResponse;
        }

        private async Task GetPaymentTypeAync()
        {
            Log.Debug("Get payment type of a card.", LaneContext);
            // Only gift or EBT cards are accepted for this query. Any other card ends the request
            // with CardNotSupported.
            if (!TransactionData.IsCardGiftCapable && !TransactionData.IsCardEbtCapable)
            {
                const string message = "The card used is not being recognized as a gift or EBT card";
                Log.Warn(message);
                throw new PinPadException(TransactionFlowStatus.CardNotSupported, message);
            }

            // A card that is gift-capable but not EBT-capable is treated as Gift without any
            // prompt. An operation is run only when the card is EBT-capable.
            if (!TransactionData.IsCardEbtCapable)
            {
                Log.Debug("Payment type is Gift.", LaneContext);
                TransactionData.PaymentType = PaymentType.Gift;
                return;
            }

            // These properties are copied onto this object because GetPaymentTypeOperation reads
            // them from it through IGetPaymentTypeDto.
            Lane = LaneContext;
            IsPinPadInteractiveMode = TransactionData.IsPinPadInteractiveMode;
            IsCardEbtCapable = TransactionData.IsCardEbtCapable;
            IsCardGiftCapable = TransactionData.IsCardGiftCapable;

            await new GetPaymentTypeOperation(hostConnectionStatus).ExecuteAsync(this).ConfigureAwait(false);
            // GetPaymentTypeOperation sets PaymentType on this object, and the value is then
            // copied back to TransactionData.
            TransactionData.PaymentType = PaymentType;
            
            if (TransactionData.PaymentType.Equals(PaymentType.Ebt))
            {
                await PerformEbtTransactionFlow().ConfigureAwait(false);
            }
            else if (!TransactionData.PaymentType.Equals(PaymentType.Gift))
            {
                // Any other choice on the pad (Credit, Debit) has no balance query flow.
                const string message = "The payment type chosen is neither gift nor EBT";
                Log.Warn(message);
                throw new PinPadException(TransactionFlowStatus.CardNotSupported, message);
            }
        }

        private async Task PerformEbtTransactionFlow()
        {
            // EbtTypeOperation sets EbtType on this object through IEbtTypeDto.
            // DoHostProcessingAsync later turns it into EbtTypeIndex.
            await new EbtTypeOperation().ExecuteAsync(this).ConfigureAwait(false);
            TransactionData.EbtType = EbtType;
        }

        /// <summary>
        ///     Initializes the transaction data based on the transaction data request.
        /// </summary>
        internal void InitializeTransactionData()
        {
            Log.Trace(TransactionProcessMessages.InitializingHostRequest, LaneContext);
            // This rebuilds TransactionData only if a caller cleared it after construction.
            if (TransactionData == null)
            {
                TransactionData = new TransactionData(LaneContext.Config.Application.BinFileName, LaneContext.RequestId)
                {
                    RequestId = LaneContext.RequestId
                };
            }

            TransactionData.CreditSaleSignatureThresholdAmount = LaneContext.Config.Transaction.CreditSaleSignatureThresholdAmount;
            TransactionData.IsPinPadInteractiveMode = LaneContext.Config.PinPad.IsInteractiveMode;

            TransactionData.TransactionId = Transaction.TransactionId;
            TransactionData.ReferenceNumber = Transaction.ReferenceNumber;
            TransactionData.ApprovalNumber = Transaction.ApprovalNumber;
            if (Transaction.Address != null)
            {
                TransactionData.Address = Transaction.Address.CloneShallow();
            }
            TransactionData.CardHolderPresentCode = Transaction.CardHolderPresentCode;

            // Transaction is already known to be non-null at this point, because ProcessAsync
            // throws when it is null and the lines above dereference it.
            if (Transaction != null)
            {
                TransactionData.OriginalAmount = Transaction.TransactionAmount;
                if (LaneContext.Config.Transaction.IsTipAllowed)
                {
                    TransactionData.TipAmount = Transaction.TipAmount;
                }
            }

            TransactionData.TransactionType = TransactionType;
        }

        protected internal virtual CustomTransactionFlow GetCustomFlow()
        {
            // A keyed debit-only card is rejected before any flow is created.
            if (TransactionData.IsCardDebitOnly && TransactionData.EntryMode == TransactionDataEntryModeDto.Keyed)
            {
                throw new TriPos.PinPads.Exceptions.PinPadException(TriPos.PinPads.Exceptions.PinPadErrorCode.KeyedDebitCard, "A debit only card was keyed in on the PIN pad. Debit cards must be swiped.");
            }

            // GetPaymentTypeAync has already refused a PaymentType that is neither Gift nor EBT.
            CustomTransactionFlow customFlow = null;

            if (TransactionData.PaymentType == PaymentType.Gift)
            {
                customFlow = GetLocalBalanceQueryFlow(LaneContext.Config.Transaction.CurrencyCode);
            }
            else if (TransactionData.PaymentType == PaymentType.Ebt)
            {
                // The EBT flow is picked by entry mode: contact chip, contactless chip, or any
                // other entry method.
                if (TransactionData.EntryMode == TransactionDataEntryModeDto.ContactIcc)
                {
                    customFlow = new UsdEbtEmvFlow(LaneContext, Host, TransactionData, CardData, TransactionType.BalanceQuery);
                }
                else if (TransactionData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
                {
                    customFlow = new UsdEbtEmvContactlessFlow(LaneContext, Host, TransactionData, CardData, TransactionType.BalanceQuery);
                }
                else
                {
                    customFlow = new EbtTransactionFlow(LaneContext, Host, TransactionData, CardData, TransactionType.BalanceQuery);
                }
            }

            return customFlow;
        }

        protected internal virtual async Task ObtainCardDataAsync()
        {
            // When a TransactionId is supplied, the card is not read at all and CardData stays as
            // it was. If it is null, the retry loop keeps calling until the retries run out.
            if (TransactionData != null && !string.IsNullOrWhiteSpace(TransactionData.TransactionId))
            {
                Log.Debug("No need to get card data. Request was populated with Transaction ID data.", LaneContext);
                TransactionData.IsPinPadInteractiveMode = LaneContext.Config.PinPad.IsInteractiveMode;
                return;
            }

            var allowedEntryMethods = CardDataEntryMethods.Swiped;

            if (LaneContext.Config.PinPad.IsManualEntryAllowed && LaneContext.PinPad.CanDoKeyedCardEntry)
            {
                allowedEntryMethods |= CardDataEntryMethods.Keyed;
            }

            if (LaneContext.Config.Transaction.IsEmvSupported)
            {
                allowedEntryMethods |= CardDataEntryMethods.ContactIcc;
            }

            // The store setting wins when it is present. Otherwise the PIN pad's capability is
            // used.
            if ((LaneContext.Config.StoreConfiguration.ContactlessEmvEnabled ?? LaneContext.PinPad.CanDoContactlessIccCardEntry))
            {
                allowedEntryMethods |= CardDataEntryMethods.ContactlessIcc;
            }

            if ((LaneContext.Config.StoreConfiguration.ContactlessMsdEnabled ?? LaneContext.PinPad.CanDoContactlessMsdCardEntry))
            {
                allowedEntryMethods |= CardDataEntryMethods.ContactlessMsd;
            }

            // Manual entry replaces every other entry method with keyed entry only.
            if (InvokeManualEntry)
            {
                allowedEntryMethods = CardDataEntryMethods.Keyed;
            }

            LaneContext.LaneStatus = LaneStatus.PinPad;

            // Need to wait for card to be removed
            if (await LaneContext.PinPad.CheckIfACardIsInsertedAsync().ConfigureAwait(false))
            {
                await LaneContext.PinPad.WaitForCardToBeRemovedAsync(CardRemovalTimeout, true).ConfigureAwait(false);
            }

            CardData = await PinPadHelper.GetCardDataAsync(allowedEntryMethods, TransactionType,
                           LaneContext.Config.Transaction.IsCscSupported,
                           LaneContext, false).ConfigureAwait(false);

            // Turning a null read into a PinPadException lets the retry loop in ProcessAsync
            // handle it like any other read failure.
            if (CardData == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "Unable to obtain card data");
            }
        }

        // Util functions
        protected bool CheckPinPadConnection(IPinPad pinPad)
        {
            return pinPad.IsConnected;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The unsubscribe step is gated on LaneContext, but it detaches the handlers
                    // from Host.
                    if (LaneContext != null)
                    {
                        Host.HostCompleted -= HandleHostCompleted;
                        Host.HostError -= HandleHostError;
                    }
                }

                disposed = true;
            }
        }

        protected virtual async Task<IHostResponse> DoHostProcessingAsync()
        {
            var hostData = new HostData
            {
                Application = Application,
                LaneId = LaneId,
                CardHolderPresentCode = TransactionData.CardHolderPresentCode,
                PaymentType = TransactionData.PaymentType,
                TransactionType = TransactionData.TransactionType,
                Credentials = Credentials,
                TerminalSerialNumber = LaneContext.PinPad.SerialNumber,
                TotalAmount = TransactionData.TotalAmount,
                CardData = CardData,
                PinData = TransactionData.CardPinData,
                ReferenceNumber = string.IsNullOrWhiteSpace(TransactionData.ReferenceNumber)
                    ? null
                    : TransactionData.ReferenceNumber,
                TransactionId = string.IsNullOrWhiteSpace(TransactionData.TransactionId)
                    ? null
                    : TransactionData.TransactionId,
                ApprovalNumber = string.IsNullOrWhiteSpace(TransactionData.ApprovalNumber)
                    ? null
                    : TransactionData.ApprovalNumber,
                ClerkNumber = ClerkNumber,
                ShiftId = ShiftId,
                TicketNumber = TicketNumber,
                TerminalEMVKernelVersion = LaneContext.PinPad.EmvKernelVersion,
                TerminalModel = LaneContext.PinPad.Model,
                AllowPartialApprovals = TransactionData.AllowPartialApprovals,
                MarketCode = TransactionData.MarketCode,
                DuplicateCheckDisable = !TransactionData.CheckForDuplicateTransactions,
                EmvEnabled = LaneContext.Config.Transaction.IsEmvSupported,
                TerminalEnvironmentCode = LaneContext.Config.PinPad.IsUnattended
                    ? TerminalEnvironmentCode.LocalUnattended
                    : TerminalEnvironmentCode.LocalAttended,
                RequestId = LaneContext.RequestId,
                StoreCard = TransactionData.StoreCard,
                GiftCardProgram = GiftCardProgram,
                GiftProgramType = GiftProgramType,
                TerminalApplicationVersion = LaneContext.PinPad.ApplicationVersion,
                EmvFallback = TransactionData.EmvFallback
            };

            // TerminalType is set only when the configured text parses as an enum name or number.
            // Otherwise the HostData default is kept.
            if (System.Enum.TryParse(LaneContext.Config.PinPad.TerminalType, out TriPos.Shared.Common.TerminalType terminalType))
            {
                hostData.TerminalType = terminalType;
            }

            // The EBT type is matched across enums by name. For gift cards EbtType is null,
            // ToString gives an empty string, the parse fails and EbtTypeIndex is left unset.
            if (System.Enum.TryParse(EbtType.ToString(), out EbtTypeForExpress ebtType))
            {
                hostData.EbtTypeIndex = (int)System.Enum.Parse(typeof(EbtTypeForExpress), ebtType.ToString());
            }

            Log.Trace(LogMessages.CallHost, LaneContext);

            await PinPadHelper.ShowPinPadMessageAsync(new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo).Processing, LaneContext).ConfigureAwait(false);

            var capability = new PinPadCapability(LaneContext.PinPad.CanDoContactlessIccCardEntry,
                                                  LaneContext.PinPad.CanDoContactIccCardEntry,
                                                  LaneContext.PinPad.CanDoContactlessMsdCardEntry,
                                                  LaneContext.PinPad.CanDoSwipedCardEntry,
                                                  LaneContext.PinPad.CanDoKeyedCardEntry);

            // The result does not come back from this call. It arrives through the HostCompleted
            // or HostError handlers, which set hostEventReceived.
            await Host.ProcessTransactionAsync(hostData, capability).ConfigureAwait(false);

            var hostResponse = new TriPos.Hosts.HostResponse();
            // If no completion event was received, either because an error event came or nothing
            // came at all, the response is reported as a CommError.
            if (hostEventReceived.IsCompleted)
            {
                var hostResult = (HostCompletedEventArgs)hostEventReceived.HostEventArgs;
                hostResponse.HostApprovalNumber = hostResult.ApprovalNumber;
                hostResponse.HostApprovedAmount = hostResult.HostApprovedAmount;
                hostResponse.HostCardLogo = hostResult.CardLogo;
                hostResponse.EmvTags = hostResult.HostEmvTags;
                hostResponse.HostPaymentAccountId = hostResult.PaymentAccountId;
                hostResponse.HostPaymentAccountReferenceNumber = hostResult.PaymentAccountReferenceNumber;
                hostResponse.HostRawResponse = hostResult.HostRawResponse;
                hostResponse.TriPosHostResponseCode = hostResult.TriPosHostResponseCode;
                hostResponse.ExpressResponseCode = hostResult.ExpressResponseCode;
                hostResponse.ExpressResponseMessage = hostResult.ExpressResponseMessage;
                hostResponse.HostResponseCode = hostResult.HostResponseCode;
                hostResponse.HostResponseMessage = hostResult.HostResponseMessage;
                hostResponse.HostTransactionDateTime = hostResult.HostTransactionDateTime;
                hostResponse.HostTransactionId = hostResult.TransactionId;
                hostResponse.HostReferenceNumber = hostResult.ReferenceNumber;
                hostResponse.BalanceAmount = hostResult.HostBalanceAmount;
                hostResponse.BalanceCurrencyCode = hostResult.HostBalanceCurrencyCode;
                // A partial approval counts as approved.
                hostResponse.HostRequestWasApproved = (hostResult.TriPosHostResponseCode == TriPosHostResponseCode.Approved) || (hostResult.TriPosHostResponseCode == TriPosHostResponseCode.PartialApproval);
                hostResponse.IsApproved = hostResponse.HostRequestWasApproved;

                hostResponse.StatusCode = hostResponse.IsApproved
                                              ? TransactionFlowStatus.Good
                                              : TransactionFlowStatus.Failed;

                hostResponse.LogMessages = hostLogs;
                hostResponse.GiftPointsBalance = hostResult.GiftPointsBalance;
                hostResponse.GiftRewardLevel = hostResult.GiftRewardLevel;
                hostResponse.HostRawRequest = hostData.RawRequest;
            }
            else
            {
                hostResponse.HostRequestFailed = true;
                hostResponse.StatusCode = TransactionFlowStatus.CommError;
            }

            return hostResponse;
        }

        private void PopulateTransactionResponseWithHostResponseData(IHostResponse hostResponse, 
                                                                     TransactionProcessResponse processResponse)
        {
            processResponse.ApprovedAmount = hostResponse.HostApprovedAmount;
            processResponse.ApprovalNumber = hostResponse.HostApprovalNumber;
            processResponse.BalanceAmount = hostResponse.BalanceAmount;
            processResponse.BalanceCurrencyCode = hostResponse.BalanceCurrencyCode;
            processResponse.CardLogo = hostResponse.HostCardLogo;
            processResponse.TransactionId = hostResponse.HostTransactionId;
            // The "O" round-trip format gives an ISO 8601 timestamp with its offset.
            processResponse.TransactionDateTime = hostResponse.HostTransactionDateTime.ToString("O");
            processResponse.ProcessorResponseCode = hostResponse.TriPosHostResponseCode.ParseToEnum<ProcessorResponseCodeDto>();
            processResponse.ProcessorResponseCodeDescription = hostResponse.TriPosHostResponseCode.ToString();
            processResponse.Processor.ExpressResponseCode = hostResponse.ExpressResponseCode;
            processResponse.Processor.ExpressResponseMessage = hostResponse.ExpressResponseMessage;
            processResponse.Processor.HostResponseCode = hostResponse.HostResponseCode;
            processResponse.Processor.HostResponseMessage = hostResponse.HostResponseMessage;
            processResponse.Processor.RawResponse = hostResponse.HostRawResponse;
            processResponse.Processor.RawRequest = hostResponse.HostRawRequest;
            processResponse.Processor.ProcessorReferenceNumber = hostResponse.HostReferenceNumber;
            processResponse.Processor.ProcessorRequestFailed = hostResponse.HostRequestFailed;
            processResponse.Processor.ProcessorRequestWasApproved = hostResponse.HostRequestWasApproved;
            processResponse.IsApproved = hostResponse.IsApproved;
            processResponse.Processor.Logs = hostResponse.LogMessages;
            processResponse.GiftPointsBalance = hostResponse.GiftPointsBalance;
            processResponse.GiftRewardLevel = hostResponse.GiftRewardLevel;

            // A non-default post-host result from the custom flow overrides the status code
            // reported by the host.
            switch (TransactionData.PostHostProcessingResult)
            {
                case OfflineProcessingResult.Cancelled:
                    processResponse.StatusCode = TransactionFlowStatus.Failed;
                    break;
                case OfflineProcessingResult.Approved:
                    processResponse.StatusCode = TransactionFlowStatus.Good;
                    break;
                case OfflineProcessingResult.Declined:
                    processResponse.StatusCode = TransactionFlowStatus.Declined;
                    break;
                default:
                    processResponse.StatusCode = hostResponse.StatusCode;
                    break;
            }
        }

        private CustomTransactionFlow GetLocalBalanceQueryFlow(CurrencyCodeDto transactionCurrencyCode)
        {
            // The local balance flow supports only USD and CAD. Any other currency throws.
            if (transactionCurrencyCode == CurrencyCodeDto.Usd ||
            transactionCurrencyCode == CurrencyCodeDto.Cad)
            {
                return new BalanceQueryFlow(LaneContext, Host, TransactionData, CardData);
            }

            var message = string.Format("DEBIT EMV: currency currently not supported: {0} [{1}]", transactionCurrencyCode, (int)transactionCurrencyCode);
            throw new CustomTransactionFlowException(message);
        }

        private void Init(ILaneContext laneContext)
        {
            Log.Debug("Setting up the configuration for the transaction data", laneContext);
            laneContext.ThrowIfArgIsNull(nameof(laneContext));

            Log.Debug($"Setting the LaneContext to lane [{laneContext.Config.LaneId}]", laneContext);
            LaneContext = laneContext;
            LaneId = LaneContext.Config.LaneId;

            Application = new ApplicationSection();
            Transaction = new TransactionRequestTransactionSection();

            Credentials = new CredentialsSection
            {
                AcceptorId = LaneContext.Config.Host.AcceptorId,
                AccountId = LaneContext.Config.Host.AccountId,
                AccountToken = LaneContext.Config.Host.AccountToken,
                TerminalId = LaneContext.Config.Host.TerminalId
            };
        }

        /// <summary>
        /// The account number is copied only in masked form, and the BIN is added only when an
        /// account number is present.
        /// </summary>
        private void PopulateTransactionResponseWithTransactionData(TransactionProcessResponse processResponse)
        {
            if (TransactionData != null)
            {
                if (!string.IsNullOrWhiteSpace(TransactionData.AccountNumber))
                {
                    processResponse.AccountNumber = TransactionData.AccountNumber.Mask();
                    processResponse.BinValue = TransactionData.BinValue;
                }

                processResponse.PaymentType = TransactionData.PaymentType;
                processResponse.EBTType = TransactionData.EbtType;
                processResponse.CurrencyCode = LaneContext.Config.Transaction.CurrencyCode;
                processResponse.CountryCode = LaneContext.Config.Transaction.CountryCode;
                processResponse.Language = LaneContext.Config.Transaction.Language;
                processResponse.EntryMode = TransactionData.EntryMode.ParseToEnum<TransactionDataEntryModeDto>();
                processResponse.SignatureStatusCodeDto = TransactionData.SignatureStatusCodeDto;
                processResponse.TotalAmount = TransactionData.TotalAmount;
                processResponse.ExpirationMonth = TransactionData.ExpirationMonth;
                processResponse.ExpirationYear = TransactionData.ExpirationYear;

                if (TransactionData.BinFlags != BinFlag.None)
                {
                    // Each named BinFlag except None becomes an entry that is true when its name
                    // appears in the flags' combined string form. This test is a substring match
                    // on the name.
                    foreach (BinFlag flag in System.Enum.GetValues(typeof(BinFlag)).Cast<BinFlag>()
                        .Except(new[] { BinFlag.None }))
                    {
                        processResponse.BinAttributes.Add(flag.ToString(),
                            TransactionData.BinFlags.ToString().Contains(flag.ToString()));
                    }
                }
            }
        }

        /// <summary>
        ///     Handles the host completed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">
        ///     The request ID and result of delayed operation.
        /// </param>
        private void HandleHostCompleted(object sender, HostCompletedEventArgs args)
        {
            hostLogs.Add(args.ToString());
            Log.Debug("Processor Completed. Processor Response Message: " + args.HostResponseMessage,
                LaneContext);
            // Both handlers record their args in hostLogs, which becomes the processor log list in
            // the response.
            hostEventReceived.Set(args);
        }

        /// <summary>
        ///     Handles the host error event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">
        ///     The request ID and result of delayed operation.
        /// </param>
        private void HandleHostError(object sender, HostErrorEventArgs args)
        {
            hostLogs.Add(args.ToString());
            Log.Error("Processor Error Message: " + args.HostErrorMessage, LaneContext);
            Log.Error("Processor Error Code: " + args.HostErrorCode, LaneContext);
            hostEventReceived.Set(args);
        }

        #endregion
    }
}
