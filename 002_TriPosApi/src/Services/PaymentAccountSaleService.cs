/*
 * Handles a payment account sale POST. It validates the request, loads the lane configuration,
 * applies the request's configuration to it and converts the request into a pipeline sale DTO. It
 * then checks header credentials and takes the terminal ID from the lane context before running
 * the sale process. The result is copied onto the response, and MerchantId comes from the DTO's
 * AcceptorId. Global handler exception types are rethrown. Every other exception is logged and
 * attached through AddProcessorLog, and the response is still returned.
 */
using AutoMapper;
using ServiceStack;
using System;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Resources;
using TriPos.Pipeline.Common;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class PaymentAccountSaleService : TriPosService
    {

        /// <summary>
        /// Injected dependencies, set once in the constructor and never reassigned.
        /// </summary>
        private readonly IMapToRequestDto mapToRequestDto;
        private readonly IProcessRequest<PaymentAccountSaleRequestDto, PaymentAccountSaleResponseDto> paymentAccountSaleProcess;
        private readonly MasterConfig masterConfig;
        private readonly IValidationProvider validationProvider;
        private readonly ILaneContextProvider laneContextProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentAccountSaleService"/> class.
        /// </summary>
        /// <param name="paymentAccountSaleProcess">The payment account sale process.</param>
        /// <param name="masterConfig">The master configuration</param>
        /// <param name="mapToRequestDto">The map to request data transfer object.</param>
        /// <param name="laneContextProvider">The lane context provider.</param>
        /// <param name="validationProvider">The validation provider.</param>
        /// <exception cref="ArgumentNullException">
        /// paymentAccountSaleProcess
        /// or
        /// masterConfig
        /// or
        /// mapToRequestDto
        /// or
        /// laneContextProvider
        /// </exception>
        public PaymentAccountSaleService(IProcessRequest<PaymentAccountSaleRequestDto, PaymentAccountSaleResponseDto> paymentAccountSaleProcess,
                                        MasterConfig masterConfig, IMapToRequestDto mapToRequestDto, ILaneContextProvider laneContextProvider, IValidationProvider validationProvider)
        {
            paymentAccountSaleProcess.ThrowIfArgIsNull(nameof(paymentAccountSaleProcess));
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.paymentAccountSaleProcess = paymentAccountSaleProcess;
            this.masterConfig = masterConfig;
            this.mapToRequestDto = mapToRequestDto;
            this.validationProvider = validationProvider;
            this.laneContextProvider = laneContextProvider;
        }

        /// <summary>
        /// Process a payment account sale request
        /// </summary>
        /// <param name="request">The payment account sale request.</param>
        /// <returns>The payment account sale response</returns>
        public async Task<object> Post(PaymentAccountSaleRequest request)
        {
            // Created first so the logging context can hold both the request and the response for
            // the whole call.
            var response = new PaymentAccountSaleResponse(Request);
            using (new LoggingContext(request, response))
            {
                try
                {

                    // Checked before any configuration is loaded. If HandleValidationFailure does
                    // not throw, processing carries on with the invalid request.
                    var validationResult = this.validationProvider.Validate(request);
                    if (!validationResult.IsValid)
                    {
                        this.HandleValidationFailure(validationResult, request);
                    }

                    // The lane is loaded from LaneId after validation. The same instance feeds
                    // both RequestConfigToPipeline and ConvertTo.
                    var currentLane = new LaneConfiguration(request.LaneId, this.masterConfig);
                    Log.Trace(LogMessages.BuildingPipelineRequest, request);

                    if (request.Configuration == null)
                    {
                        // A missing Configuration is replaced with a default RequestConfiguration,
                        // so the mapping call never receives null.
                        request.Configuration = new RequestConfiguration();
                    }
                    this.mapToRequestDto.RequestConfigToPipeline(request.Configuration, currentLane);

                    // Conversion uses the lane after RequestConfigToPipeline has applied the
                    // request's configuration to it.
                    var pipelineRequest = request.ConvertTo<PaymentAccountSaleRequestDto>(currentLane);
                    // Header credentials are checked on the converted DTO before any lane lookup
                    // or sale processing.
                    ParseHttpHeaderCredentialsAndValidate(pipelineRequest);

                    var lane = await this.laneContextProvider.GetLane(pipelineRequest);
                    // TerminalId is taken from the lane context's host configuration, overwriting
                    // the converted value.
                    pipelineRequest.TerminalId = lane.Config.Host.TerminalId;

                    // Set immediately before processing so that the sale always goes out with DCC
                    // marked not set.
                    pipelineRequest.DCCRequested = DCCRequestStatus.NotSet.ToString();
                    var result = await this.paymentAccountSaleProcess.ProcessRequestAsync(pipelineRequest);

                    // Map properties of PaymentAccountSaleResponseDto to PaymentAccountSaleResponse 
                    Log.Trace(LogMessages.PopulatingAPIResponse, request);
                    response.PopulateWith(result);
                    // Assigned after PopulateWith, so this value overrides any MerchantId copied
                    // from the result.
                    response.MerchantId = pipelineRequest.AcceptorId;
                }
                catch (Exception ex)
                {
                    // Global handler exception types go up to the caller with their stack trace
                    // intact.
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        throw;
                    }
                    Log.Error(LogMessages.PostError, ex, request);
                    // The failure is recorded on the response instead of being thrown, so the
                    // method still returns it below.
                    response.AddProcessorLog(ex);
                }

            }

            return response;
        }
    }
}
