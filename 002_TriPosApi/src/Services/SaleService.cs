/*
 * Handles card sale requests. Post checks the request and then takes one of two paths: a forward
 * request replays a stored transaction through the forward process, and any other request runs as
 * a live sale through a pipeline built by the sale pipeline factory. For a live sale, the lane
 * context returned by the lane context provider is the shared state. Request configuration
 * overrides are written into it, VerifyAndMapApiValuesToProcessProperties fills a
 * CardSaleInitializeDto from the request, headers and lane defaults, and the pipeline result is
 * mapped back onto the SaleResponse. Quick chip and pre-read requests go through
 * QuickChipPreReadLogic, which checks their state, seeds the pipeline and clears persisted
 * pre-read data on error or completion. Errors that the global exception handler does not own are
 * logged and attached to the response instead of being thrown.
 */
namespace TriPos.Api.Services
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using ServiceModels;
    using Common;
    using Exceptions;
    using Extensions;
    using Pipeline.Common;
    using Pipeline.Pipelines;
    using Pipeline.Pipelines.Dto;
    using Pipeline.Processes.Transactions.Processes;
    using ServiceStack;
    using Shared.Common;
    using PaymentType = TriPos.Shared.Common.PaymentType;
    using TransactionFlowStatus = TriPos.Shared.Common.TransactionFlowStatus;
    using Shared.Configuration;
    using Shared.Exceptions;
    using Shared.Extensions;
    using Shared.Mapper;
    using Shared.Messaging;
    using Shared.Models;
    using Shared.Requests;
    using Shared.Resources;
    using Shared.Services;
    using Shared.Utilities;
    using TriPos.Api.Validators;
    using TriPos.Shared.Logging;
    using Utilities;

    /// <summary>
    /// Handles Transaction services
    /// </summary>
    /// <seealso cref="TriPos.Api.TriPosService" />
    [HeaderValidation]
    public class SaleService : TriPosService
    {
        /// <summary>
        /// The forward process
        /// </summary>
        private readonly IProcessRequest<ForwardRequestDto, TransactionProcessResponse> forwardProcess;

        /// <summary>
        /// The master configuration
        /// </summary>
        private readonly MasterConfig masterConfig;

        /// <summary>
        /// The validation provider
        /// </summary>
        private readonly IValidationProvider validationProvider;

        /// <summary>
        /// The lane context provider
        /// </summary>
        private readonly ILaneContextProvider laneContextProvider;

        /// <summary> The Store And Forward service handler for store requests. </summary>
        private readonly IStoreForwardServiceHandler storeForwardServiceHandler;

        /// <summary>
        /// Sale Pipeline Factory
        /// </summary>
        private readonly ISalePipelineFactory _salePipelineFactory;

        /// <summary>
        /// The Host status.
        /// </summary>
        private readonly HostConnectionStatus hostConnectionStatus;

        /// <summary>
        /// Reject Offline Approval Feature Flag
        /// </summary>
        private readonly RejectOfflineApprovalFeatureFlag _rejectOfflineApprovalFeatureFlag;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaleService" /> class.
        /// </summary>
        /// <param name="forwardProcess">The forward process.</param>
        /// <param name="masterConfig">The master configuration.</param>
        /// <param name="validationProvider">The validation provider.</param>
        /// <param name="laneContextProvider">The lane context provider.</param>
        /// <param name="storeForwardServiceHandler">The Store and Forward service handler.</param>
        /// <param name="salePipelineFactory">Sale Pipeline Factory.</param>
        /// <param name="hostConnectionStatus">The Host Status.</param>
        /// <param name="dataService">The quick chip data service.</param>
        /// <param name="rejectOfflineApprovalFeatureFlag">Reject Offline Approval Feature Flag.</param>
        /// <exception cref="ArgumentException">The master configuration is missing a needed configuration</exception>
        public SaleService(
            IProcessRequest<ForwardRequestDto, TransactionProcessResponse> forwardProcess,
            MasterConfig masterConfig,
            IValidationProvider validationProvider,
            ILaneContextProvider laneContextProvider,
            IStoreForwardServiceHandler storeForwardServiceHandler,
            ISalePipelineFactory salePipelineFactory,
            HostConnectionStatus hostConnectionStatus,
            IPreReadQuickChipDataService dataService,
            RejectOfflineApprovalFeatureFlag rejectOfflineApprovalFeatureFlag)
        {
            // Each of these five dependencies is checked by ThrowIfArgIsNull before any field is
            // assigned. The pipeline factory, host status, data service and feature flag are
            // stored as given.
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));
            forwardProcess.ThrowIfArgIsNull(nameof(forwardProcess));
            storeForwardServiceHandler.ThrowIfArgIsNull(nameof(storeForwardServiceHandler));

            this.masterConfig = masterConfig;
            this.forwardProcess = forwardProcess;
            this.validationProvider = validationProvider;
            this.laneContextProvider = laneContextProvider;
            this.storeForwardServiceHandler = storeForwardServiceHandler;
            this._salePipelineFactory = salePipelineFactory;
            this.hostConnectionStatus = hostConnectionStatus;
            // DataService is the quick chip data service that every QuickChipPreReadLogic clear or
            // default-response call in this class receives.
            this.DataService = dataService;
            this._rejectOfflineApprovalFeatureFlag = rejectOfflineApprovalFeatureFlag;
        }

        /// <summary>
        /// Processes the request for the specified sale request.
        /// </summary>
        /// <param name="request">The sale request.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public async Task<SaleResponse> Post(SaleRequest request)
        {
            // The response is created from the incoming HTTP request before any processing. It
            // therefore exists for the logging context and can carry processor log entries even
            // when an exception occurs before a pipeline runs.
            var response = new SaleResponse(this.Request);

            // Both request and response go to the logging context, which is disposed when the
            // method returns or an exception leaves the block, so the catch handling below still
            // runs inside it.
            using (new LoggingContext(request, response))
            {
                try
                {
                    // The request and lane id are checked first. SetConfigurationIfNull then runs
                    // so that later steps, which read request.Configuration without their own null
                    // check, have a configuration to read.
                    this.VerifyRequestAndLaneIdAreNotNull(request);

                    request.SetConfigurationIfNull();

                    // Store-and-forward validation runs before the branch, so a request it rejects
                    // reaches neither the forward path nor the regular sale path.
                    this.storeForwardServiceHandler.Validate(request);

                    // Both branches take the response created above and return it populated. The
                    // result replaces the local variable, so ModifyResponseIfStore sees the
                    // processed response.
                    response = this.storeForwardServiceHandler.IsForwardTransaction(request)
                                   ? await ProcessForwardSaleAsync(request, response).ConfigureAwait(false)
                                   : await this.ProcessRegularSaleAsync(request, response).ConfigureAwait(false);

                    // Runs after either path and receives the request, the API response and the
                    // HTTP response (this.Response), so the handler can change what is sent back
                    // when the request was one to be stored.
                    storeForwardServiceHandler.ModifyResponseIfStore(request, response, this.Response);
                }
                catch (Exception ex)
                {
                    // Exception types owned by the global exception handler are rethrown after any
                    // quick chip cleanup. Every other exception is logged and added to the
                    // response, so the caller still gets a SaleResponse rather than an error
                    // status.
                    if (this.IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        // The lane is looked up again because the lane context loaded inside the
                        // failed processing path is not in scope in this catch block.
                        var laneContext = await laneContextProvider.GetLane(request);

                        // This is true when the lane has no quick chip data at all, or when its
                        // data is not empty. It is false only when quick chip data is present but
                        // empty. For example, a null QuickChipData gives true.
                        var hasQuickChipPreReadMessage = laneContext.QuickChipData is null ||
                                                         !laneContext.QuickChipData.IsQuickChipDataEmpty();

                        // Persisted quick chip data is cleared only for quick chip requests. The
                        // bare throw afterwards rethrows the original exception with its stack
                        // trace intact.
                        if (request.QuickChip)
                        {
                            await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(
                                DataService,
                                laneContext,
                                request,
                                hasQuickChipPreReadMessage).ConfigureAwait(false);
                        }

                        throw;
                    }

                    // Non-handler exceptions stop here. The exception is logged with the request
                    // and recorded on the response, and the method then returns that response
                    // normally.
                    Log.Error(LogMessages.PostError, ex, request);
                    response.AddProcessorLog(ex);
                }
            }

            return response;
        }

        /// <summary>
        /// Processes the Regular sale asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        private async Task<SaleResponse> ProcessRegularSaleAsync(SaleRequest request, SaleResponse response)
        {
            // This host response code is one of the four conditions that must all match before the
            // pipeline is run a second time.
            const string hostResponseCode65 = "65";
            // The response must be non-null because validation errors, quick chip messages and all
            // pipeline results are written onto it.
            response.ThrowIfArgIsNull(nameof(response));

            // The lane context is mutable. The config overrides below write into it, and the same
            // object is handed to the pipeline through the initialize DTO.
            var laneContext = await laneContextProvider.GetLane(request);

            // A store-level QuickChipEnabled value wins when present; otherwise the application
            // setting applies. For example, a store value of null and an application value of true
            // gives true, while a store value of false with an application value of true gives
            // false.
            var quickChipEnabled =
                laneContext.StoreConfiguration.QuickChipEnabled ?? laneContext.Config.Application.QuickChip;

            // Checks the pre-read and quick chip flags against the lane's quick chip state for a
            // sale, adding errors to the response and returning an optional message through
            // quickChipMessage.
            QuickChipPreReadLogic.ValidateQuickChipPreReadState(
                quickChipEnabled,
                request.PreRead,
                request.QuickChip,
                out var quickChipMessage,
                laneContext,
                response,
                "sale",
                QuickChipTransactionType.Sale,
                request.PreReadId);

            // A failed quick chip state check ends the sale before any config override or pipeline
            // run. The message is attached only when non-empty, and persisted data is cleared with
            // both trailing flags false.
            if (response.HasErrors)
            {
                if (!string.IsNullOrEmpty(quickChipMessage))
                {
                    response.QuickChipMessage = quickChipMessage;
                }

                await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(
                    this.DataService,
                    laneContext,
                    request,
                    false,
                    false).ConfigureAwait(false);
                return response;
            }

            #region Config Overrides

            // Each override below applies only when the request supplies a value. Otherwise the
            // lane keeps its configured setting. The string values are written straight into the
            // backing fields without parsing here.
            if (!string.IsNullOrEmpty(request.Configuration.IsManualEntryAllowed))
            {
                laneContext.Config.PinPad.IsManualEntryAllowedBacking = request.Configuration.IsManualEntryAllowed;
            }

            if (!string.IsNullOrEmpty(request.Configuration.IsGiftSupported))
            {
                laneContext.Config.Transaction.IsGiftSupportedBacking = request.Configuration.IsGiftSupported;
            }

            if (!string.IsNullOrEmpty(request.Configuration.UserInputTimeout))
            {
                laneContext.Config.PinPad.UserInputTimeoutBacking = request.Configuration.UserInputTimeout;
            }

            if (!string.IsNullOrEmpty(request.Configuration.ProcessUSMaestroDebitOffLinePinCvmAsDebit))
            {
                laneContext.Config.Transaction.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit =
                    request.Configuration.ProcessUSMaestroDebitOffLinePinCvmAsDebit;
            }

            // Zero or a negative count leaves the lane setting alone. A positive count is stored
            // as text, so 3 becomes "3".
            if (request.Configuration.CardReadRetries > 0)
            {
                laneContext.Config.Transaction.CardReadRetriesBacking =
                    Convert.ToString(request.Configuration.CardReadRetries);
            }

            // IsCscSupported must be a parseable boolean. bool.TryParse accepts "true" or "false"
            // in any letter case, and any other text fails the whole request with a
            // RequestValidationException.
            if (!string.IsNullOrEmpty(request.IsCscSupported))
            {
                if (!bool.TryParse(request.IsCscSupported, out _))
                {
                    throw new RequestValidationException(Shared.Resources.ExceptionMessages.InvalidValueIsCscSupported);
                }

                // The Transaction section is replaced by a shallow clone before this write, so the
                // value lands on a new object rather than on the Transaction instance the lane
                // held before. The overrides above write without this step.
                laneContext.Config.Transaction = laneContext.Config.Transaction.CloneShallow();
                laneContext.Config.Transaction.IsCscSupportedBacking =
                    request.IsCscSupported;
            }

            #endregion

            // The credentials start from the lane's host configuration.
            // RetrieveCredentialsFromHeader may later replace all three header-supplied values,
            // while the terminal id stays from config.
            var initializePipelineData = new CardSaleInitializeDto
            {
                Credentials =
                                                     {
                                                         AcceptorId = laneContext.Config.Host.AcceptorId,
                                                         AccountId = laneContext.Config.Host.AccountId,
                                                         AccountToken = laneContext.Config.Host.AccountToken,
                                                         TerminalId = laneContext.Config.Host.TerminalId
                                                     },
                Lane = laneContext
            };

            // Seeds the DTO from persisted quick chip data when relevant. The provisional amount
            // comes from request configuration, with 0.0 as the default when it is missing or
            // unparseable, and the tip comes from the request.
            QuickChipPreReadLogic.InitializePipelineFromQuickChipPreReadData(
                quickChipEnabled,
                request.PreRead,
                request.QuickChip,
                request.Configuration.ProvisionalAmount.ToDecimalWithDefault(0.0M),
                request.TipAmount,
                initializePipelineData,
                initializePipelineData.Lane.QuickChipData);

            // Copies request values, defaults, headers and validation into the DTO. Validation
            // failures and bad market codes throw from here and reach Post's catch block.
            this.VerifyAndMapApiValuesToProcessProperties(request, initializePipelineData);

            // In cloud environments, the request's cashback options are applied a second time
            // after mapping and also force cashback on in the lane configuration.
            if (EnvironmentUtility.IsCloud())
            {
                this.OverwriteDtoWithRequest(request, initializePipelineData);
            }

            // The pipeline chosen depends on IsTipAllowed, which reads TipOptions. That value is
            // only populated by SetTipOptionsDto during the mapping step, so the mapping must run
            // first.
            var pipeline = _salePipelineFactory.Create(laneContext, IsTipAllowed(initializePipelineData, request));

            pipeline.InitializePipeline(initializePipelineData);

            var pipelineProcessResponse = await pipeline.ExecuteAsync();
            // All four conditions must hold: the configured processor, a "Mastercard" card logo, a
            // contactless ICC entry mode and the host response code. The retry happens at most
            // once, and its result replaces the first regardless of outcome.
            if (this.masterConfig.Host.Processor == ProcessorName.WelsavoLite &&
                pipelineProcessResponse.CardData.CardLogo == "Mastercard" &&
                pipelineProcessResponse.CardData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc &&
                pipelineProcessResponse.Response.Processor.HostResponseCode == hostResponseCode65)
            {
                // Only the retry pipeline is built from the freshly fetched lane context.
                // initializePipelineData is reused as is, so its Lane property still refers to the
                // lane context of the first attempt.
                laneContext = await laneContextProvider.GetLane(request).ConfigureAwait(false);

                var retryPipeline = _salePipelineFactory.Create(laneContext, IsTipAllowed(initializePipelineData, request));

                retryPipeline.InitializePipeline(initializePipelineData);

                pipelineProcessResponse = await retryPipeline.ExecuteAsync().ConfigureAwait(false);
            }

            // When the lane's quick chip data marks a pre-read, the response carries the
            // provisional amount plus tip, for example 20.00 + 3.00 = 23.00, along with the
            // currency and pre-read id settings from the DTO. In every other case the provisional
            // amount is zero.
            if (quickChipEnabled && (laneContext.QuickChipData?.PreRead ?? false))
            {
                pipelineProcessResponse.ProvisionalAmount = initializePipelineData.ProvisionalAmount + initializePipelineData.TipAmount;
                pipelineProcessResponse.CurrencyCode = initializePipelineData.CurrencyCode;
                pipelineProcessResponse.CheckForPreReadId = initializePipelineData.CheckForPreReadId;

                // Fills the pre-read defaults on the response through the shared quick chip logic,
                // then copies the approved, subtotal and total amounts from the pipeline response.
                await this.SetDefaultPreReadResponsesAsync(request, response, pipelineProcessResponse)
                    .ConfigureAwait(false);
                // The new pre-read id stored on the lane's quick chip data is returned to the
                // caller on the response.
                response.PreReadId = laneContext.QuickChipData.NewPreReadID;
            }
            else
            {
                pipelineProcessResponse.ProvisionalAmount = 0.0M;
            }

            // The lane configuration carried by the pipeline result is required because response
            // building reads it.
            pipelineProcessResponse.Lane.Config.ThrowIfArgIsNull("laneConfiguration");
            this.BuildApiResponseFromPipelineResponse(response, pipelineProcessResponse.Response, pipelineProcessResponse.Lane.Config);
            response.TransactionStored = pipelineProcessResponse.TransactionStored;

            // The market code text from the pipeline is parsed into the API enum. The merchant id
            // is the acceptor id the pipeline actually used, which may have come from headers.
            response.MarketCode = pipelineProcessResponse.MarketCode.ParseToEnum<MarketCode>();
            response.MerchantId = pipelineProcessResponse.Credentials.AcceptorId;

            // Fleet fields are copied one to one from the pipeline's fleet section; the vehicle
            // number becomes PurchaseDeviceSequenceNumber.
            response.Odometer = pipelineProcessResponse.Fleet.FleetOdometer;
            response.PurchaseDeviceSequenceNumber = pipelineProcessResponse.Fleet.FleetVehicleNumber;
            response.VehicleID = pipelineProcessResponse.Fleet.FleetVehicleID;
            response.FleetUserID = pipelineProcessResponse.Fleet.FleetUserID;
            response.FleetJobNumber = pipelineProcessResponse.Fleet.FleetJobNumber;
            response.DriverID = pipelineProcessResponse.Fleet.FleetDriverNumber;
            response.IsFleetOdometerPrint = pipelineProcessResponse.Fleet.IsFleetOdometerPrint;
            // The pin pad is queried after processing, so IsCardInserted reflects the card state
            // at the end of the sale.
            response.IsCardInserted = await laneContext.PinPad.IsCardInsertedAsync()
                .ConfigureAwait(false);

            // A quick chip sale that was not a pre-read has now consumed its persisted data. That
            // data is cleared so it is not reused, marked as not coming from a pre-read timeout.
            if (quickChipEnabled && laneContext.QuickChipData?.QuickChip == true && !laneContext.QuickChipData.PreRead)
            {
                await QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(
                    this.DataService,
                    laneContext,
                    request,
                    fromPreReadTimeout: false).ConfigureAwait(true);
            }

            return response;
        }

        /// <summary>
        /// The request is passed as the lane identifier. After the shared logic fills the pre-read
        /// defaults, the approved, subtotal and total amounts are overwritten from the pipeline
        /// response.
        /// </summary>
        internal async Task SetDefaultPreReadResponsesAsync(ILaneIdentifier laneId, SaleResponse response, CardSaleTransactionPipelineDto pipelineResponse)
        {
            await QuickChipPreReadLogic.SetDefaultPreReadResponsesAsync(
                this.DataService,
                laneId,
                response,
                pipelineResponse,
                QuickChipTransactionType.Sale).ConfigureAwait(false);

            response.ApprovedAmount = pipelineResponse.Response.ApprovedAmount;
            response.SubTotalAmount = pipelineResponse.Response.SubTotalAmount;
            response.TotalAmount = pipelineResponse.Response.TotalAmount;
        }

        /// <summary>
        /// Processes the request for the specified Forward sale request.
        /// </summary>
        /// <param name="request">The Forward Sale forward.</param>
        /// <param name="response">The sale response.</param>
        /// <returns>The forwarded response using the Batch Upload endpoint.</returns>
        /// <exception cref="System.ArgumentNullException">The master configuration is missing a needed configuration</exception>
        private async Task<SaleResponse> ProcessForwardSaleAsync(SaleRequest request, SaleResponse response)
        {
            // The forward path builds its own lane configuration from the master config and the
            // request's lane id, without loading a lane context or pin pad.
            Log.Trace(LogMessages.BuildingPipelineRequest, request);

            var laneConfig = new LaneConfiguration(
                request.LaneId,
                this.masterConfig,
                null);

            // Request configuration values that are null are filled from this lane configuration
            // before conversion, so the forward DTO carries complete settings.
            request.Configuration.OverwriteRequestConfigWithLaneConfigIfNull(laneConfig);

            var pipelineRequest = request.ConvertTo<ForwardRequestDto>(laneConfig);

            // The transaction type is fixed to card sale, since this endpoint only forwards sales.
            pipelineRequest.TransactionType = TransactionType.CardSale;

            pipelineRequest.IsUnattended = laneConfig.PinPad.IsUnattended;

            // Credentials from HTTP headers are parsed into the forward request and validated
            // before anything is sent.
            this.ParseHttpHeaderCredentialsAndValidate(pipelineRequest, false);

            Log.Trace("Sending request to process");
            try
            {
                // Any exception from here on marks the stored message before being rethrown to
                // Post's catch block.
                var transactionProcessResponse = await forwardProcess.ProcessRequestAsync(pipelineRequest);

                this.BuildApiResponseFromPipelineResponse(response, transactionProcessResponse, laneConfig);
                response.MerchantId = pipelineRequest.AcceptorId;

                // A processor error caused by the host being offline, or by the processor
                // reporting itself offline, returns the stored message to stored status. Any other
                // processor error marks it as an error. Every other status marks it processed,
                // together with the built response.
                if (transactionProcessResponse.StatusCode == TransactionFlowStatus.ProcessorError)
                {
                    // Host OFFLINE
                    // Host OR Processor connectivity issue
                    if (!hostConnectionStatus.IsOnline || transactionProcessResponse.Processor.IsProcessorOffline)
                    {
                        this.storeForwardServiceHandler.MarkStoredMessageBackToStored(request.RequestIdToForward);
                    }
                    else
                    {
                        this.storeForwardServiceHandler.MarkStoredMessageAsError(request.RequestIdToForward);
                    }
                }
                else
                {
                    this.storeForwardServiceHandler.MarkStoredMessageProcessed(request.RequestIdToForward, response);
                }
            }
            catch (RequestAndStoredTransactionTypeMismatchException)
            {
                // A type mismatch between the request and the stored transaction leaves the stored
                // message stored, then rethrows. Any other failure marks the message as an error
                // and rethrows.
                storeForwardServiceHandler.MarkStoredMessageBackToStored(request.RequestIdToForward);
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
        /// Verifies the API values to process properties.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="initializeDto">The initialize Dto.</param>
        internal void VerifyAndMapApiValuesToProcessProperties(SaleRequest request, CardSaleInitializeDto initializeDto)
        {
            // Lodging defaults are set on the request before anything else reads the request's
            // lodging data.
            request.SetLodgingDefaults();
            var quickChipEnabled = initializeDto.Lane.StoreConfiguration.QuickChipEnabled ??
                                   initializeDto.Lane.Config.Application.QuickChip;

            // A default market code in the request is replaced by the lane's market code. If that
            // is also the default value, the method throws an ArgumentException, so a sale never
            // proceeds without a concrete market code.
            if (request.Configuration.MarketCode == MarketCode.Default)
            {
                request.Configuration.MarketCode = initializeDto.Lane.Config.Transaction.MarketCode
                    .ParseToEnum<MarketCode>();
                if (request.Configuration.MarketCode == MarketCode.Default)
                {
                    throw new ArgumentException(
                        $"Market code must be a non default value", nameof(request.Configuration.MarketCode));
                }
            }

            // Unset nullable flags are filled from the lane's transaction config. This guarantees
            // the later .Value reads of AllowPartialApprovals and CheckForDuplicateTransactions
            // succeed.
            if (!request.Configuration.CheckForDuplicateTransactions.HasValue)
            {
                request.Configuration.CheckForDuplicateTransactions =
                    initializeDto.Lane.Config.Transaction.CheckForDuplicateTransactions;
            }

            if (!request.Configuration.AllowPartialApprovals.HasValue)
            {
                request.Configuration.AllowPartialApprovals =
                    initializeDto.Lane.Config.Transaction.AllowPartialApprovals;
            }

            // Builds request cashback options from the lane only when the request has none.
            // SetCashbackOptionsOnDto later copies whichever options ended up on the request.
            this.SetCashbackOptionsOnRequest(request, initializeDto.Lane.Config);

            initializeDto.PromptForSignature = request.Configuration.PromptForSignature.ParseToEnum<TransactionDataSignaturePromptOptionDto>();

            // There are four cases, and each runs validation. The first is a pre-read on a quick
            // chip lane. The second is neither pre-read nor quick chip. The third is quick chip
            // without pre-read. The last covers a pre-read on a lane with quick chip disabled.
            if (quickChipEnabled && request.PreRead)
            {
                // During a pre-read, the transaction amount is swapped for "1.0" only while the
                // validator runs, then restored. For example, an empty amount is validated as
                // "1.0" and the request ends up with its empty amount again.
                var transactionAmount = request.TransactionAmount;

                request.TransactionAmount = "1.0";
                initializeDto.IsPreRead = request.PreRead;
                initializeDto.CurrencyCode = request.CurrencyCode;

                // The request's CheckForPreReadId wins when present; otherwise the application
                // config value applies.
                initializeDto.CheckForPreReadId = request.CheckForPreReadId
                                                  ?? initializeDto.Lane.Config.Application.CheckForPreReadId;

                var preReadResult = this.validationProvider.Validate(request);
                if (!preReadResult.IsValid)
                {
                    this.HandleValidationFailure(preReadResult, request);
                }

                request.TransactionAmount = transactionAmount;
            }
            else if (!request.PreRead && !request.QuickChip)
            {
                // For a plain sale, the amount is parsed with 0 as the default and written to both
                // the DTO and its Transaction section.
                initializeDto.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault(0);
                initializeDto.Transaction.TransactionAmount = initializeDto.TransactionAmount;

                var result = this.validationProvider.Validate(request);
                if (!result.IsValid)
                {
                    this.HandleValidationFailure(result, request);
                }
            }
            else if (!request.PreRead && request.QuickChip)
            {
                // A quick chip sale sets only the DTO amount here. Transaction.TransactionAmount
                // is filled further down, because this case is not a pre-read.
                initializeDto.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault(0);

                initializeDto.IsQuickChip = request.QuickChip;

                var quickChipResult = this.validationProvider.Validate(request);
                if (!quickChipResult.IsValid)
                {
                    this.HandleValidationFailure(quickChipResult, request);
                }
            }
            else
            {
                // This is the pre-read-with-quick-chip-disabled case. It only runs validation and
                // maps no amount or flags.
                var invalidRequestResult = this.validationProvider.Validate(request);
                if (!invalidRequestResult.IsValid)
                {
                    this.HandleValidationFailure(invalidRequestResult, request);
                }
            }

            // Application id, name and version come from headers. Credentials from headers replace
            // the lane values only when all three are supplied.
            this.RetrieveApplicationDataFromHeader(initializeDto.Application);

            this.RetrieveCredentialsFromHeader(initializeDto.Credentials);

            // If the address is null then keep what they already have (do not update or possibly over-write it)
            if (request.Address != null)
            {
                // All sixteen billing and shipping fields are copied one for one into a new
                // AddressDto, replacing any existing address object.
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

            // The present code is converted between enums through its integer value, so both enums
            // must keep matching numbers. A null stays null.
            initializeDto.Transaction.CardHolderPresentCode =
                request.CardHolderPresentCode == null ? null : (CardHolderPresentCodeDto)(int)request.CardHolderPresentCode;
            initializeDto.Transaction.ReferenceNumber = request.ReferenceNumber;
            initializeDto.RequestedCashbackAmount = request.RequestedCashbackAmount;
            initializeDto.Transaction.SalesTaxAmount = request.SalesTaxAmount;
            // A positive tip already on the DTO, set by quick chip seeding, wins over the request
            // tip. For example, a DTO tip of 0 and a request tip of 2.50 gives 2.50.
            initializeDto.Transaction.TipAmount = initializeDto.TipAmount > 0 ? initializeDto.TipAmount : request.TipAmount;

            // Every case except a pre-read on a quick chip lane gets the request amount,
            // defaulting to 0. A pre-read keeps whatever amount seeding left on the transaction.
            if (!quickChipEnabled || !request.PreRead)
            {
                initializeDto.Transaction.TransactionAmount = request.TransactionAmount.ToDecimalWithDefault(0);
            }

            // NonFinancialExpected is passed on only for unattended lanes.
            if (initializeDto.Lane.Config.PinPad.IsUnattended)
            {
                initializeDto.Transaction.NonFinancialExpected = request.NonFinancialExpected;
            }

            //// Request being passed in can override the settings in the config

            SetCurrencyCode(request, initializeDto);

            initializeDto.Action = request.Action;
            initializeDto.RequestId = request.RequestId;
            // The market code, which by now is not the default value, is converted again into the
            // pipeline DTO enum.
            initializeDto.MarketCode = request.Configuration.MarketCode.ParseToEnum<MarketCodeDto>();

            initializeDto.Healthcare.PopulateUsing(request.Healthcare);

            // The fee goes through its text form and then a positive-decimal conversion with 0 as
            // the default.
            initializeDto.ConvenienceFeeAmount = request.ConvenienceFeeAmount.ToString()
                .ToPositiveDecimalWithDefault(0);
            initializeDto.AllowPartialApprovals = request.Configuration.AllowPartialApprovals.Value;
            initializeDto.CheckForDuplicateTransactions = request.Configuration.CheckForDuplicateTransactions.Value;
            initializeDto.ShiftId = request.ShiftId;
            initializeDto.TicketNumber = request.TicketNumber;
            // The request's AllowDebit wins when set. EBT food stamp and cash benefit support come
            // only from lane config, not from the request.
            initializeDto.AllowDebit = request.Configuration.AllowDebit ??
                                       initializeDto.Lane.Config.Transaction.IsDebitSupported;

            initializeDto.AllowEbtFoodStamp = initializeDto.Lane.Config.Transaction.IsEbtFoodStampSupported;
            initializeDto.EbtType = request.EbtType?.ParseToEnum<TriPos.Shared.Common.EbtTypeSelection>();
            initializeDto.FoodStampAmount = request.FoodStampAmount;
            initializeDto.AllowEbtCashBenefit = initializeDto.Lane.Config.Transaction.IsEbtCashBenefitSupported;

            // An unparseable or missing ConfirmOriginalAmount falls back to the lane value, as
            // does a missing signature threshold.
            initializeDto.ConfirmOriginalAmount = request.Configuration.ConfirmOriginalAmount.ToBoolWithDefault(
                initializeDto.Lane.Config.Transaction.ConfirmOriginalAmount);
            initializeDto.CreditSaleSignatureThresholdAmount = request.Configuration?.ThresholdAmount ?? initializeDto.Lane.Config.Transaction.CreditSaleSignatureThresholdAmount;
            initializeDto.CommercialCardCustomerCode = request.CommercialCardCustomerCode;
            initializeDto.RecurringPaymentType = request.RecurringPaymentType;
            initializeDto.SubmissionType = request.SubmissionType;
            initializeDto.NetworkTransactionID = request.NetworkTransactionID;

            // Copies the cashback options chosen earlier, either from the request or built from
            // the lane, into the DTO. Nothing is set when they are null.
            this.SetCashbackOptionsOnDto(initializeDto, request.Configuration.CashbackOptions);

            // Tip options are resolved here from the request or the lane. This step throws when
            // neither the request nor triPOS.config provides any tip setting.
            this.SetTipOptionsDto(initializeDto, request.Configuration.TipOptions, initializeDto.Lane.Config);

            initializeDto.StoreCard.PopulateUsing(request.StoreCard);
            initializeDto.AutoRental = request.AutoRental?.ToDto();
            // Manual entry is invoked only when the request asks for it and the lane allows it,
            // after any override from request configuration.
            initializeDto.InvokeManualEntry = request.InvokeManualEntry && initializeDto.Lane.Config.PinPad.IsManualEntryAllowed;
            initializeDto.DisplayTransactionAmount = request.DisplayTransactionAmount;
            // The host connection state is read once here, and the pipeline receives that value.
            initializeDto.IsHostOnline = hostConnectionStatus.IsOnline;

            initializeDto.CreditSurchargeAmount =
                request.CreditSurchargeAmount.ToString().ToPositiveDecimalWithDefault(0);
            initializeDto.IsDynamicCurrencyConversionEnabled =
                initializeDto.Lane.Config.Transaction.IsDynamicCurrencyConversionEnabled;
            // A missing estimated amount indicator is sent as "0".
            initializeDto.EstimatedAmountIndicator = string.IsNullOrEmpty(request.EstimatedAmountIndicator)
                ? "0"
                : request.EstimatedAmountIndicator;

            if (request.Fleet != null)
            {
                initializeDto.Fleet = request.Fleet.ToDto();
            }

            // The pinless conversion indicator is ignored for quick chip requests.
            if (!request.QuickChip)
            {
                initializeDto.PinlessPosConversionIndicator = request.PinlessPosConversionIndicator;
            }

            if (request.Lodging != null)
            {
                initializeDto.Lodging = new LodgingDto();
                initializeDto.Lodging.PopulateUsing(request.Lodging);
            }

            // The token type name is parsed case-insensitively. A name matching no
            // TransactionTokenTypeDto member makes Enum.Parse throw an ArgumentException.
            if (!string.IsNullOrWhiteSpace(request.GetTokenType))
            {
                initializeDto.GetTokenType =
                    (TransactionTokenTypeDto)Enum.Parse(typeof(TransactionTokenTypeDto), request.GetTokenType, true);
            }

            initializeDto.GiftProgramType = request.GiftProgramType;
            initializeDto.GiftCardProgram = request.GiftCardProgram;

            // Header-based application data and credentials already on the DTO are validated here,
            // after all mapping.
            this.ParseHttpHeadersAndValidate(initializeDto.Application, initializeDto.Credentials);

            // A healthcare request with partial approvals off only logs a warning and continues.
            if (this.RequestHasHealthcareParams(request))
            {
                if (!request.Configuration.AllowPartialApprovals.Value)
                {
                    Log.Warn(LogMessages.AllowPartialApprovalsFalseForHealthcareTransaction, request);
                }
            }

            initializeDto.ClerkNumber = request.ClerkNumber;

            // Each payment type name is lowercased and passed through ToTitleCase before
            // Enum.Parse, which compares case-sensitively. A name that still matches no
            // PaymentType member throws.
            if (request.Configuration.AllowedPaymentTypes != null)
            {
                initializeDto.AllowedPaymentTypes = request.Configuration.AllowedPaymentTypes
                    .Select(s => Enum.Parse(typeof(PaymentType), s.ToLower().ToTitleCase())).Cast<PaymentType>()
                    .ToArray();
            }

            // The feature flag's state is copied into the DTO on every sale, not only when it is
            // enabled.
            initializeDto.RejectOfflineApproval = _rejectOfflineApprovalFeatureFlag.Enabled;
        }

        /// <summary>
        /// Sets the currency code.
        /// </summary>
        /// <param name="request">The sale request.</param>
        /// <param name="initializeDto">The initialize dto.</param>
        private static void SetCurrencyCode(
            SaleRequest request, CardSaleInitializeDto initializeDto)
        {
            // When the request has a currency code and the lane is not doing quick chip, the
            // request decides and the method returns. Blank or unknown codes fall to Cad for
            // PlugAndPay and Usd otherwise.
            if (request.CurrencyCode != null)
            {
                if (initializeDto.Lane.QuickChipData == null || !initializeDto.Lane.QuickChipData.QuickChip)
                {
                    // The code is trimmed and its first character upper-cased before the enum
                    // check. For example, "usd " becomes "Usd" and is accepted, while "XYZ" falls
                    // to the processor default.
                    if (!string.IsNullOrWhiteSpace(request.CurrencyCode) &&
                        Enum.IsDefined(
                            typeof(ServiceModels.CurrencyCode),
                            request.CurrencyCode.Trim().FirstCharToUpper()))
                    {
                        initializeDto.Lane.Config.Transaction.CurrencyCodeBacking =
                            request.CurrencyCode.Trim().FirstCharToUpper();
                    }
                    else if (initializeDto?.Lane?.Config?.Host?.Processor == ProcessorName.PlugAndPay)
                    {
                        initializeDto.Lane.Config.Transaction.CurrencyCodeBacking = ServiceModels.CurrencyCode.Cad.ToString();
                    }
                    else
                    {
                        initializeDto.Lane.Config.Transaction.CurrencyCodeBacking = ServiceModels.CurrencyCode.Usd.ToString();
                    }

                    return;
                }
            }

            // Otherwise, the quick chip data's currency wins on a quick chip lane. A lane value
            // that is empty or not a defined CurrencyCode is replaced by the processor default,
            // and a valid lane value is kept.
            if (initializeDto.Lane.QuickChipData?.CurrencyCode != null && initializeDto.Lane.QuickChipData.QuickChip)
            {
                initializeDto.Lane.Config.Transaction.CurrencyCodeBacking =
                    initializeDto.Lane.QuickChipData.CurrencyCode.Trim().FirstCharToUpper();
            }
            else if (string.IsNullOrEmpty(initializeDto.Lane.Config.Transaction.CurrencyCodeBacking) ||
                     !Enum.IsDefined(typeof(ServiceModels.CurrencyCode),
                         initializeDto.Lane.Config.Transaction.CurrencyCodeBacking.Trim().FirstCharToUpper()))
            {
                if (initializeDto?.Lane?.Config?.Host?.Processor == ProcessorName.PlugAndPay)
                {
                    initializeDto.Lane.Config.Transaction.CurrencyCodeBacking = ServiceModels.CurrencyCode.Cad.ToString();
                }
                else
                {
                    initializeDto.Lane.Config.Transaction.CurrencyCodeBacking = ServiceModels.CurrencyCode.Usd.ToString();
                }
            }
        }

        /// <summary>
        /// Retrieves the application data from header.
        /// </summary>
        /// <param name="applicationSection">The application section.</param>
        private void RetrieveApplicationDataFromHeader(ApplicationSection applicationSection)
        {
            // The header values are copied as they arrive, with no checks here; validation happens
            // later in ParseHttpHeadersAndValidate.
            applicationSection.ApplicationId = this.Request.Headers["tp-application-id"];
            applicationSection.ApplicationName = this.Request.Headers["tp-application-name"];
            applicationSection.ApplicationVersion = this.Request.Headers["tp-application-version"];
        }

        /// <summary>
        /// Retrieves the credentials from header.
        /// </summary>
        /// <param name="credentials">The credentials section.</param>
        private void RetrieveCredentialsFromHeader(CredentialsSection credentials)
        {
            var acceptorId = this.Request.Headers["tp-express-acceptor-id"];
            var accountId = this.Request.Headers["tp-express-account-id"];
            var accountToken = this.Request.Headers["tp-express-account-token"];

            // All three express headers must be non-blank to replace anything. If any one is
            // missing, the credentials keep the lane host values set when the DTO was created.
            if (string.IsNullOrWhiteSpace(accountId) || string.IsNullOrWhiteSpace(acceptorId) || string.IsNullOrWhiteSpace(accountToken))
            {
                return;
            }

            credentials.AcceptorId = acceptorId;
            credentials.AccountId = accountId;
            credentials.AccountToken = accountToken;
        }

        /// <summary>
        /// Sets the cashback options on Request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="laneConfig">The laneConfig.</param>
        private void SetCashbackOptionsOnRequest(SaleRequest request, LaneConfiguration laneConfig)
        {
            // Request-supplied cashback options always win. Lane options are built only when the
            // request has none and the lane allows cashback.
            if (request.Configuration.CashbackOptions != null)
            {
                return;
            }

            if (!laneConfig.Transaction.IsCashbackAllowed)
            {
                return;
            }

            request.Configuration.CashbackOptions = new CashbackOptions
            {
                SelectionAmounts = laneConfig.Transaction.CashbackSelections
            };

            // Manual cashback entry is added when no preset amounts exist or the presets include
            // "other". The maximum is cast to int, which drops any fractional part of a decimal or
            // floating value.
            if (this.ManualCashbackEntryIsAllowed(request.Configuration.CashbackOptions))
            {
                request.Configuration.CashbackOptions.ManualEntry = new CashbackManualEntry
                {
                    AmountIncrement = laneConfig.Transaction.CashbackAmountIncrement,
                    MaximumAmount = (int)laneConfig.Transaction.MaximumCashbackAmount
                };
            }
        }

        /// <summary>
        /// Manuals the cashback entry is allowed.
        /// </summary>
        /// <param name="cashbackOptions">The cashback options.</param>
        /// <returns>True if allowed, otherwise false.</returns>
        private bool ManualCashbackEntryIsAllowed(CashbackOptions cashbackOptions)
        {
            // Matches "other" anywhere and in any case. For example, "10,20,Other" and an empty
            // string both return true, while "10,20" returns false.
            return string.IsNullOrWhiteSpace(cashbackOptions.SelectionAmounts) ||
                   cashbackOptions.SelectionAmounts.ToLower().Contains("other");
        }

        /// <summary>
        /// Sets the cashback options on Dto.
        /// </summary>
        /// <param name="initializeDto">The initialize Dto.</param>
        /// <param name="cashbackOptions">The cashback options.</param>
        private void SetCashbackOptionsOnDto(CardSaleInitializeDto initializeDto, CashbackOptions cashbackOptions)
        {
            // With no options, the DTO's CashbackOptions are left untouched.
            if (cashbackOptions == null)
            {
                return;
            }

            initializeDto.CashbackOptions = new CashbackOptionsDto
            {
                SelectionAmounts = cashbackOptions.SelectionAmounts
            };

            if (cashbackOptions.ManualEntry != null)
            {
                initializeDto.CashbackOptions.ManualEntry = new CashbackManualEntryDto
                {
                    AmountIncrement = cashbackOptions.ManualEntry.AmountIncrement,
                    MaximumAmount = cashbackOptions.ManualEntry.MaximumAmount
                };
            }
        }

        /// <summary>
        /// Sets the tip options.
        /// </summary>
        /// <param name="initializeDto">The initialize dto.</param>
        /// <param name="tipOptions">The tip options.</param>
        /// <param name="laneConfig">The lane configuration.</param>
        internal void SetTipOptionsDto(CardSaleInitializeDto initializeDto, TipOptions tipOptions, LaneConfiguration laneConfig)
        {
            // TipOptions is always replaced with a new object, so the DTO never keeps earlier tip
            // settings.
            initializeDto.TipOptions = new TipOptionsDto();

            if (tipOptions != null)
            {
                var tipSelections = tipOptions.TipSelections;
                // With request tip options, tipping is allowed only when selections are non-blank.
                // A missing Type or OtherOption returns early with no selections copied.
                initializeDto.TipOptions.IsTipAllowed = !string.IsNullOrWhiteSpace(tipSelections);

                if (!initializeDto.TipOptions.IsTipAllowed)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(tipOptions.Type) || string.IsNullOrWhiteSpace(tipOptions.OtherOption))
                {
                    return;
                }

                var tipSelectionWithSuffix = string.Empty;

                // For a percentage type, each entry is trimmed and suffixed, so "15, 18,20"
                // becomes "15%,18%,20%". A prompt type sets Prompt, and any other type keeps the
                // selections as given.
                if (tipOptions.Type.Equals(TipType.Percentage.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    tipSelections.Split(',').Each(str =>
                    {
                        tipSelectionWithSuffix += (string.IsNullOrWhiteSpace(tipSelectionWithSuffix)
                                                       ? string.Empty
                                                       : ",") + str.Trim() + "%";
                    });
                }
                else if (tipOptions.Type.Equals(TipType.Prompt.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    initializeDto.TipOptions.Prompt = true;
                }
                else
                {
                    tipSelectionWithSuffix = tipSelections;
                }

                if (!string.IsNullOrWhiteSpace(tipOptions.OtherOption))
                {
                    // The other option is lowercased and its two-word forms are split. For
                    // example, with percentage selections "15,20" and OtherOption "NoneOther", the
                    // result is "15%,20%,none,other".
                    tipSelectionWithSuffix += "," + tipOptions
                                                  .OtherOption.ToLower().Replace("noneother", "none,other")
                                                  .Replace("othernone", "other,none");
                }

                initializeDto.TipOptions.TipSelections = tipSelectionWithSuffix;

                return;
            }

            // Without request tip options, the lane must supply at least one of IsTipAllowed or
            // TipSelections. Otherwise the request is rejected.
            if (string.IsNullOrWhiteSpace(laneConfig.Transaction.IsTipAllowedBacking) &&
                string.IsNullOrWhiteSpace(laneConfig.Transaction.TipSelections))
            {
                throw new RequestValidationException(
                    "Request tip section is missing AND triPOS.config tip options are empty.");
            }

            initializeDto.TipOptions.IsTipAllowed = laneConfig.Transaction.IsTipAllowed;
            // Lane selections are passed on only when they contain a comma. For example, "15,20"
            // is kept, while a single "15" becomes an empty string.
            initializeDto.TipOptions.TipSelections = laneConfig.Transaction.TipSelections
                .Contains(",") ? laneConfig.Transaction.TipSelections : string.Empty;
        }

        /// <summary>
        /// Overwrites the dto with request.
        /// </summary>
        /// <param name="request">The sale request.</param>
        /// <param name="cardSaleInitializeDto">The sale initialize dto.</param>
        private void OverwriteDtoWithRequest(SaleRequest request, CardSaleInitializeDto cardSaleInitializeDto)
        {
            // no cashback requested
            if (request.Configuration.CashbackOptions == null)
            {
                // A request without cashback options leaves the DTO and the lane exactly as
                // mapping left them.
                return;
            }

            // Overwrite the config value since request is not null
            cardSaleInitializeDto.Lane.Config.Transaction.IsCashbackAllowedBacking = "true";

            // Preset selection amounts take precedence over manual entry. When presets are
            // present, the manual entry limits are not copied.
            if (this.IsSelectionAmountsPopulated(request))
            {
                cardSaleInitializeDto.CashbackOptions.SelectionAmounts =
                    request.Configuration.CashbackOptions.SelectionAmounts;
            }
            else if (this.IsManualEntryPopulated(request))
            {
                // Writes into the manual entry object that SetCashbackOptionsOnDto created from
                // these same request options.
                cardSaleInitializeDto.CashbackOptions.ManualEntry.MaximumAmount =
                    request.Configuration.CashbackOptions.ManualEntry.MaximumAmount;

                cardSaleInitializeDto.CashbackOptions.ManualEntry.AmountIncrement =
                    request.Configuration.CashbackOptions.ManualEntry.AmountIncrement;
            }
        }

        /// <summary>
        /// Determines whether [is selection amounts populated] [the specified request].
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The method result.</returns>
        private bool IsSelectionAmountsPopulated(SaleRequest request)
        {
            // An empty or null selection string counts as not populated.
            return !string.IsNullOrEmpty(request.Configuration.CashbackOptions.SelectionAmounts);
        }

        /// <summary>
        /// Determines whether [is manual entry populated] [the specified request].
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The method result.</returns>
        private bool IsManualEntryPopulated(SaleRequest request)
        {
            // Only the presence of a manual entry object is checked, not its values.
            return request.Configuration.CashbackOptions.ManualEntry != null;
        }

        /// <summary>
        /// Determines whether [is tip allowed] [the specified initializer dto].
        /// </summary>
        /// <param name="initializeDto">The initializer dto.</param>
        /// <param name="request">The request.</param>
        /// <returns>The method result</returns>
        private bool IsTipAllowed(CardSaleInitializeDto initializeDto, SaleRequest request)
        {
            // Tipping is allowed only when TipOptions exists and allows tips, and there are either
            // selections or a positive request tip. For example, IsTipAllowed true with empty
            // selections and a TipAmount of 0 gives false.
            return
                initializeDto.TipOptions != null &&
                initializeDto.TipOptions.IsTipAllowed &&
                (!string.IsNullOrEmpty(initializeDto.TipOptions.TipSelections) ||
                request.TipAmount > 0.0m);
        }
    }
}
