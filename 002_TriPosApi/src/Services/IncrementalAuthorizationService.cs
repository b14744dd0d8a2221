/*
 * Handles an incremental authorization POST. VerifyAndMapApiValuesToProcessProperties loads the
 * lane's configuration, applies the request's configuration to it and validates the request. It
 * then builds the pipeline DTO by layering application config, host config and the request,
 * normalises the token type and estimated amount indicator, and checks header credentials. Post
 * marks DCC as not set, runs the process and copies its result, then sets MerchantId on the
 * response. Global handler exception types and ArgumentException are rethrown. Any other failure
 * is logged and added to the response, which is still returned normally.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Hosts.Express;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class IncrementalAuthorizationService : TriPosService
    {
        /// <summary>
        /// Every dependency is injected, null-checked in the constructor and never reassigned.
        /// </summary>
        private readonly MasterConfig                                                                               masterConfig;
        private readonly ITriPOSMapper                                                                              triPosMapper;
        private readonly IProcessRequest<IncrementalAuthorizationRequestDto, IncrementalAuthorizationResponseDto>   incrementalAuthorizationProcess;
        private readonly IMapToRequestDto                                                                           mapToRequestDto;
        private readonly IValidationProvider                                                                        validationProvider;


        public IncrementalAuthorizationService(MasterConfig masterConfig,
                                          ITriPOSMapper triPosMapper,
                                          IProcessRequest<IncrementalAuthorizationRequestDto, IncrementalAuthorizationResponseDto> incrementalAuthorizationProcess,
                                          IMapToRequestDto mapToRequestDto,
                                          IValidationProvider validationProvider)
        {
            masterConfig.ThrowIfArgIsNull(nameof(masterConfig));
            triPosMapper.ThrowIfArgIsNull(nameof(triPosMapper));
            incrementalAuthorizationProcess.ThrowIfArgIsNull(nameof(incrementalAuthorizationProcess));
            mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));

            this.masterConfig = masterConfig;
            this.triPosMapper = triPosMapper;
            this.incrementalAuthorizationProcess = incrementalAuthorizationProcess;
            this.mapToRequestDto = mapToRequestDto;
            this.validationProvider = validationProvider;
        }

        /// <summary>
        ///     Process a incremental authorization request
        /// </summary>
        /// <param name="request">The incremental authorization request.</param>
        /// <returns>The incremental authorization response</returns>
        public async Task<IncrementalAuthorizationResponse> Post(IncrementalAuthorizationRequest request)
        {
            // This call sits outside the try block, so nothing it throws passes through the catch
            // below.
            request.Validate();

            var response = new IncrementalAuthorizationResponse(Request);
            using (new LoggingContext(request, response))
            {
                try
                {
                    // Runs inside the try block, so its RequestValidationException and Enum.Parse
                    // errors are sorted by the catch filter.
                    var requestDto = VerifyAndMapApiValuesToProcessProperties(request);
                    // Set after mapping, so it replaces any DCCRequested value the mapper copied
                    // from configuration or request.
                    requestDto.DCCRequested = DCCRequestStatus.NotSet.ToString();

                    var result = await incrementalAuthorizationProcess.ProcessRequestAsync(requestDto);

                    //Map properties of IncrementalAuthorizationResponseDto to IncrementalAuthorizationResponse 
                    Log.Trace(LogMessages.PopulatingAPIResponse, request);
                    // Copies the process result onto the response. MerchantId is assigned
                    // afterwards, so the DTO's AcceptorId wins over any copied value.
                    response.PopulateUsing(result);
                    response.MerchantId = requestDto.AcceptorId;
                }
                catch (Exception ex)
                {
                    // Global handler types and argument errors, including a bad token type from
                    // Enum.Parse, go up to the caller. Anything else is logged and recorded as an
                    // error on the response.
                    if (IsGlobalExceptionHandlerExceptionType(ex) || ex is ArgumentException)
                    {
                        // A bare throw keeps the original stack trace for the caller.
                        throw;
                    }

                    // Only exceptions that are not rethrown reach here. The caller then gets a
                    // normal response that carries the error instead of an exception.
                    Log.Error(LogMessages.PostError, ex, request);
                    response.AddError(ex);
                }
            }

            return response;
        }

        /// <summary>
        /// Verify and map API values to process properties of IncrementalAuthorizationRequestDto.
        /// </summary>
        /// <param name="request">The incremental authorization request</param>        
        /// <returns>The incremental authorization request DTO</returns>
        internal IncrementalAuthorizationRequestDto VerifyAndMapApiValuesToProcessProperties(IncrementalAuthorizationRequest request)
        {
            // The lane is resolved from LaneId before validation, so configuration loading happens
            // even for requests that later fail validation.
            var laneConfiguration = new LaneConfiguration(request.LaneId, this.masterConfig);
            if (request.Configuration == null)
            {
                // A missing Configuration becomes an empty TransactionIdRequestConfiguration. This
                // gives RequestConfigToPipeline a non-null object, and the validator below also
                // sees this default.
                request.Configuration = new TransactionIdRequestConfiguration();
            }
            mapToRequestDto.RequestConfigToPipeline(request.Configuration, laneConfiguration);

            var validationResult = this.validationProvider.Validate(request);
            if (!validationResult.IsValid)
            {
                throw new RequestValidationException(String.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
            }

            Log.Trace(LogMessages.BuildingPipelineRequest, request);

            // A blank value such as "  " becomes null. The mapper then copies null rather than
            // whitespace, and the parse step below is skipped.
            if (string.IsNullOrWhiteSpace(request.GetTokenType))
            {
                request.GetTokenType = null;
            }

            
            // The DTO is built in layers: application config first, then host config, then the
            // request itself, which is applied last.
            var pipelineRequest = this.triPosMapper
                                        .Map<ApplicationConfig, IncrementalAuthorizationRequestDto>(laneConfiguration.Application)
                                        .PopulateUsing<HostConfig, IncrementalAuthorizationRequestDto>(laneConfiguration.Host)
                                        .PopulateUsing(request);

            if (!string.IsNullOrWhiteSpace(request.GetTokenType))
            {
                // The parse ignores case, so a lower-case spelling of a member name gives the same
                // value. A name that matches no member throws ArgumentException, which Post
                // rethrows.
                pipelineRequest.GetTokenType = (TransactionTokenTypeDto)Enum.Parse(typeof(TransactionTokenTypeDto), request.GetTokenType, true);
                // A new token object replaces any Token the mapping produced. Its TokenProvider
                // holds the integer value of the parsed enum.
                pipelineRequest.Token = new TokenWithVaultId();
                pipelineRequest.Token.TokenProvider = (int)pipelineRequest.GetTokenType;
            }
            // Null or "" becomes "0". A whitespace-only value is kept because only IsNullOrEmpty
            // is checked.
            pipelineRequest.EstimatedAmountIndicator = string.IsNullOrEmpty(pipelineRequest.EstimatedAmountIndicator) ? "0" : pipelineRequest.EstimatedAmountIndicator;

            if (request.AutoRental != null)
            {
                // Only Duration is carried over into a fresh AutoRentalDto. When the request has
                // no AutoRental, whatever the mapper set is left as is.
                pipelineRequest.AutoRental = new AutoRentalDto()
                {
                    Duration = request.AutoRental.Duration
                };
            }
            
            // Header credentials are checked against the fully built DTO, after all defaults have
            // been applied.
            ParseHttpHeaderCredentialsAndValidate(pipelineRequest);
            return pipelineRequest;
        }
    }
}
