namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using TriPos.Hosts;
    using TriPos.Hosts.Common;
    using TriPos.Hosts.Events;
    using TriPos.Hosts.Express;
    using TriPos.Hosts.Interfaces;
    using TriPos.Pipeline.Common;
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

    /// <summary>
    ///     The Transaction Process used to do the following transactions: GiftCard Redeem, GiftCard Issue, GiftCard Reload,
    ///     GiftCard Voucher Sale.
    /// </summary>
    public class GiftCardTransactionProcess : IDisposable
    {
        /// <summary>
        ///     The host connection status.
        /// </summary>
        private readonly HostConnectionStatus hostConnectionStatus;

        /// <summary>
        ///     Whether or not this class has been disposed. Used to dispose once.
        /// </summary>
        private bool disposed;

        /// <summary>
        ///     Signalled when the host reports completion or an error.
        /// </summary>
        private readonly HostResetEvent hostEventReceived;

        /// <summary>
        ///     host and tripos application log messages
        /// </summary>
        private readonly List<string> hostLogs;

        /// <summary>
        ///     Initializes a new instance of the <see cref="GiftCardTransactionProcess" /> class.
        /// </summary>
        /// <param name="laneContext">The lane context.</param>
        /// <param name="host">The host.</param>
        /// <param name="hostConnectionStatus"></param>
        /// <param name="transactionType"></param>
        public GiftCardTransactionProcess(ILaneContext laneContext, IHost host, HostConnectionStatus hostConnectionStatus, TransactionType transactionType)
        {
            laneContext.ThrowIfArgIsNull(nameof(laneContext));
            Log.Debug("Obtaining the current lane context using the master config and lane Id", laneContext);
            this.TransactionType = transactionType;
            this.hostConnectionStatus = hostConnectionStatus;
            this.Init(laneContext);

            this.TransactionData = new TransactionData(this.LaneContext.Config.Application.BinFileName,
                this.LaneContext.RequestId) {RequestId = this.LaneContext.RequestId};

            this.hostEventReceived = new HostResetEvent();
            this.hostLogs = new List<string>();

            this.Host = host;
            this.Host.HostCompleted += this.HandleHostCompleted;
            this.Host.HostError += this.HandleHostError;
        }

        /// <summary>
        ///     Gets or sets the application section.
        /// </summary>
        /// <value>
        ///     The application section.
        /// </value>
        public ApplicationSection Application { get; set; }

        /// <summary>
        ///     Gets or sets the clerk number.
        /// </summary>
        /// <value>
        ///     The clerk number.
        /// </value>
        public string ClerkNumber { get; set; }

        /// <summary>
        ///     Gets or sets the credentials.
        /// </summary>
        /// <value>
        ///     The credentials.
        /// </value>
        public CredentialsSection Credentials { get; set; }

        /// <summary>
        ///     Gets or sets the lane context.
        /// </summary>
        /// <value>
        ///     The lane context.
        /// </value>
        public ILaneContext LaneContext { get; set; }

        /// <summary>
        ///     Gets or sets the host.
        /// </summary>
        /// <value>
        ///     The host.
        /// </value>
        public IHost Host { get; set; }

        /// <summary>
        ///     Gets or sets the card data.
        /// </summary>
        /// <value>
        ///     The card data.
        /// </value>
        public CardData CardData { get; set; }

        /// <summary>
        ///     Gets or sets the lane number.
        /// </summary>
        /// <value>
        ///     The lane number.
        /// </value>
        public int LaneId { get; set; }

        /// <summary>
        ///     whether or not partial approvals is set
        /// </summary>
        public bool PartialApprovalFlag { get; set; }

        /// <summary>
        ///     Gets or sets the shift identifier.
        /// </summary>
        /// <value>
        ///     The shift identifier.
        /// </value>
        public string ShiftId { get; set; }

        /// <summary>
        ///     Gets or sets the ticket number.
        /// </summary>
        /// <value>
        ///     The ticket number.
        /// </value>
        public string TicketNumber { get; set; }

        /// <summary>
        ///     Gets or sets the transaction data.
        /// </summary>
        /// <value>
        ///     The transaction data.
        /// </value>
        public TransactionData TransactionData { get; set; }

        /// <summary>
        ///     Gets or sets the transaction.
        /// </summary>
        /// <value>
        ///     The transaction.
        /// </value>
        public TransactionRequestTransactionSection Transaction { get; set; }

        /// <summary>
        ///     Gets or sets the type of the transaction.
        /// </summary>
        /// <value>
        ///     The type of the transaction.
        /// </value>
        public TransactionType TransactionType { get; set; }

        /// <summary>
        ///     Gets or sets whether the flow should invoke a manual entry after detecting a chip or swipe
        /// </summary>
        public bool InvokeManualEntry { get; set; }

        /// <summary>
        ///     Disposes the specified disposing.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        ///     Process as an asynchronous operation.
        /// </summary>
        /// <returns>
        ///     The asynchronous task.
        /// </returns>
        /// <exception cref="MissingConfigurationException">LaneContext cannot be null.</exception>
        /// <exception cref="AmountMismatchException">Payment amounts do not equal the total.</exception>
        /// <exception cref="TransactionFlowException">Default exceptional class: process internal errors.</exception>
        /// <exception cref="PinPadException">PinPad read/write error.</exception>
        public async Task<ProcessResponse> ProcessAsync()
        {

            bool runCancelOnPinPad = true;

            Log.Debug($"Processing [{this.TransactionType}]", this.LaneContext);

            if (this.LaneContext == null)
            {
                throw new MissingConfigurationException(ExceptionMessages.ContextConfigNull);
            }

            IHostResponse hostResponse = null;
            var exceptionOccurred = false;
            TransactionProcessResponse result;

            // Every path below either returns a response or rethrows. runCancelOnPinPad stays true
            // unless BuildResponse succeeds, so every caught failure also cancels the transaction
            // on the PIN pad after the finally block runs.
            try
            {
                this.InitializeTransactionData();

                Log.Trace(LogMessages.ObtainCardInfo, this.LaneContext);

                await this.ObtainCardDataAsync();

                Log.Trace(LogMessages.PreProcessCardInfo, this.LaneContext);
                Log.Trace(LogMessages.PreProcessCardInfo, this.LaneContext);

                this.TransactionData.ProcessCardData(this.CardData);

                this.GetPaymentType();

                var customFlow = this.GetCustomFlow();

                Log.Trace(LogMessages.UserInteraction, this.LaneContext);
                await customFlow.UserInteractAsync();

                Log.Trace(LogMessages.PreProcessTransaction, this.LaneContext);
                var preHostResponse = await customFlow.PreHostProcessingAsync();

                Log.Debug("Pre-host response is " + (preHostResponse == null ? "null" : "set"), this.LaneContext);

                // A non-null pre-host response skips the processor call completely. In that case
                // hostResponse stays null, and BuildResponse takes the pre-host response in its
                // place.
                if (preHostResponse == null)
                {
                    {
                        Log.Trace(LogMessages.OnlineProcessing, this.LaneContext);
                        // LaneStatus is set to Host only for the duration of the processor call.
                        // It is set back to Pipeline before post-host processing, but an exception
                        // thrown by DoHostProcessingAsync leaves it as Host.
                        this.LaneContext.LaneStatus = LaneStatus.Host;
                        hostResponse = await this.DoHostProcessingAsync();
                        Log.Trace(LogMessages.PostProcess, this.LaneContext);
                        this.LaneContext.LaneStatus = LaneStatus.Pipeline;
                        var postProcessResult = await customFlow.PostHostProcessingAsync(hostResponse);
                        Log.Debug("Post-host process result is " + postProcessResult.ToString(), this.LaneContext);

                        Log.Trace(LogMessages.BuildTransactionResponse, this.LaneContext);
                        // The post-host result has to be stored before BuildResponse runs.
                        // PopulateTransactionResponseWithHostResponseData reads it to override the
                        // status code.
                        this.TransactionData.PostHostProcessingResult = postProcessResult;
                    }
                }

                result = this.BuildResponse(hostResponse ?? preHostResponse);
                // This is cleared only after a response has been built successfully, so a
                // completed transaction is not cancelled on the PIN pad.
                runCancelOnPinPad = false;

            }
            catch (PinPadException ex)
            {
                exceptionOccurred = true;
                const string exMessage = "A PIN pad exception occurred.";
                // The log records whether the processor was reached. A non-null hostResponse means
                // DoHostProcessingAsync returned before the failure.
                var requestMade = hostResponse == null ? "No processor request attempted." : "Processor request made.";
                Log.Error(exMessage + " " + requestMade, ex, this.LaneContext);

                result = this.BuildErrorResponse(ex, hostResponse);
            }
            catch (TransactionFlowException ex)
            {
                exceptionOccurred = true;
                const string exMessage = "A transaction flow exception occurred.";
                var requestMade = hostResponse == null ? "No processor request attempted." : "Processor request made.";
                Log.Error(exMessage + " " + requestMade, ex, this.LaneContext);

                result = this.BuildErrorResponse(ex, hostResponse);
            }
            catch (TimeoutException ex)
            {
                exceptionOccurred = true;
                var requestMade = hostResponse == null ? "No processor request attempted." : "Processor request made.";
                Log.Error(ErrorMessages.TransactionTimeout + " " + requestMade, ex, this.LaneContext);

                // A timeout is reported to the caller as a processor error, not as a PIN pad
                // error.
                var exception = new TransactionFlowException(ErrorMessages.TransactionTimeout, TransactionFlowStatus.ProcessorError);

                result = this.BuildErrorResponse(exception, hostResponse);
            }
            catch (Exception ex)
            {
                exceptionOccurred = true;
                var requestMade = hostResponse == null ? "No processor request attempted." : "Processor request made.";
                Log.Fatal(ExceptionMessages.ExceptionThrown + " " + requestMade, ex, this.LaneContext);

                // A host response means a processor request was made, so an error response is
                // returned to report its outcome. With no host response the unknown exception is
                // rethrown; the PIN pad cancel below is then skipped, and only the connection
                // check in finally runs.
                if (hostResponse != null)
                {
                    result = this.BuildErrorResponse(new TransactionFlowException(ExceptionMessages.Error, TransactionFlowStatus.PinPadError), hostResponse);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // The connection check runs only when an exception was caught and the process is
                // not running in the cloud. An exception rethrown from the general catch still
                // passes through here, because the exception flag is set before the rethrow.
                if (exceptionOccurred && !EnvironmentUtility.IsCloud())
                {
                    //  Ensure the PIN pad is still connected.
                    Log.Debug($"Verifying PIN Pad connection for lane {this.LaneId}", this.LaneContext);
                    await this.LaneContext.PinPad.CheckConnectionAfterExceptionAsync();
                }
            }

            if (runCancelOnPinPad)
            {
                // If result is null, PinPadError is the fallback status. In practice every path
                // that reaches this line has assigned result.
                await PinPadHelper.CancelTransactionAsync(LaneContext, result?.StatusCode ?? TransactionFlowStatus.PinPadError);
            }

            return result;
        }

        /// <summary>
        ///     Builds an error response.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="hostResponse">The host response.</param>
        /// <returns>
        ///     The Transaction Process Response.
        /// </returns>
        /// <exception cref="InvalidOperationException">The Transaction Id, if set, requires a value.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The amounts being tendered do not equal the transaction amount -or-
        ///     the group of tender amounts do not equal the total.
        /// </exception>
        /// <exception cref="ArgumentNullException">Amount is null.</exception>
        /// <exception cref="JsonSerializationException">Error converting value to a JSON string.</exception>
        internal TransactionProcessResponse BuildErrorResponse(TransactionFlowException ex, IHostResponse hostResponse)
        {
            Log.Debug("Building error response.", this.LaneContext);

            var result = new TransactionProcessResponse();

            this.PopulateTransactionResponseWithTransactionData(result);

            if (hostResponse != null)
            {
                this.PopulateTransactionResponseWithHostResponseData(hostResponse, result);
            }
            else
            {
                // When the processor was never reached, the response is marked as not approved and
                // given PinPadError. That status is replaced below whenever an exception is
                // supplied.
                result.Processor.ProcessorRequestFailed = false;
                result.Processor.ProcessorRequestWasApproved = false;
                result.Processor.RawResponse = null;
                result.IsApproved = false;
                result.StatusCode = TransactionFlowStatus.PinPadError;
            }

            if (ex != null)
            {
                result.Processor.Logs.Add(ex.Message);

                result.AddError(ex);
                // The exception's status takes precedence over any status taken from the host
                // response or the default above.
                result.StatusCode = ex.Status;
            }

            return result;
        }

        /// <summary>
        ///     Builds the response.
        /// </summary>
        /// <param name="hostResponse">The host response.</param>
        /// <returns>
        ///     The response.
        /// </returns>
        /// <exception cref="InvalidOperationException">The Transaction Id, if set, requires a value.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The amounts being tendered do not equal the transaction amount -or-
        ///     the group of tender amounts do not equal the total.
        /// </exception>
        /// <exception cref="ArgumentNullException">Amount is null.</exception>
        /// <exception cref="JsonSerializationException">Error converting value to a JSON string.</exception>
        internal TransactionProcessResponse BuildResponse(IHostResponse hostResponse)
        {
            var result = new TransactionProcessResponse();

            this.PopulateTransactionResponseWithTransactionData(result);

            if (hostResponse != null)
            {
                this.PopulateTransactionResponseWithHostResponseData(hostResponse, result);
            }

            return result;
        }

        /// <summary>
        ///     Gets the type of the payment.
        /// </summary>
        /// <exception cref="PinPadException">
        ///     Thrown when the card being swiped cannot be identified as EMV or NON-EMV. Error
        ///     Code : InvalidDataEntry.
        /// </exception>
        internal virtual void GetPaymentType()
        {
            // Manual entry accepts only gift-capable cards and rejects debit-only cards. Swiped,
            // chip and contactless entries skip the debit-only check and need only gift
            // capability.
            if (this.TransactionData.EntryMode == TransactionDataEntryModeDto.Keyed)
            {
                if (this.TransactionData.IsCardDebitOnly)
                {
                    throw new PinPadException(TransactionFlowStatus.CardReadError, "Keyed in card was debit only. Debit cards must be swiped.");
                }
                else
                {
                    Log.Debug("Keyed in a credit capable card.", this.LaneContext);

                    if (this.TransactionData.IsCardGiftCapable)
                    {
                        this.TransactionData.PaymentType = PaymentType.Gift;
                    }
                    else
                    {
                        throw new PinPadException(TransactionFlowStatus.CardReadError,
                            "The card swiped is not being recognized as a gift card");
                    }
                }
            }
            else
            {
                if (this.TransactionData.IsCardGiftCapable)
                {
                    this.TransactionData.PaymentType = PaymentType.Gift;
                }
                else
                {
                    throw new PinPadException(TransactionFlowStatus.CardReadError,
                        "The card used is not being recognized as a gift card");
                }
            }
        }

        /// <summary>
        ///     Initializes the host request used for Host API requests.
        /// </summary>
        /// <exception cref="ArgumentNullException">Cannot have a null value for the CredentialsSection.AccountToken.</exception>
        internal void InitializeTransactionData()
        {
            Log.Trace(TransactionProcessMessages.InitializingHostRequest, this.LaneContext);

            // The constructor already creates TransactionData. This branch only rebuilds it if it
            // has been set to null since then.
            if (this.TransactionData == null)
            {
                this.TransactionData = new TransactionData(this.LaneContext.Config.Application.BinFileName,
                    this.LaneContext.RequestId) {RequestId = this.LaneContext.RequestId};
            }

            this.TransactionData.CreditSaleSignatureThresholdAmount =
                this.LaneContext.Config.Transaction.CreditSaleSignatureThresholdAmount;
            this.TransactionData.IsPinPadInteractiveMode =
                this.LaneContext.Config.PinPad.IsInteractiveMode;
            // Transaction is dereferenced here before the null check further down. Init always
            // assigns it a new section, so it is non-null unless a caller replaces it.
            this.TransactionData.TransactionId = this.Transaction.TransactionId;
            this.TransactionData.ReferenceNumber = this.Transaction.ReferenceNumber;
            this.TransactionData.ApprovalNumber = this.Transaction.ApprovalNumber;
            this.TransactionData.CardHolderPresentCode =
                this.Transaction.CardHolderPresentCode;

            if (this.Transaction != null)
            {
                this.TransactionData.OriginalAmount = this.Transaction.TransactionAmount;
            }

            this.TransactionData.TransactionType = this.TransactionType;
        }

        /// <summary>
        ///     Gets the transaction flow to use for this transaction.
        /// </summary>
        /// <returns>
        ///     The transaction flow to use.
        /// </returns>
        /// <exception cref="PinPadException">
        ///     PIN pad.  A debit only card was keyed in on the PIN pad. Debit cards must be
        ///     swiped.
        /// </exception>
        /// <exception cref="CustomTransactionFlowException">
        ///     DEBIT EMV: any currency other than USD or CAD is currently not
        ///     supported.
        /// </exception>
        protected internal virtual TriPos.Pipeline.Processes.Transactions.CustomFlows.CustomTransactionFlow GetCustomFlow()
        {
            // This debit-only manual check repeats the one in GetPaymentType, which already throws
            // for that case with a different status. Here it raises a PinPadException with an
            // InvalidDataEntry error code.
            if (this.TransactionData.IsCardDebitOnly &&
                this.TransactionData.EntryMode == TransactionDataEntryModeDto.Keyed)
            {
                throw new PinPadException(PinPadErrorCode.KeyedDebitCard,
                    "A debit only card was keyed in on the PIN pad. Debit cards must be swiped.");
            }
            else if (this.TransactionData.PaymentType == PaymentType.Gift)
            {
                return this.GetLocalGiftFlow(this.LaneContext.Config.Transaction.CurrencyCode);
            }
            else
            {
                throw new PinPadException(TransactionFlowStatus.CardReadError, "The card swiped is not being recognized as a gift card");
            }
        }

        /// <summary>
        ///     Read the user card's data asynchronously.
        /// </summary>
        /// <exception cref="PinPadException">Unable to obtain card data</exception>
        protected internal virtual async Task ObtainCardDataAsync()
        {
            // Magnetic stripe entry is always allowed. Every other entry method is added according
            // to config or PIN pad capability.
            var allowedEntryMethods = CardDataEntryMethods.Swiped;

            if (this.LaneContext.Config.PinPad.IsManualEntryAllowed && this.LaneContext.PinPad.CanDoKeyedCardEntry)
            {
                allowedEntryMethods |= CardDataEntryMethods.Keyed;
            }

            if (this.LaneContext.Config.Transaction.IsEmvSupported)
            {
                allowedEntryMethods |= CardDataEntryMethods.ContactIcc;
            }

            // A store-level setting, when present, overrides what the PIN pad can do. When it is
            // null, the PIN pad capability decides.
            if (this.LaneContext.Config.StoreConfiguration.ContactlessEmvEnabled ??
                this.LaneContext.PinPad.CanDoContactlessIccCardEntry)
            {
                allowedEntryMethods |= CardDataEntryMethods.ContactlessIcc;
            }

            if (this.LaneContext.Config.StoreConfiguration.ContactlessMsdEnabled ??
                this.LaneContext.PinPad.CanDoContactlessMsdCardEntry)
            {
                allowedEntryMethods |= CardDataEntryMethods.ContactlessMsd;
            }

            // InvokeManualEntry replaces all the flags set above, leaving manual entry as the only
            // method, even if config disallows manual entry.
            if (this.InvokeManualEntry)
            {
                allowedEntryMethods = CardDataEntryMethods.Keyed;
            }

            this.LaneContext.LaneStatus = LaneStatus.PinPad;

            // A card left in the chip reader from an earlier transaction has to be removed before
            // a new read. The wait is 60 * 1000 = 60000 ms, which is 60 seconds.
            var isCardInserted =
                await this.LaneContext.PinPad.CheckIfACardIsInsertedAsync().ConfigureAwait(false);
            if (isCardInserted)
            {
                await this.LaneContext.PinPad.WaitForCardToBeRemovedAsync(60 * 1000, true).ConfigureAwait(false);
            }

            this.CardData = await PinPadHelper.GetCardDataAsync(allowedEntryMethods, this.TransactionType,
                this.LaneContext.Config.Transaction.IsCscSupported, this.LaneContext, false);

            if (this.CardData == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "Unable to obtain card data");
            }
        }

        protected bool CheckPinPadConnection(IPinPad pinPad)
        {
            return pinPad.IsConnected;
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only
        ///     unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            // Handlers are detached only when LaneContext was set. Host is assumed to be non-null
            // here, because the constructor subscribes to it.
            if (disposing && this.LaneContext != null)
            {
                // Unsubscribing stops a Host that outlives this process from keeping a reference
                // to it and signalling a stale reset event.
                this.Host.HostCompleted -= this.HandleHostCompleted;
                this.Host.HostError -= this.HandleHostError;
            }

            this.disposed = true;
        }

        /// <summary>
        ///     Host processing as an asynchronous operation.
        /// </summary>
        /// <returns>
        ///     The host response.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        ///     Cannot waiting for response. -or-
        ///     Event values not obtainable.
        /// </exception>
        /// <exception cref="PinPadException">
        ///     PIN pad.  PinPad read/write error.
        /// </exception>
        protected virtual async Task<IHostResponse> DoHostProcessingAsync()
        {
            var hostData = new HostData
            {
                Application = this.Application,
                LaneId = this.LaneId,
                CardHolderPresentCode = this.TransactionData.CardHolderPresentCode,
                PaymentType = this.TransactionData.PaymentType,
                TransactionType = this.TransactionData.TransactionType,
                Credentials = this.Credentials,
                TerminalSerialNumber = this.LaneContext.PinPad.SerialNumber,
                TotalAmount = this.TransactionData.TotalAmount,
                CardData = this.CardData,
                ReferenceNumber = string.IsNullOrWhiteSpace(this.TransactionData.ReferenceNumber) ? null : this.TransactionData.ReferenceNumber,
                TransactionId = string.IsNullOrWhiteSpace(this.TransactionData.TransactionId) ? null : this.TransactionData.TransactionId,
                ApprovalNumber = string.IsNullOrWhiteSpace(this.TransactionData.ApprovalNumber) ? null : this.TransactionData.ApprovalNumber,
                ClerkNumber = this.ClerkNumber,
                ShiftId = this.ShiftId,
                TicketNumber = this.TicketNumber,
                AllowPartialApprovals = this.TransactionData.AllowPartialApprovals,
                MarketCode = this.TransactionData.MarketCode,
                DuplicateCheckDisable = !this.TransactionData.CheckForDuplicateTransactions,
                TerminalEMVKernelVersion = this.LaneContext.PinPad.EmvKernelVersion,
                TerminalModel = this.LaneContext.PinPad.Model,
                TerminalEnvironmentCode = this.LaneContext.Config.PinPad.IsUnattended ? TerminalEnvironmentCode.LocalUnattended : TerminalEnvironmentCode.LocalAttended,
                RequestId = this.LaneContext.RequestId,
                StoreCard = this.TransactionData.StoreCard,
                GiftCard = this.TransactionData.GiftCard,
                GiftProgramType = this.Transaction.GiftProgramType,
                GiftCardProgram = this.Transaction.GiftCardProgram,
                TerminalApplicationVersion = this.LaneContext.PinPad.ApplicationVersion
            };

            // An unrecognised TerminalType string is ignored, and the TerminalType property keeps
            // its default value.
            if (Enum.TryParse(this.LaneContext.Config.PinPad.TerminalType, out TriPos.Shared.Common.TerminalType terminalType))
            {
                hostData.TerminalType = terminalType;
            }

            Log.Trace(LogMessages.CallHost, this.LaneContext);

            await PinPadHelper.ShowPinPadMessageAsync(
                new PinPadPromptMessagesLocalized(this.LaneContext.PinPad.CultureInfo).Processing, this.LaneContext);

            var pinPadCapability = new PinPadCapability(
                canDoContactlessIccCardEntry: this.LaneContext.PinPad.CanDoContactlessIccCardEntry,
                canDoContactIccCardEntry: this.LaneContext.PinPad.CanDoContactIccCardEntry,
                canDoContactlessMsdCardEntry: this.LaneContext.PinPad.CanDoContactlessMsdCardEntry,
                canDoSwipedCardEntry: this.LaneContext.PinPad.CanDoSwipedCardEntry,
                canDoKeyedCardEntry: this.LaneContext.PinPad.CanDoKeyedCardEntry);

            // The Host reports its outcome through the HostCompleted and HostError events, not
            // through a return value. The handlers store the event args in hostEventReceived
            // before this check reads them.
            await this.Host.ProcessTransactionAsync(hostData, pinPadCapability);

            var result = new HostResponse();

            // Only a completed event produces a host response. A host error event, or no event at
            // all, is treated as a failed request with GatewayError.
            if (this.hostEventReceived.IsCompleted)
            {
                // This cast depends on IsCompleted being true only when Set received
                // HostCompletedEventArgs.
                var e = (HostCompletedEventArgs)this.hostEventReceived.HostEventArgs;
                result.HostApprovalNumber = e.ApprovalNumber;
                result.HostApprovedAmount = e.HostApprovedAmount;
                result.HostCardLogo = e.CardLogo;
                result.EmvTags = e.HostEmvTags;
                result.HostPaymentAccountId = e.PaymentAccountId;
                result.HostPaymentAccountReferenceNumber = e.PaymentAccountReferenceNumber;
                result.HostRawResponse = e.HostRawResponse;
                result.HostRawRequest = hostData.RawRequest;
                result.TriPosHostResponseCode = e.TriPosHostResponseCode;
                result.ExpressResponseCode = e.ExpressResponseCode;
                result.ExpressResponseMessage = e.ExpressResponseMessage;
                result.HostResponseCode = e.HostResponseCode;
                result.HostResponseMessage = e.HostResponseMessage;
                result.HostTransactionDateTime = e.HostTransactionDateTime;
                result.HostTransactionId = e.TransactionId;
                result.HostReferenceNumber = e.ReferenceNumber;
                result.BalanceAmount = e.HostBalanceAmount;
                result.BalanceCurrencyCode = e.HostBalanceCurrencyCode;
                // TRANS_OK_WITH_ERROR still counts as an approval. Any other processor code means
                // not approved, and the status becomes PinPadError.
                result.HostRequestWasApproved = e.TriPosHostResponseCode == TriPosHostResponseCode.Approved ||
                                          e.TriPosHostResponseCode == TriPosHostResponseCode.TRANS_OK_WITH_ERROR;
                result.IsApproved = result.HostRequestWasApproved;
                result.StatusCode = result.IsApproved
                    ? TransactionFlowStatus.Completed
                    : TransactionFlowStatus.PinPadError;
                // This passes the same list instance, not a copy. Entries added later by the event
                // handlers will appear in the response logs.
                result.LogMessages = this.hostLogs;
                result.GiftPointsBalance = e.GiftPointsBalance;
                result.GiftRewardLevel = e.GiftRewardLevel;
            }
            else
            {
                result.HostRequestFailed = true;
                result.StatusCode = TransactionFlowStatus.GatewayError;
            }

            return result;
        }

        /// <summary>
        ///     Populates the transaction response with host response data.
        /// </summary>
        /// <param name="hostResponse">The host response.</param>
        /// <param name="processResponse">The process response.</param>
        private void PopulateTransactionResponseWithHostResponseData(IHostResponse hostResponse,
            TransactionProcessResponse processResponse)
        {
            processResponse.ApprovedAmount = hostResponse.HostApprovedAmount;
            processResponse.ApprovalNumber = hostResponse.HostApprovalNumber;
            processResponse.BalanceAmount = hostResponse.BalanceAmount;
            processResponse.BalanceCurrencyCode = hostResponse.BalanceCurrencyCode;
            processResponse.CardLogo = hostResponse.HostCardLogo;
            processResponse.TransactionId = hostResponse.HostTransactionId;
            // The "O" round-trip format keeps the offset and the full precision of the date and
            // time.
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

            processResponse.GiftRewardLevel = hostResponse.GiftRewardLevel;
            processResponse.GiftPointsBalance = hostResponse.GiftPointsBalance;

            // An offline post-host outcome overrides the status that came from the host. For
            // example, with RelaxApprovalOffline the status is Completed even when the host
            // declined.
            switch (this.TransactionData.PostHostProcessingResult)
            {
                case OfflineProcessingResult.SignatureRejected:
                    processResponse.StatusCode = TransactionFlowStatus.PinPadError;
                    break;
                case OfflineProcessingResult.RelaxApprovalOffline:
                    processResponse.StatusCode = TransactionFlowStatus.Completed;
                    break;
                case OfflineProcessingResult.DeclinedOffline:
                    processResponse.StatusCode = TransactionFlowStatus.RequestError;
                    break;
                default:
                    processResponse.StatusCode = hostResponse.StatusCode;
                    break;
            }
        }

        /// <summary>
        ///     Populates the transaction response with transaction data.
        /// </summary>
        /// <param name="processResponse">The process response.</param>
        private void PopulateTransactionResponseWithTransactionData(TransactionProcessResponse processResponse)
        {
            if (this.TransactionData == null) return;

            if (!string.IsNullOrWhiteSpace(this.TransactionData.AccountNumber))
            {
                // Only the last four digits of the account number stay visible. The BIN is
                // returned only when there is an account number.
                processResponse.AccountNumber = this.TransactionData.AccountNumber.Mask(0, 4);
                processResponse.BinValue = this.TransactionData.BinValue;
            }

            processResponse.PaymentType = this.TransactionData.PaymentType;
            processResponse.CurrencyCode = this.LaneContext.Config.Transaction.CurrencyCode;
            processResponse.CountryCode = this.LaneContext.Config.Transaction.CountryCode;
            processResponse.Language = this.LaneContext.Config.Transaction.Language;
            processResponse.EntryMode = this.TransactionData.EntryMode.ParseToEnum<TransactionDataEntryModeDto>();
            processResponse.SignatureStatusCodeDto = this.TransactionData.SignatureStatusCodeDto;
            processResponse.TotalAmount = this.TransactionData.TotalAmount;

            if (this.TransactionData.BinFlags != BinFlag.None)
            {
                // Each BinFlag except None gets an entry that is true when that flag is set. The
                // check is a substring match on the flags' string form, so one flag name contained
                // in another would also report true.
                foreach (var binFlag in Enum.GetValues(typeof(BinFlag)).Cast<BinFlag>().Except(new[]
                {
                    BinFlag.None
                }))
                    processResponse.BinAttributes.Add(binFlag.ToString(),
                        this.TransactionData.BinFlags.ToString().Contains(binFlag.ToString()));
            }
        }

        /// <summary>
        ///     Handles the host completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="HostCompletedEventArgs" /> instance containing the event data.</param>
        private void HandleHostCompleted(object sender, HostCompletedEventArgs args)
        {
            this.hostLogs.Add(args.ToString());
            // Handlers run on the Host's thread and only record the result. DoHostProcessingAsync
            // reads it after ProcessTransactionAsync finishes.
            Log.Debug("Processor Completed. Processor Response Message: " + args.HostResponseMessage);
            this.hostEventReceived.Set(args);
        }

        /// <summary>
        ///     Handles the host error.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="HostErrorEventArgs" /> instance containing the event data.</param>
        private void HandleHostError(object sender, HostErrorEventArgs args)
        {
            this.hostLogs.Add(args.ToString());
            Log.Error("Processor Error Message: " + args.HostErrorMessage);
            Log.Error("Processor Error Code: " + args.HostErrorCode);
            this.hostEventReceived.Set(args);
        }

        /// <summary>
        ///     Initializes this instance.
        /// </summary>
        /// <param name="laneContext">The lane context.</param>
        /// <exception cref="ArgumentNullException">laneContext is null.</exception>
        private void Init(ILaneContext laneContext)
        {
            laneContext.ThrowIfArgIsNull(nameof(laneContext));
            // The credentials are copied from the Host section of the lane config when the process
            // is created. Later config changes do not reach this instance.
            laneContext.ThrowIfArgIsNull(nameof(laneContext.Config));
            Log.Debug("Setting up the configuration for the transaction data", laneContext);
            Log.Debug($"Setting the LaneContext to lane [{laneContext.Config.LaneId}]", laneContext);
            this.LaneContext = laneContext;
            this.LaneId = this.LaneContext.Config.LaneId;

            this.Application = new ApplicationSection();
            this.Transaction = new TransactionRequestTransactionSection();

            this.Credentials = new CredentialsSection
            {
                AcceptorId = this.LaneContext.Config.Host.AcceptorId,
                AccountId = this.LaneContext.Config.Host.AccountId,
                AccountToken = this.LaneContext.Config.Host.AccountToken,
                TerminalId = this.LaneContext.Config.Host.TerminalId
            };
        }
        /// <summary>
        /// Gets the local gift flow.
        /// </summary>
        /// <param name="transactionCurrencyCode">The transaction currency code.</param>
        /// <returns>The Local Gift Flow.</returns>
        /// <exception cref="CustomTransactionFlowException">Currencies other than USD and CAD are not supported.</exception>
        private TriPos.Pipeline.Processes.Transactions.CustomFlows.CustomTransactionFlow GetLocalGiftFlow(CurrencyCodeDto transactionCurrencyCode)
        {
            // Only USD and CAD get the gift flow. Any other currency throws, and the message
            // includes the enum name and its numeric value.
            if (transactionCurrencyCode == CurrencyCodeDto.Usd || transactionCurrencyCode == CurrencyCodeDto.Cad)
            {
                return new GiftCardFlow(this.LaneContext, this.Host, this.TransactionData, this.CardData);
            }
            else
            {
                throw new CustomTransactionFlowException(
                    $"DEBIT EMV: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
            }
        }
    }
}
