/*
 * Handles refund POST requests by sending each one down one of two paths. Post checks the request,
 * fills in missing configuration, and asks the store-and-forward handler whether the request
 * replays a stored refund. A replay goes through the forward process and then updates the stored
 * message's status. Any other request runs the card refund pipeline, using lane context that this
 * code changes in place with request overrides and QuickChip pre-read state. Global-handler
 * exceptions are rethrown after persisted QuickChip data is cleared; all other exceptions are
 * logged and attached to the returned response.
 */
namespace TriPos.Api.Services
{
    using System;
    using System.Threading.Tasks;
    using Common;
    using Exceptions;
    using Pipeline.Common;
    using Pipeline.Pipelines;
    using Pipeline.Pipelines.Dto;
    using Pipeline.Processes.Transactions.Processes;
    using ServiceModels;
    using ServiceStack;
    using Shared.Common;
    using TransactionFlowStatus = TriPos.Shared.Common.TransactionFlowStatus;
    using Shared.Configuration;
    using Shared.Exceptions;
    using Shared.Extensions;
    using Shared.Logging;
    using Shared.Mapper;
    using Shared.Messaging;
    using Shared.Models;
    using Shared.Requests;
    using Shared.Resources;
    using Shared.Services;
    using Utilities;
    using Validators;

    [HeaderValidation]
    public class RefundService : TriPosService
    {
        /// <summary>
        /// Used only by the forward path to resend a stored refund; the regular path never touches
        /// it.
        /// </summary>
        private readonly IProcessRequest<ForwardRequestDto, TransactionProcessResponse> forwardProcess;
        /// <summary>
        /// Must be given its input through InitializePipeline before each ExecuteAsync;
        /// ProcessRegularTransactionAsync does both in that order.
        /// </summary>
        private readonly IPipeline<CardRefundInitializeDto, CardRefundPipelineDto> cardRefundPipeline;
        private readonly MasterConfig masterConfig;
        private readonly IValidationProvider validator;
        private readonly ILaneContextProvider laneContextProvider;
        private readonly IStoreForwardServiceHandler storeForwardServiceHandler;
        /// <summary>
        /// Read only after a forward attempt returns an error, to choose between marking the stored
        /// message as failed or putting it back as stored.
        /// </summary>
        private readonly HostConnectionStatus hostConnectionStatus;

        /// <summary>
        /// The data service is kept in the inherited DataService property, which the QuickChip
        /// helpers use to set or clear persisted pre-read data.
        /// </summary>
        public RefundService(
            IProcessRequest<ForwardRequestDto, TransactionProcessResponse> forwardProcess,
            MasterConfig masterConfig,
            IMapToProcessDataStructures mapToProcessDataStructures,
            ILaneContextProvider laneContextProvider,
            IStoreForwardServiceHandler storeForwardServiceHandler,
            IPipeline<CardRefundInitializeDto, CardRefundPipelineDto> cardRefundPipeline,
            HostConnectionStatus hostConnectionStatus,
            IValidationProvider validationProvider,
            IPreReadQuickChipDataService dataService)
        {
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));
            mapToProcessDataStructures.ThrowIfArgIsNull(nameof(mapToProcessDataStructures));
            forwardProcess.ThrowIfArgIsNull(nameof(forwardProcess));
            storeForwardServiceHandler.ThrowIfArgIsNull(nameof(storeForwardServiceHandler));

