/*
 * Handles a payment account authorization POST. It validates the request, loads the lane
 * configuration, applies the request's configuration to it and converts the request into a
 * pipeline DTO for that lane. It then checks header credentials and looks up the lane context to
 * take its terminal ID. Finally it runs the authorization process and copies the result onto the
 * response. Every step sits in one try block. Only global handler exception types are rethrown.
 * Anything else is logged and recorded through AddProcessorLog, and the response is returned
 * normally.
 */
using AutoMapper;
using ServiceStack;
using System;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Common;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class PaymentAccountAuthorizationService : TriPosService
    {
        /// <summary>
        /// Dependencies are injected once, assigned in the constructor and never reassigned.
        /// </summary>
        private readonly IMapToRequestDto mapToRequestDto;
        private readonly IProcessRequest<PaymentAccountAuthorizationRequestDto, PaymentAccountAuthorizationResponseDto> paymentAccountAuthorizationProcess;
        private readonly MasterConfig masterConfig;
        private readonly IValidationProvider validationProvider;
        private readonly ILaneContextProvider laneContextProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentAccountAuthorizationService"/> class.
        /// </summary>
        /// <param name="paymentAccountAuthorizationProcess">The payment account authorization process.</param>
        /// <param name="masterConfig">The master configuration</param>
        /// <param name="mapToRequestDto">The map to request data transfer object.</param>
        /// <param name="laneContextProvider">The lane context provider.</param>
        /// <param name="validationProvider">The validation provider.</param>
        /// <exception cref="ArgumentNullException">
        /// paymentAccountAuthorizationProcess
        /// or
        /// masterConfig
        /// or
        /// mapToRequestDto
        /// or
        /// laneContextProvider
        /// </exception>
        public PaymentAccountAuthorizationService(IProcessRequest<PaymentAccountAuthorizationRequestDto, PaymentAccountAuthorizationResponseDto> paymentAccountAuthorizationProcess,
                                        MasterConfig masterConfig, IMapToRequestDto mapToRequestDto, ILaneContextProvider laneContextProvider, IValidationProvider validationProvider)
        {
            paymentAccountAuthorizationProcess.ThrowIfArgIsNull(nameof(paymentAccountAuthorizationProcess));
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.paymentAccountAuthorizationProcess = paymentAccountAuthorizationProcess;
            this.masterConfig = masterConfig;
            this.mapToRequestDto = mapToRequestDto;
            this.validationProvider = validationProvider;
            this.laneContextProvider = laneContextProvider;
        }

        /// <summary>
        /// Process a payment account authorization request
        /// </summary>
        /// <param name="request">The payment account authorization request.</param>
        /// <returns>The payment account authorization response</returns>
        public async Task<object> Post(PaymentAccountAuthorizationRequest request)
        {
            // Built from the current HTTP Request before the logging context so that both objects
            // can be passed to it.
            var response = new PaymentAccountAuthorizationResponse(Request);
            using (new LoggingContext(request, response))
            {
                try
                {

                    // Validation runs first inside the try block. If HandleValidationFailure
                    // returns instead of throwing, the code carries on to build the pipeline
                    // request.
                    var validationResult = this.validationProvider.Validate(request);
                    if (!validationResult.IsValid)
                    {
                        this.HandleValidationFailure(validationResult, request);
                    }

                    // The lane configuration is loaded from LaneId only after validation, and it
                    // is used for both the configuration mapping and the DTO conversion.
                    var currentLane = new LaneConfiguration(request.LaneId, this.masterConfig);
                    Log.Trace(LogMessages.BuildingPipelineRequest, request);

                    if (request.Configuration == null)
                    {
                        // An absent Configuration becomes a default RequestConfiguration so that
                        // RequestConfigToPipeline always gets an object.
                        request.Configuration = new RequestConfiguration();
                    }
                    this.mapToRequestDto.RequestConfigToPipeline(request.Configuration, currentLane);

                    // The DTO is converted with the same lane instance that
                    // RequestConfigToPipeline just updated.
                    var pipelineRequest = request.ConvertTo<PaymentAccountAuthorizationRequestDto>(currentLane);
                    // Credentials are checked before the lane lookup, so a request that fails here
                    // never reaches GetLane.
                    ParseHttpHeaderCredentialsAndValidate(pipelineRequest);

                    var lane = await laneContextProvider.GetLane(pipelineRequest);
                    // The lane context's host TerminalId replaces whatever TerminalId the
                    // conversion put on the DTO.
                    pipelineRequest.TerminalId = lane.Config.Host.TerminalId;

                    // DCC is marked not set just before the process runs, overriding any converted
                    // value.
                    pipelineRequest.DCCRequested = DCCRequestStatus.NotSet.ToString();
                    var result = await paymentAccountAuthorizationProcess.ProcessRequestAsync(pipelineRequest);

                    // Map properties of PaymentAccountAuthorizationResponseDto to PaymentAccountAuthorizationResponse 
                    Log.Trace(LogMessages.PopulatingAPIResponse, request);
                    response.PopulateWith(result);
                    // Set after PopulateWith, so the merchant ID comes from the request DTO's
                    // AcceptorId.
                    response.MerchantId = pipelineRequest.AcceptorId;
                }
                catch (Exception ex)
                {
                    // Only global handler types escape. ArgumentException and all other failures
                    // fall through to logging.
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        throw;
                    }

                    Log.Error(LogMessages.PostError, ex, request);
                    // The exception is attached to the response, so the caller gets a normal
                    // response rather than an error status from this method.
                    response.AddProcessorLog(ex);
                }

            }

            return response;
        }
    }
}
