/*
 * Handles authorization requests by either forwarding a previously stored transaction or running a
 * fresh authorization pipeline against the lane's PIN pad. Post checks the request and lane id,
 * fills in missing configuration, asks the store-and-forward handler which path applies, and lets
 * that handler adjust the reply afterwards. The regular path loads the lane context, checks the
 * quick chip pre-read state, writes per-request overrides into lane configuration, maps API fields
 * onto an initialization DTO, runs the pipeline and copies its results back, clearing persisted
 * quick chip data where the flow ends or fails. The forward path converts the request for the
 * forward process and marks the stored message as processed, back to stored, or in error,
 * depending on the outcome. Exceptions of globally handled types are rethrown after quick chip
 * cleanup; all others are logged onto the returned response.
 */
using System;
using System.Threading.Tasks;
using ServiceStack;
using ServiceStack.FluentValidation.Results;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Utilities;
using TriPos.Api.Validators;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared;
using TriPos.Shared.Common;
using TransactionFlowStatus = TriPos.Shared.Common.TransactionFlowStatus;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;
using TriPos.Shared.Services;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class AuthorizationService : TriPosService
    {
        /// <summary>
        /// Runs forwarded requests; only ProcessForwardTransactionAsync uses it.
        /// </summary>
        private readonly IProcessRequest<ForwardRequestDto, TransactionProcessResponse> forwardProcess;
        private readonly MasterConfig masterConfig;
        /// <summary>
        /// Validates the whole AuthorizationRequest; each branch of
        /// VerifyAndMapApiValuesToProcessProperties calls it once.
        /// </summary>
        private readonly IValidationProvider validator;
        private readonly ILaneContextProvider laneContextProvider;
        /// <summary>
        /// Decides whether a request forwards a stored message, validates it, records the stored
        /// message's state after a forward, and may alter the reply.
        /// </summary>
        private readonly IStoreForwardServiceHandler storeForwardServiceHandler;
        /// <summary>
        /// Builds a new authorization pipeline for the lane on every regular request.
        /// </summary>
        private readonly IAuthorizationPipelineFactory _authorizationPipelineFactory;
        /// <summary>
        /// Read only when a forward comes back with an error, to decide whether the stored message
        /// goes back to stored.
        /// </summary>
        private readonly HostConnectionStatus hostConnectionStatus;

        /// <summary>
        /// Throws for a null master config, validation provider, lane context provider, forward
        /// process or store-and-forward handler; the pipeline factory, connection status and quick
        /// chip data service are stored as passed, the last one in the inherited DataService
        /// property.
        /// </summary>
        public AuthorizationService(
            IProcessRequest<ForwardRequestDto, TransactionProcessResponse> forwardProcess,
            MasterConfig masterConfig,
            IValidationProvider validationProvider,
            ILaneContextProvider laneContextProvider,
            IStoreForwardServiceHandler storeForwardServiceHandler,
            IAuthorizationPipelineFactory authorizationPipelineFactory,
            HostConnectionStatus hostConnectionStatus,
            IPreReadQuickChipDataService dataService)
        {
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));
            forwardProcess.ThrowIfArgIsNull(nameof(forwardProcess));
            storeForwardServiceHandler.ThrowIfArgIsNull(nameof(storeForwardServiceHandler));
            this.masterConfig = masterConfig;
            this.forwardProcess = forwardProcess;
            this.validator = validationProvider;
            this.laneContextProvider = laneContextProvider;
            this.storeForwardServiceHandler = storeForwardServiceHandler;
            this._authorizationPipelineFactory = authorizationPipelineFactory;
            this.hostConnectionStatus = hostConnectionStatus;
            this.DataService = dataService;
        }

        /// <summary>
        /// Returns a response for every failure except globally handled exception types, which are
        /// rethrown; other failures are logged and attached to the response instead of propagating.
        /// </summary>
        public async Task<AuthorizationResponse> Post(AuthorizationRequest request)
        {
            var response = new AuthorizationResponse(this.Request);

            // The logging context covers the whole request, including the catch block, so error
            // logs carry the request and response.
            using (new LoggingContext(request, response))
            {
                try
                {
                    this.VerifyRequestAndLaneIdAreNotNull(request);

                    // Must run before the store-and-forward validation and either path, because
                    // both paths read request.Configuration directly.
                    request.SetConfigurationIfNull();
                    this.storeForwardServiceHandler.Validate(request);

                    // Both paths fill in and return the response object they are given, so the
                    // reassignment keeps the same instance.
                    response = this.storeForwardServiceHandler.IsForwardTransaction(request)
                                   ? await this.ProcessForwardTransactionAsync(request, response)
                                   : await this.ProcessRegularTransactionAsync(request, response);

                    // Runs only when a path finished without throwing; the catch block skips it.
                    this.storeForwardServiceHandler.ModifyResponseIfStore(request, response, this.Response);
                }
                catch (Exception ex)
                {
                    // Globally handled exceptions are rethrown so the shared handler shapes the
                    // reply, but quick chip data left on the lane is cleared first.
                    if (this.IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        // The lane is looked up again because the lane context loaded inside the
                        // try block is not in scope here.
                        var laneContext = await this.laneContextProvider.GetLane(request);
                        bool quickChipDataNotEmpty = laneContext.QuickChipData != null && !laneContext.QuickChipData.IsQuickChipDataEmpty();

                        if (request.QuickChip && laneContext.QuickChipData != null)
                        {
                            // When an exception occurs during quick chip transaction, clear persisted data from both pre-read and regular quick chip transactions
                            // since we're now in authorization (transitioning from pre-read to regular quick chip)
                            // The PIN pad is reset (fromPreReadTimeout) only when the lane held quick chip data; okToReset: true
                            await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(this.DataService, laneContext, request, quickChipDataNotEmpty, okToReset: true)
                                .ConfigureAwait(false);
                        }

                        // A bare throw keeps the original stack trace for the global handler.
                        throw;
                    }

                    // Any other exception is swallowed: it is logged with the request, recorded on
                    // the response, and that response is returned.
                    Log.Error(LogMessages.PostError, ex, request);
                    response.AddProcessorLog(ex);
                }
            }

            return response;
        }

        /// <summary>
        /// Uses the lane context as the single source of configuration and device state, and
        /// returns early with errors when the quick chip pre-read state check fails.
        /// </summary>
        private async Task<AuthorizationResponse> ProcessRegularTransactionAsync(AuthorizationRequest request, AuthorizationResponse response)
        {
            response.ThrowIfArgIsNull(nameof(response));

            // The configuration overrides below are written into this lane context, which the
            // pipeline then reads.
            ILaneContext laneContext = await this.laneContextProvider.GetLane(request);

            // Use lane-specific QuickChip enablement, fall back to master config if not set
            bool quickChipEnabled = laneContext.StoreConfiguration.QuickChipEnabled ?? laneContext.Config.Application.QuickChip;

            // Records any mismatch between quick chip enablement, the PreRead and QuickChip flags,
            // and the lane's stored pre-read data as errors on the response, and returns a display
            // message through the out parameter; the HasErrors check that follows depends on this.
            QuickChipPreReadLogic.ValidateQuickChipPreReadState(
                quickChipEnabled,
                request.PreRead,
                request.QuickChip,
                out string quickChipMessage,
                laneContext,
                response,
                transactionRequest: "authorization",
                transactionType: QuickChipTransactionType.Authorization,
                PreReadId: request.PreReadId);

            if (response != null && response.HasErrors)
            {
                // Set the message that would need to be displayed with this error as well.
                if (!string.IsNullOrEmpty(quickChipMessage))
                {
                    response.QuickChipMessage = quickChipMessage;
                }

                // At this point the pipeline hasn't been executed so we shouldn't be dealing with
                // an error that would come from persisted QuickChip data info.
                // we still clear if present, without a PIN pad reset, so that on next request we start anew.
                await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(this.DataService, laneContext, request, fromPreReadTimeout: false, okToReset: false)
                            .ConfigureAwait(false);
                // The pipeline is never built on this path, so no device interaction happens.
                return response;
            }

            // An empty or missing string leaves the lane's value untouched; a non-empty one
            // replaces the backing value that the pipeline reads.
            if (!string.IsNullOrEmpty(request.Configuration.IsManualEntryAllowed))
            {
                laneContext.Config.PinPad.IsManualEntryAllowedBacking = request.Configuration.IsManualEntryAllowed;
            }

            if (!string.IsNullOrEmpty(request.Configuration.UserInputTimeout))
            {
                laneContext.Config.PinPad.UserInputTimeoutBacking = request.Configuration.UserInputTimeout;
            }

            // Only positive counts override the lane; for example 3 is stored as "3", while null,
            // 0 or negative values keep the lane setting.
            if (request.Configuration.CardReadRetries != null && request.Configuration.CardReadRetries > 0)
            {
                laneContext.Config.Transaction.CardReadRetriesBacking = Convert.ToString(request.Configuration.CardReadRetries);
            }

            // The value must parse with bool.TryParse, so "true" or "FALSE" pass, while "yes" or
            // "1" throw RequestValidationException before any pipeline work.
            if (!string.IsNullOrEmpty(request.IsCscSupported))
            {
                if (!bool.TryParse(request.IsCscSupported, out bool result))
                {
                    throw new RequestValidationException(ExceptionMessages.InvalidValueIsCscSupported);
                }

                // Unlike the manual-entry, timeout and retry overrides above, which write into the
                // existing sections, the Transaction section is replaced by its CloneShallow
                // result before the CSC flag is written.
                laneContext.Config.Transaction = laneContext.Config.Transaction.CloneShallow();
                laneContext.Config.Transaction.IsCscSupportedBacking = request.IsCscSupported;
            }

            // Credentials start from the lane's host configuration; RetrieveCredentialsFromHeader
            // may replace them later when all three credential headers are present.
            AuthorizationInitializeDto pipelineRequest = new AuthorizationInitializeDto
                                                             {
                                                             Credentials =
                                                             {
                                                             AcceptorId = laneContext.Config.Host.AcceptorId,
                                                             AccountId = laneContext.Config.Host.AccountId,
                                                             AccountToken = laneContext.Config.Host.AccountToken,
                                                             TerminalId = laneContext.Config.Host.TerminalId,
                                                             },
                                                             Lane = laneContext
                                                             };

            // Seeds the pipeline request from persisted quick chip data; the provisional amount
            // comes from the configuration string and falls back to 0.0 when it cannot be
            // converted.
            QuickChipPreReadLogic.InitializePipelineFromQuickChipPreReadData(
                quickChipEnabled,
                request.PreRead,
                request.QuickChip,
                request.Configuration.ProvisionalAmount.ToDecimal(0.0M),
                request.TipAmount,
                pipelineRequest,
                pipelineRequest.Lane.QuickChipData);

            // Must run before the pipeline is created, because it fills amounts, flags,
            // credentials and optional sections on pipelineRequest, and it can throw on a default
            // market code or a bad token type.
            this.VerifyAndMapApiValuesToProcessProperties(request, pipelineRequest);

            // InitializePipeline has to be called before ExecuteAsync so the pipeline has the
            // mapped request.
            var pipeline = this._authorizationPipelineFactory.Create(laneContext);
            pipeline.InitializePipeline(pipelineRequest);
            AuthorizationTransactionPipelineDto pipelineResponse = await pipeline.ExecuteAsync();

            // While the lane is still in pre-read, the reported provisional amount is provisional
            // plus tip, for example 20.00 + 3.00 = 23.00; otherwise it is zero.
            if (quickChipEnabled && laneContext.QuickChipData.PreRead)
            {
                // We're still in PreRead flow so don't persist data and keep the ProvRequestID
                pipelineResponse.ProvisionalAmount = pipelineRequest.ProvisionalAmount + pipelineRequest.TipAmount;
                pipelineResponse.CheckForPreReadId = pipelineRequest.CheckForPreReadId;

                await this.SetDefaultPreReadResponsesAsync(request, response, pipelineResponse).ConfigureAwait(false);
                // The new pre-read id goes back to the client so a later request can refer to this
                // pre-read.
                response.PreReadId = laneContext.QuickChipData.NewPreReadID;
            }
            else
            {
                pipelineResponse.ProvisionalAmount = decimal.Zero;
            }

            if (quickChipEnabled && laneContext.QuickChipData.PreRead)
            {
                pipelineResponse.ProvisionalAmount = pipelineRequest.ProvisionalAmount + pipelineRequest.TipAmount;
                await this.SetDefaultPreReadResponsesAsync(request, response, pipelineResponse).ConfigureAwait(false);
            }
            else
            {
                pipelineResponse.ProvisionalAmount = decimal.Zero;
            }

            // The lane configuration is needed to build the API response, so a missing one throws
            // here rather than inside the builder.
            pipelineResponse.Lane.Config.ThrowIfArgIsNull("laneConfiguration");

            // Copies the pipeline's transaction result onto the API response using the lane
            // configuration.
            this.BuildApiResponseFromPipelineResponse(response, pipelineResponse.Response, pipelineResponse.Lane.Config);

            if (response != null)
            {
                // MerchantId reports the acceptor id the pipeline actually used, either the lane's
                // or the one taken from the headers.
                response.MarketCode = pipelineResponse.MarketCode.ParseToEnum<MarketCode>();
                response.MerchantId = pipelineResponse.Credentials.AcceptorId;
                response.TransactionStored = pipelineResponse.TransactionStored;
                // Queries the PIN pad device itself, so this await depends on the device
                // responding.
                response.IsCardInserted = await laneContext.PinPad.IsCardInsertedAsync().ConfigureAwait(false);
            }

            // Only a quick chip authorization that has left pre-read clears persisted data here,
            // at the end of the flow.
            if (quickChipEnabled && laneContext.QuickChipData.QuickChip && !laneContext.QuickChipData.PreRead)
            {
                // In authorization no pre-read has timed out, so fromPreReadTimeout is false and the PIN pad is not reset;
                // okToReset=true at the end of the flow.
                await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(this.DataService, laneContext, request, fromPreReadTimeout: false, okToReset: true)
                        .ConfigureAwait(true);
            }

            return response;
        }

        /// <summary>
        /// Fills the pre-read defaults through the shared quick chip logic, then overwrites two
        /// amounts with the pipeline's values.
        /// </summary>
        internal async Task SetDefaultPreReadResponsesAsync(ILaneIdentifier laneId, AuthorizationResponse response, AuthorizationTransactionPipelineDto pipelineResponse)
        {
            await QuickChipPreReadLogic.SetDefaultPreReadResponsesAsync(this.DataService, laneId, response, pipelineResponse, QuickChipTransactionType.Authorization);
            response.ApprovedAmount = pipelineResponse.Response.ApprovedAmount; // in Authorization the ApprovedAmount gets set from mFD messages, set this instead to the response.
            response.SubTotalAmount = pipelineResponse.Response.SubTotalAmount; // in Authorization the SubTotalAmount gets set from mFD messages, set this instead to the response.
        }

        /// <summary>
        /// Builds configuration from the master config for the request's lane id instead of loading
        /// a lane context, so no PIN pad is involved.
        /// </summary>
        private async Task<AuthorizationResponse> ProcessForwardTransactionAsync(AuthorizationRequest request, AuthorizationResponse response)
        {
            Log.Trace(LogMessages.BuildingPipelineRequest, request);

            var laneConfig = new LaneConfiguration(request.LaneId, this.masterConfig);

            // Only settings the request left null are taken from the lane configuration; values
            // the request supplied are kept.
            request.Configuration.OverwriteRequestConfigWithLaneConfigIfNull(laneConfig);

            // The transaction type is forced to Authorization on the converted DTO, whatever the
            // conversion set.
            ForwardRequestDto pipelineRequest = request.ConvertTo<ForwardRequestDto>(laneConfig);
            pipelineRequest.TransactionType = TransactionType.Authorization;
            this.ParseHttpHeaderCredentialsAndValidate(pipelineRequest, false);

            try
            {
                Log.Trace("Sending request to process", request);
                TransactionProcessResponse pipelineResponse = await this.forwardProcess.ProcessRequestAsync(pipelineRequest);
                this.BuildApiResponseFromPipelineResponse(response, pipelineResponse, laneConfig);
                response.MerchantId = pipelineRequest.AcceptorId;

                // A non-error result marks the stored message processed; an error while the host
                // or processor is offline puts it back to stored; any other error marks it as
                // failed.
                if (pipelineResponse.StatusCode != TransactionFlowStatus.Error)
                {
                    this.storeForwardServiceHandler.MarkStoredMessageProcessed(request.RequestIdToForward, response);
                }
                else if (!this.hostConnectionStatus.IsOnline || pipelineResponse.Processor.IsProcessorOffline)
                {
                    this.storeForwardServiceHandler.MarkStoredMessageBackToStored(request.RequestIdToForward);
                }
                else
                {
                    this.storeForwardServiceHandler.MarkStoredMessageAsError(request.RequestIdToForward);
                }
            }
            catch (RequestAndStoredTransactionTypeMismatchException)
            {
                this.storeForwardServiceHandler.MarkStoredMessageBackToStored(request.RequestIdToForward);
                throw;
            }
            catch
            {
                this.storeForwardServiceHandler.MarkStoredMessageAsError(request.RequestIdToForward);
                throw;
            }

            return response;
        }

        /// <summary>
        /// Picks one of four validation branches from the PreRead and QuickChip flags; for example
        /// PreRead true with quick chip disabled skips the first three branches and lands in the
        /// last, where the request is validated without any amount being mapped.
        /// </summary>
        internal void VerifyAndMapApiValuesToProcessProperties(AuthorizationRequest request, AuthorizationInitializeDto initializeDto)
        {
            // Use lane-specific QuickChip enablement, fall back to master config if not set
            bool quickChipEnabled = initializeDto.Lane.StoreConfiguration.QuickChipEnabled ?? initializeDto.Lane.Config.Application.QuickChip;

            this.RetrieveApplicationDataFromHeader(initializeDto.Application);

            // A default market code is replaced by the lane's; if the lane's value also parses to
            // Default, an ArgumentException is thrown.
            if (request.Configuration.MarketCode == MarketCode.Default)
            {
                request.Configuration.MarketCode = initializeDto.Lane.Config.Transaction.MarketCode.ParseToEnum<MarketCode>();
                if (request.Configuration.MarketCode == MarketCode.Default)
                {
                    throw new ArgumentException("Market code must be a non default value", nameof(request.Configuration.MarketCode));
                }
            }

            if (quickChipEnabled && request.PreRead)
            {
                // The amount is swapped only for the validator call and restored afterwards, so
                // host processing sees the value the client sent.
                var originalTxnAmount = request.TransactionAmount;

                // pretty sure this hack is no longer necessary, but easier to leave in place than to finagle with the validator, which will rightly complain when TransactionAmount is 0
                request.TransactionAmount = "1.0";

                initializeDto.IsPreRead = request.PreRead;
                // A CheckForPreReadId given in the request wins; null falls back to the lane's
                // application setting.
                initializeDto.CheckForPreReadId = request.CheckForPreReadId ?? initializeDto.Lane.Config.Application.CheckForPreReadId;

                ValidationResult preReadValidationResult = this.validator.Validate(request);
                if (!preReadValidationResult.IsValid)
                {
                    this.HandleValidationFailure(preReadValidationResult, request);
                }

                // Restore original value after validation since we use 1.0 in validation, but need transaction amount for host processing
                request.TransactionAmount = originalTxnAmount;
            }
            else if (!request.PreRead && !request.QuickChip)
            {
                // An empty or unparsable amount becomes 0.
                initializeDto.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault(decimal.Zero);
                initializeDto.Transaction.TransactionAmount = initializeDto.TransactionAmount; // for PinPad

                ValidationResult regularResult = this.validator.Validate(request);
                if (!regularResult.IsValid)
                {
                    this.HandleValidationFailure(regularResult, request);
                }
            }
            else if (!request.PreRead && request.QuickChip)
            {
                // After a pre-read, the quick chip flag and the amount are set; the Transaction
                // section's amount is filled in later for every branch.
                initializeDto.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault(decimal.Zero);
                initializeDto.IsQuickChip = request.QuickChip;

                ValidationResult quickChipNotPreReadResult = this.validator.Validate(request);
                if (!quickChipNotPreReadResult.IsValid)
                {
                    this.HandleValidationFailure(quickChipNotPreReadResult, request);
                }
            }
            else
            {
                ValidationResult otherResult = this.validator.Validate(request);
                if (!otherResult.IsValid)
                {
                    this.HandleValidationFailure(otherResult, request);
                }
            }

            // These null fills must come before the .Value reads further down, which throw
            // InvalidOperationException when the nullable is still null.
            if (request.Configuration.CheckForDuplicateTransactions == null)
            {
                request.Configuration.CheckForDuplicateTransactions = initializeDto.Lane.Config.Transaction.CheckForDuplicateTransactions;
            }

            if (request.Configuration.AllowPartialApprovals == null)
            {
                request.Configuration.AllowPartialApprovals = initializeDto.Lane.Config.Transaction.AllowPartialApprovals;
            }

            initializeDto.PromptForSignature = request.Configuration.PromptForSignature.ParseToEnum<TransactionDataSignaturePromptOptionDto>();
            // Header credentials replace the lane credentials only when all three headers are
            // non-blank.
            this.RetrieveCredentialsFromHeader(initializeDto.Credentials);

            // The address is copied field by field only when the request supplies one; otherwise
            // the Transaction section's address is left as it was.
            if (request.Address != null)
            {
                initializeDto.Transaction.Address = new AddressDto
                                                        {
                                                            BillingAddress1 = request.Address.BillingAddress1,
                                                            BillingAddress2 = request.Address.BillingAddress2,
                                                            BillingCity = request.Address.BillingCity,
                                                            BillingEmail = request.Address.BillingEmail,
                                                            BillingName = request.Address.BillingName,
                                                            BillingPhone = request.Address.BillingPhone,
                                                            BillingPostalCode = request.Address.BillingPostalCode,
                                                            BillingState = request.Address.BillingState,
                                                            ShippingAddress1 = request.Address.ShippingAddress1,
                                                            ShippingAddress2 = request.Address.ShippingAddress2,
                                                            ShippingCity = request.Address.ShippingCity,
                                                            ShippingEmail = request.Address.ShippingEmail,
                                                            ShippingName = request.Address.ShippingName,
                                                            ShippingPhone = request.Address.ShippingPhone,
                                                            ShippingPostalCode = request.Address.ShippingPostalCode,
                                                            ShippingState = request.Address.ShippingState
                                                        };
            }

            // A null code stays null; any other value is cast directly to the DTO enum.
            initializeDto.Transaction.CardHolderPresentCode = request.CardHolderPresentCode == null
                                                                  ? default(CardHolderPresentCodeDto?)
                                                                  : (CardHolderPresentCodeDto)request.CardHolderPresentCode;

            initializeDto.Transaction.ReferenceNumber = request.ReferenceNumber;
            initializeDto.Transaction.SalesTaxAmount = request.SalesTaxAmount;
            initializeDto.Transaction.TipAmount = request.TipAmount;
            // Set in every branch; in a pre-read the restored client amount is used, and an
            // unparsable value becomes 0.
            initializeDto.Transaction.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault(decimal.Zero);

            // NonFinancialExpected is passed on only for unattended PIN pads.
            if (initializeDto.Lane.Config.PinPad.IsUnattended)
            {
                initializeDto.Transaction.NonFinancialExpected = request.NonFinancialExpected;
            }

            initializeDto.Action = request.Action;
            initializeDto.ClerkNumber = request.ClerkNumber;
            initializeDto.CommercialCardCustomerCode = request.CommercialCardCustomerCode;
            initializeDto.RecurringPaymentType = request.RecurringPaymentType;
            initializeDto.SubmissionType = request.SubmissionType;
            initializeDto.NetworkTransactionID = request.NetworkTransactionID;
            // The fee is turned into its string form and then parsed as a positive decimal, with
            // zero as the fallback.
            initializeDto.ConvenienceFeeAmount = request.ConvenienceFeeAmount.ToString().ToPositiveDecimalWithDefault(decimal.Zero);
            initializeDto.RequestId = request.RequestId;
            initializeDto.SalesTaxAmount = request.SalesTaxAmount;
            initializeDto.ShiftId = request.ShiftId;
            initializeDto.TicketNumber = request.TicketNumber;
            initializeDto.Healthcare.PopulateUsing<ServiceModels.Healthcare, HealthcareDto>(request.Healthcare);
            initializeDto.AllowPartialApprovals = request.Configuration.AllowPartialApprovals.Value;
            initializeDto.CheckForDuplicateTransactions = request.Configuration.CheckForDuplicateTransactions.Value;
            initializeDto.MarketCode = request.Configuration.MarketCode.ParseToEnum<MarketCodeDto>();
            initializeDto.CommercialCardCustomerCode = request.CommercialCardCustomerCode;
            // Manual entry needs both the request and the lane to allow it; for example a request
            // asking for it on a lane that disallows it yields false.
            initializeDto.InvokeManualEntry = request.InvokeManualEntry && initializeDto.Lane.Config.PinPad.IsManualEntryAllowed;
            initializeDto.DisplayTransactionAmount = request.DisplayTransactionAmount;
            initializeDto.CreditSurchargeAmount = request.CreditSurchargeAmount.ToString().ToPositiveDecimalWithDefault(decimal.Zero);
            // A missing indicator is sent as "0".
            initializeDto.EstimatedAmountIndicator = string.IsNullOrEmpty(request.EstimatedAmountIndicator) ? "0" : request.EstimatedAmountIndicator;
            if (!string.IsNullOrWhiteSpace(request.GetTokenType))
            {
                // Parsing ignores case, and a name that matches no token type throws
                // ArgumentException.
                initializeDto.GetTokenType = (TransactionTokenTypeDto)Enum.Parse(typeof(TransactionTokenTypeDto), request.GetTokenType, true);
            }

            if (request.Lodging != null)
            {
                initializeDto.Lodging = new LodgingDto();
                // A fresh LodgingDto is created before it is populated, so no values from an
                // earlier request carry over.
                initializeDto.Lodging.PopulateUsing<LodgingAuthorization, LodgingDto>(request.Lodging);
            }

            if (request.AutoRental != null)
            {
                initializeDto.AutoRental = new AutoRentalDto { Duration = request.AutoRental.Duration };
            }

            // Runs after all mapping, so it checks the final application data and credentials,
            // including any taken from headers.
            this.ParseHttpHeadersAndValidate(initializeDto.Application, initializeDto.Credentials);

            // For healthcare requests, AllowPartialApprovals set to false only produces a warning
            // and does not stop the transaction.
            if (this.RequestHasHealthcareParams(request))
            {
                if (!request.Configuration.AllowPartialApprovals.Value)
                {
                    Log.Warn(LogMessages.AllowPartialApprovalsFalseForHealthcareTransaction, request);
                }
            }
        }

        /// <summary>
        /// Copies the three application headers as they are, so a missing header leaves a null
        /// value in the section.
        /// </summary>
        private void RetrieveApplicationDataFromHeader(ApplicationSection applicationSection)
        {
            applicationSection.ApplicationId = this.Request.Headers["tp-application-id"];
            applicationSection.ApplicationName = this.Request.Headers["tp-application-name"];
            applicationSection.ApplicationVersion = this.Request.Headers["tp-application-version"];
        }

        /// <summary>
        /// Works all or nothing: if any of the three credential headers is missing or blank, none
        /// of the existing credentials are changed.
        /// </summary>
        private void RetrieveCredentialsFromHeader(IHostConfig credentials)
        {
            string acceptorId = this.Request.Headers["tp-express-acceptor-id"];
            string accountId = this.Request.Headers["tp-express-account-id"];
            string accountToken = this.Request.Headers["tp-express-account-token"];

            if (string.IsNullOrWhiteSpace(accountId) || string.IsNullOrWhiteSpace(acceptorId) || string.IsNullOrWhiteSpace(accountToken))
            {
                return;
            }

            credentials.AcceptorId = acceptorId;
            credentials.AccountId = accountId;
            credentials.AccountToken = accountToken;
        }
    }
}
