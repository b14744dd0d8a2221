/*
 * Handles token authorization POST requests. It validates the request, resolves the lane, builds a
 * lane configuration from the master config and converts the request into a pipeline DTO with the
 * defaults and overrides applied. The process result is then copied onto the response, and the
 * merchant ID is set from the DTO's acceptor ID. Exceptions meant for the global handler are
 * rethrown. Any other exception is logged and added to the response as a processor log, and the
 * response is still returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class TokenAuthorizationService : TriPosService
    {
        private readonly IMapToRequestDto mapToRequestDto;
        private readonly IProcessRequest<TokenAuthorizationRequestDto, TokenAuthorizationResponseDto> tokenAuthorizationProcess;
        private readonly MasterConfig masterConfig;
        private readonly IValidationProvider validationProvider;
        private readonly ILaneContextProvider laneContextProvider;

        public TokenAuthorizationService(IProcessRequest<TokenAuthorizationRequestDto, TokenAuthorizationResponseDto> tokenAuthorizationProcess,
            MasterConfig masterConfig,
            IMapToRequestDto mapToRequestDto,
            IValidationProvider validationProvider,
            ILaneContextProvider laneContextProvider)
        {
            tokenAuthorizationProcess.ThrowIfArgIsNull(nameof(tokenAuthorizationProcess));
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));
            this.tokenAuthorizationProcess = tokenAuthorizationProcess;
            this.masterConfig = masterConfig;
            this.mapToRequestDto = mapToRequestDto;
            this.validationProvider = validationProvider;
            this.laneContextProvider = laneContextProvider;
        }

        /// <summary>
        /// Accepts Post data for Token Authorization transactions and processes the request.
        /// </summary>
        /// <param name="request">Post data to be processed</param>
        /// <returns>Response from transaction</returns>
        public async Task<object> Post(TokenAuthorizationRequest request)
        {
            var response = new TokenAuthorizationResponse(Request);
            using (new LoggingContext(request, response))
            {
                try
                {
                    // Validation runs before the lane lookup is awaited, but failures are handled
                    // only afterwards. If HandleValidationFailure returns, processing carries on.
                    var results = validationProvider.Validate(request);
                    var lane = await laneContextProvider.GetLane(request);
                    if (!results.IsValid)
                    {
                        HandleValidationFailure(results, request);
                    }

                    // This is a separate configuration, built from the request's lane ID and the
                    // master config, and it drives the mapping and conversion below.
                    var laneConfiguration = new LaneConfiguration(request.LaneId, masterConfig);
                    Log.Trace(LogMessages.BuildingPipelineRequest, request);

                    // A missing configuration is replaced with an empty one, so the mapping call
                    // always gets an object.
                    request.Configuration = request.Configuration ?? new RequestConfiguration();
                    mapToRequestDto.RequestConfigToPipeline(request.Configuration, laneConfiguration);

                    var pipelineRequest = request.ConvertTo<TokenAuthorizationRequestDto>(laneConfiguration);

                    pipelineRequest.AutoRental = request.AutoRental?.ToDto();
                    // A null or empty indicator becomes "0", while any other value is passed
                    // through unchanged.
                    pipelineRequest.EstimatedAmountIndicator = string.IsNullOrEmpty(request.EstimatedAmountIndicator) ? "0" : request.EstimatedAmountIndicator;

                    // The converted terminal ID is replaced only when a lane was found and its
                    // host has a non-empty terminal ID.
                    if (lane != null && !string.IsNullOrEmpty(lane.Config.Host.TerminalId ))
                        pipelineRequest.TerminalId = lane.Config.Host.TerminalId;

                    // DCC is always marked as not requested, whatever the request contains.
                    pipelineRequest.DCCRequested = DCCRequestStatus.NotRequested.ToString();
                    // Header credentials are applied after every other field is set. The
                    // AcceptorId they leave on the DTO later becomes the response's MerchantId.
                    ParseHttpHeaderCredentialsAndValidate(pipelineRequest);

                    var transactionPipelineResponse = await tokenAuthorizationProcess.ProcessRequestAsync(pipelineRequest);
                    Log.Trace(LogMessages.PopulatingAPIResponse, request);

                    // PopulateWith copies the matching properties from the process result.
                    // MerchantId is set afterwards, so the DTO's acceptor ID always wins.
                    response.PopulateWith(transactionPipelineResponse);
                    response.MerchantId = pipelineRequest.AcceptorId;
                }
                catch (Exception ex)
                {
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                        throw;
                    
                    // Unlike a header or validation failure that reaches the global handler, this
                    // path adds only a processor log and returns the response.
                    Log.Error(LogMessages.PostError, ex, request);
                    response.AddProcessorLog(ex);
                }
            }
            return response;
        }
    }
}