            this.masterConfig = masterConfig;
            this.forwardProcess = forwardProcess;
            this.validator = validationProvider;
            this.laneContextProvider = laneContextProvider;
            this.storeForwardServiceHandler = storeForwardServiceHandler;
            this.cardRefundPipeline = cardRefundPipeline;
            this.hostConnectionStatus = hostConnectionStatus;
            this.DataService = dataService;
        }

        public async Task<object> Post(RefundRequest request)
        {
            // The same response instance is passed into whichever path runs and returned by it, so
            // fields set before an exception are still there when the catch block adds the
            // processor log.
            RefundResponse response = new RefundResponse(Request);

            using (new LoggingContext(request, response))
            {
                try
                {
                    this.VerifyRequestAndLaneIdAreNotNull(request);
                    // Runs before validation and routing because both paths read
                    // request.Configuration without checking it for null.
                    request.SetConfigurationIfNull();

                    this.storeForwardServiceHandler.Validate(request);

                    // Exactly one path runs per request.
                    response = this.storeForwardServiceHandler.IsForwardTransaction(request)
                        ? await this.ProcessForwardTransactionAsync(request, response).ConfigureAwait(false)
                        : await this.ProcessRegularTransactionAsync(request, response).ConfigureAwait(false);

                    // Runs only when the chosen path returns without throwing, and receives the
                    // HTTP response as well as the API response.
                    this.storeForwardServiceHandler.ModifyResponseIfStore(request, response, this.Response);
                }
                catch (Exception ex)
                {
                    // These exceptions leave Post through the bare throw, which keeps the original
                    // stack trace; persisted QuickChip data is cleared first so the lane does not
                    // keep pre-read state from the failed call.
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        var laneCtx = await laneContextProvider.GetLane(request).ConfigureAwait(false);
                        // True when there is no QuickChip data object at all, or when one exists
                        // and is not empty; it is false only for an existing but empty data
                        // object.
                        var prereadDataExists = laneCtx.QuickChipData == null || !laneCtx.QuickChipData.IsQuickChipDataEmpty();

                        if (request.QuickChip)
                        {
                            await Utilities.QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(DataService, laneCtx, request, prereadDataExists, true).ConfigureAwait(false);
                        }

                        throw;
                    }

                    // Every other exception is swallowed here: the caller gets a normal response
                    // that carries the processor log instead of an error status.
                    Log.Error(LogMessages.PostError, ex, request);
                    response.AddProcessorLog(ex);
                }
            }

            return response;
        }

        private async Task<RefundResponse> ProcessRegularTransactionAsync(RefundRequest request, RefundResponse response)
        {
            response.ThrowIfArgIsNull(nameof(response));

            var laneCtx = await laneContextProvider.GetLane(request).ConfigureAwait(false);

            // A store-level setting wins over the application setting. For example,
            // QuickChipEnabled = false gives false even if Application.QuickChip is true, and null
            // falls back to Application.QuickChip.
            var nullableFlag = laneCtx.StoreConfiguration.QuickChipEnabled;

            var isQuickChip = nullableFlag.HasValue 
                ? nullableFlag.GetValueOrDefault() 
                : laneCtx.Config.Application.QuickChip;

            // May add errors to the response and return a message through quickChipMessage; the
            // check just below depends on those errors.
            QuickChipPreReadLogic.ValidateQuickChipPreReadState(isQuickChip, request.PreRead, request.QuickChip, out string quickChipMessage, laneCtx, response, "refund", QuickChipTransactionType.Refund, request.PreReadId);

            // On a pre-read state error the pipeline never runs: the message is copied to the
            // response, persisted QuickChip data is cleared, and the error response is returned.
            if (response != null && response.HasErrors)
            {
                if (!string.IsNullOrEmpty(quickChipMessage))
                {
                    response.QuickChipMessage = quickChipMessage;
                }

                await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(DataService, laneCtx, request, false, false).ConfigureAwait(false);

                return response;
            }

            // Non-empty request values overwrite the lane's backing settings on the shared lane
            // context; empty or null strings leave the lane's value unchanged.
            if (!string.IsNullOrEmpty(request.Configuration.IsManualEntryAllowed))
            {
                laneCtx.Config.PinPad.IsManualEntryAllowedBacking = request.Configuration.IsManualEntryAllowed;
            }

            if (!string.IsNullOrEmpty(request.Configuration.IsGiftSupported))
            {
                laneCtx.Config.Transaction.IsGiftSupportedBacking = request.Configuration.IsGiftSupported;
            }

            if (!string.IsNullOrEmpty(request.Configuration.UserInputTimeout))
            {
                laneCtx.Config.PinPad.UserInputTimeoutBacking = request.Configuration.UserInputTimeout;
            }

            // Only a positive retry count is applied. With 0 the lane keeps its value, and with 3
            // the backing field becomes "3".
            if (request.Configuration.CardReadRetries > 0)
            {
                laneCtx.Config.Transaction.CardReadRetriesBacking = request.Configuration.CardReadRetries.ToString();
            }

            // The value must parse as a bool, so "yes" throws RequestValidationException. When it
            // parses, the original string is stored, not the parsed bool.
            if (!string.IsNullOrEmpty(request.IsCscSupported))
            {
                var isParsable = bool.TryParse(request.IsCscSupported, out var isCscSupported);
                if (!isParsable)
                {
                    throw new RequestValidationException(ExceptionMessages.InvalidValueIsCscSupported);
                }

                // The Transaction settings object is replaced by the result of CloneShallow before
                // the flag is written, so the write lands on that returned object.
                laneCtx.Config.Transaction = laneCtx.Config.Transaction.CloneShallow();
                laneCtx.Config.Transaction.IsCscSupportedBacking = request.IsCscSupported;
            }

            // Host credentials come from the lane configuration;
            // VerifyAndMapApiValuesToProcessProperties later parses HTTP header credentials into
            // this same Credentials object.
            var pipelineInitializeDto = new CardRefundInitializeDto
            {
                Credentials =
                {
                    AcceptorId = laneCtx.Config.Host.AcceptorId,
                    AccountId = laneCtx.Config.Host.AccountId,
                    AccountToken = laneCtx.Config.Host.AccountToken,
                    TerminalId = laneCtx.Config.Host.TerminalId
                },
                Lane = laneCtx
            };

            // A missing or unparsable provisional amount falls back to 0.0, and the tip passed in
            // is always 0.0.
            QuickChipPreReadLogic.InitializePipelineFromQuickChipPreReadData(isQuickChip, request.PreRead, request.QuickChip, request.Configuration.ProvisionalAmount.ToDecimal(0.0M), 0.0M, pipelineInitializeDto, pipelineInitializeDto.Lane.QuickChipData);

            // Runs after the QuickChip initialization, so the request mapping and validation see
            // the pre-read fields already set on the DTO.
            this.VerifyAndMapApiValuesToProcessProperties(request, pipelineInitializeDto);

            this.cardRefundPipeline.InitializePipeline(pipelineInitializeDto);
            var pipelineResponse = await this.cardRefundPipeline.ExecuteAsync().ConfigureAwait(false);

            // For a completed pre-read, the provisional amount is the sum of the DTO amounts (for
            // example 10.00 + 2.00 = 12.00), and the new pre-read id goes back to the caller.
            // Otherwise the provisional amount is forced to 0.
            if (isQuickChip && laneCtx.QuickChipData.PreRead)
            {
                pipelineResponse.ProvisionalAmount = pipelineInitializeDto.ProvisionalAmount + pipelineInitializeDto.TipAmount;
                pipelineResponse.CheckForPreReadId = pipelineInitializeDto.CheckForPreReadId;

                await QuickChipPreReadLogic.SetDefaultPreReadResponsesAsync(DataService, request, response, pipelineResponse, QuickChipTransactionType.Refund).ConfigureAwait(false);

                response.PreReadId = laneCtx.QuickChipData.NewPreReadID;
            }
            else
            {
                pipelineResponse.ProvisionalAmount = 0;
            }

            // The lane configuration is checked here because the response builder needs it to
            // format the response.
            pipelineResponse.Lane.Config.ThrowIfArgIsNull("laneConfiguration");

            this.BuildApiResponseFromPipelineResponse(response, pipelineResponse.Response, pipelineResponse.Lane.Config);

            if (response != null)
            {
                response.MerchantId = pipelineResponse.Credentials.AcceptorId;
            }

            // After a QuickChip transaction that was not a pre-read finishes, the persisted
            // pre-read data has been consumed and is cleared.
            if (isQuickChip && laneCtx.QuickChipData.QuickChip && !laneCtx.QuickChipData.PreRead)
            {
                await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(DataService, laneCtx, request, false, true).ConfigureAwait(true);
            }

            return response;
        }

        /// <summary>
        /// Validates the request with one of four branches and copies its values into the pipeline
        /// DTO. The branches are: QuickChip-enabled pre-read; plain refund (neither flag set);
        /// QuickChip without pre-read; and everything else, which is a pre-read while QuickChip is
        /// disabled.
        /// </summary>
        internal void VerifyAndMapApiValuesToProcessProperties(RefundRequest request, CardRefundInitializeDto initializeDto)
        {
            if ((initializeDto.Lane.StoreConfiguration.QuickChipEnabled.HasValue ? initializeDto.Lane.StoreConfiguration.QuickChipEnabled.GetValueOrDefault() : initializeDto.Lane.Config.Application.QuickChip) && request.PreRead)
            {
                // During a pre-read the amount is swapped for "1.0" so the validator sees a fixed
                // amount rather than the caller's value; the original is put back afterward.
                var transAmt = request.TransactionAmount;
                request.TransactionAmount = "1.0";

                initializeDto.IsPreRead = request.PreRead;
                // A per-request CheckForPreReadId overrides the application default.
                initializeDto.CheckForPreReadId = request.CheckForPreReadId.HasValue ? request.CheckForPreReadId.GetValueOrDefault() : initializeDto.Lane.Config.Application.CheckForPreReadId;

                var refundPreReadValidation = validator.Validate(request);
                if (!refundPreReadValidation.IsValid)
                {
                    this.HandleValidationFailure(refundPreReadValidation, request);
                }

                request.TransactionAmount = transAmt;
            }
            else if (!request.PreRead && !request.QuickChip)
            {
                // In a plain refund the parsed amount is set on both the DTO and its Transaction;
                // the QuickChip branch below sets only the top-level amount.
                initializeDto.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault();
                initializeDto.Transaction.TransactionAmount = initializeDto.TransactionAmount;
                var refundNormalValidation = validator.Validate(request);
                if (!refundNormalValidation.IsValid)
                {
                    this.HandleValidationFailure(refundNormalValidation, request);
                }
            }
            else if (!request.PreRead && request.QuickChip)
            {
                initializeDto.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault();
                initializeDto.IsQuickChip = request.QuickChip;
                var refundQuickChipValidation = validator.Validate(request);
                if (!refundQuickChipValidation.IsValid)
                {
                    this.HandleValidationFailure(refundQuickChipValidation, request);
                }
            }
            else
            {
                var refundGenericValidation = validator.Validate(request);
                if (!refundGenericValidation.IsValid)
                {
                    this.HandleValidationFailure(refundGenericValidation, request);
                }
            }

            // Parses the application and credential HTTP headers into the DTO, on top of the
            // credentials taken from the lane host config.
            ParseHttpHeadersAndValidate(initializeDto.Application, initializeDto.Credentials);

            request?.SetConfigurationIfNull();

            // Each nullable request flag overrides the lane default only when it has a value; null
            // falls back to the lane's Transaction settings.
            initializeDto.AllowPartialApprovals = request.Configuration.AllowPartialApprovals.HasValue ? request.Configuration.AllowPartialApprovals.GetValueOrDefault() : initializeDto.Lane.Config.Transaction.AllowPartialApprovals;
            initializeDto.CheckForDuplicateTransactions = request.Configuration.CheckForDuplicateTransactions.HasValue ? request.Configuration.CheckForDuplicateTransactions.GetValueOrDefault() : initializeDto.Lane.Config.Transaction.CheckForDuplicateTransactions;
            initializeDto.PromptForSignature = request.Configuration.PromptForSignature.ParseToEnum<TransactionDataSignaturePromptOptionDto>();

            // An unset market code is taken from the lane. If the lane's value also parses to the
            // enum default, an ArgumentException names MarketCode; otherwise the resolved code is
            // written back onto the request.
            if (request.Configuration.MarketCode == default(MarketCode))
            {
                request.Configuration.MarketCode = initializeDto.Lane.Config.Transaction.MarketCode.ParseToEnum<MarketCode>();
                if (request.Configuration.MarketCode == default(MarketCode))
                {
                    throw new ArgumentException("Market code must be a non default value", "MarketCode");
                }
            }

            initializeDto.Action = request.Action;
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

            initializeDto.Transaction.CardHolderPresentCode = (CardHolderPresentCodeDto?)request.CardHolderPresentCode;
            initializeDto.Transaction.ReferenceNumber = request.ReferenceNumber;
            initializeDto.Transaction.SalesTaxAmount = request.SalesTaxAmount;
            // Set again for every branch, so Transaction.TransactionAmount always holds the
            // request amount, including after the pre-read branch has restored the original value.
            initializeDto.Transaction.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault();
            initializeDto.ClerkNumber = request.ClerkNumber;
            initializeDto.CommercialCardCustomerCode = request.CommercialCardCustomerCode;
            // The fee goes through its string form and a positive-decimal parse with a default.
            initializeDto.ConvenienceFeeAmount = request.ConvenienceFeeAmount.ToString().ToPositiveDecimalWithDefault();
            initializeDto.RequestId = request.RequestId;
            initializeDto.ShiftId = request.ShiftId;
            initializeDto.TicketNumber = request.TicketNumber;
            initializeDto.MarketCode = request.Configuration.MarketCode.ParseToEnum<MarketCodeDto>();
            initializeDto.StoreCard.PopulateUsing(request.StoreCard);
            // Manual entry needs both the request flag and the lane permission; the lane
            // permission may already have been overridden from the request configuration earlier.
            initializeDto.InvokeManualEntry = request.InvokeManualEntry && initializeDto.Lane.Config.PinPad.IsManualEntryAllowed;
            initializeDto.DisplayTransactionAmount = request.DisplayTransactionAmount;

            if (!string.IsNullOrWhiteSpace(request.GetTokenType))
            {
                // The parse ignores case; a name that matches no TransactionTokenTypeDto member
                // throws ArgumentException.
                initializeDto.GetTokenType = (TransactionTokenTypeDto)Enum.Parse(typeof(TransactionTokenTypeDto), request.GetTokenType, true);
            }

            initializeDto.Transaction.GiftCardProgram = request.GiftCardProgram;
            initializeDto.Transaction.GiftProgramType = request.GiftProgramType;

            initializeDto.PinlessPosConversionIndicator = request.PinlessPosConversionIndicator;

            if (request.Lodging != null)
            {
                initializeDto.Lodging = new LodgingDto();
                initializeDto.Lodging.PopulateUsing(request.Lodging);
            }

            if (request.AutoRental != null)
            {
                // Only Duration is copied from the auto-rental data.
                initializeDto.AutoRental = new AutoRentalDto
                {
                    Duration = request.AutoRental.Duration
                };
            }

            if (request.Fleet != null)
            {
                initializeDto.Fleet = request.Fleet.ToDto();
            }
        }

        /// <summary>
        /// Sends a stored refund through the forward process and records the outcome on the stored
        /// message identified by RequestIdToForward.
        /// </summary>
        private async Task<RefundResponse> ProcessForwardTransactionAsync(RefundRequest request, RefundResponse response)
        {
            Log.Trace(LogMessages.BuildingPipelineRequest, request);

            // The configuration is built fresh from the master config for the request's lane id,
            // rather than taken from the lane context the regular path uses.
            var laneConfig = new LaneConfiguration(request.LaneId, this.masterConfig, null);
            // Fills only the request configuration values that are null with the lane
            // configuration values.
            request.Configuration.OverwriteRequestConfigWithLaneConfigIfNull(laneConfig);

            var pipelineRequest = request.ConvertTo<ForwardRequestDto>(laneConfig);
            // The type must match the one the refund was stored under.
            pipelineRequest.TransactionType = TransactionType.Refund;
            pipelineRequest.IsUnattended = laneConfig.PinPad.IsUnattended;

            ParseHttpHeaderCredentialsAndValidate(pipelineRequest, false);

            try
            {
                Log.Trace("Sending request to process", request);
                var transactionResponse = await this.forwardProcess.ProcessRequestAsync(pipelineRequest).ConfigureAwait(false);

                this.BuildApiResponseFromPipelineResponse(response, transactionResponse, laneConfig);
                response.MerchantId = pipelineRequest.AcceptorId;

                // An error returned while the host is online and the processor reports itself
                // online marks the stored message as an error. An error seen while either is
                // offline puts the message back as stored. A non-error response marks it processed
                // with the built response.
                if (transactionResponse.StatusCode == TransactionFlowStatus.Error)
                {
                    if (this.hostConnectionStatus.IsOnline && !transactionResponse.Processor.IsProcessorOffline)
                    {
                        this.storeForwardServiceHandler.MarkStoredMessageAsError(request.RequestIdToForward);
                    }
                    else
                    {
                        this.storeForwardServiceHandler.MarkStoredMessageBackToStored(request.RequestIdToForward);
                    }
                }
                else
                {
                    this.storeForwardServiceHandler.MarkStoredMessageProcessed(request.RequestIdToForward, response);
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
    }
}
