/*
 * Exposes four ServiceStack Post endpoints that create payment tokens, one for each pairing of
 * provider (Paymetric or Omni) with request kind (with or without a transaction id). Each endpoint
 * validates the request, builds a lane configuration from the shared master config, and maps
 * configuration and request data into a pipeline DTO. It then stamps the provider on the DTO,
 * handles header credentials and awaits one of two injected pipeline processes. The result is
 * copied onto a provider-specific response, together with the acceptor id and a name-to-bool map
 * of BIN attributes. Exceptions either propagate to the global handler or are logged and attached
 * to the returned response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    /// <summary>
    /// Every field below is assigned once in the constructor and only read afterwards by the Post
    /// handlers.
    /// </summary>
    [HeaderValidation]
    public class TokenService : TriPosService
    {
        /// <summary>
        /// Shared by both transaction-id endpoints, which differ only in the TokenProvider they set
        /// on the DTO and in their response type.
        /// </summary>
        private readonly IProcessRequest<CreateTokenWithTransIdRequestDto, CreateTokenResponseDto> _tokenWithTransIdProcess;
        /// <summary>
        /// Shared by both plain endpoints, which likewise differ only in the provider they stamp
        /// and in their response type.
        /// </summary>
        private readonly IProcessRequest<CreateTokenRequestDto, CreateTokenResponseDto> _tokenProcessRequest;
        /// <summary>
        /// Read once at construction; every request builds its LaneConfiguration from this same
        /// instance and the caller's lane id.
        /// </summary>
        private readonly MasterConfig _masterConfig;
        private readonly ITriPOSMapper _triPosMapper;
        private readonly IValidationProvider _validationProvider;

        public TokenService(IProcessRequest<CreateTokenWithTransIdRequestDto, CreateTokenResponseDto> tokenWithTransIdProcess,
            IProcessRequest<CreateTokenRequestDto, CreateTokenResponseDto> tokenProcessRequest, IConfigFactory configFactory,
            ITriPOSMapper triPosMapper, IValidationProvider validationProvider)
        {
            // Each dependency is checked before any field is assigned, so a missing one stops
            // construction before the config factory is queried.
            tokenWithTransIdProcess.ThrowIfArgIsNull("tokenProcess");
            tokenProcessRequest.ThrowIfArgIsNull(nameof(tokenProcessRequest));
            configFactory.ThrowIfArgIsNull(nameof(configFactory));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));
            triPosMapper.ThrowIfArgIsNull(nameof(triPosMapper));

            _tokenWithTransIdProcess = tokenWithTransIdProcess;
            _tokenProcessRequest = tokenProcessRequest;
            _masterConfig = configFactory.GetMasterConfig();
            _triPosMapper = triPosMapper;
            _validationProvider = validationProvider;
        }

        /// <summary>
        /// Handles a Paymetric token request that carries a transaction id. Unlike the plain
        /// endpoints, it relies on the request's own Validate method rather than the validation
        /// provider, and it applies no CSC or card-read settings.
        /// </summary>
        public async Task<object> Post(CreatePaymetricTokenWithTransIdRequest apiTokenRequest)
        {
            // Created before the try block so that a handled failure can still return it with the
            // error attached.
            var apiResponse = new CreatePaymetricTokenResponse(Request);
            using (new LoggingContext(apiTokenRequest, apiResponse))
            {
                try
                {
                    Log.Trace(LogMessages.BuildingPipelineRequest);
                    apiTokenRequest.Validate();
                    var laneConfiguration = new LaneConfiguration(apiTokenRequest.LaneId, _masterConfig);
                    // The DTO starts from the lane's application settings; host settings and then
                    // the caller's request are populated onto it, in that order.
                    var requestDto = _triPosMapper
                        .Map<Shared.Configuration.ApplicationConfig, CreateTokenWithTransIdRequestDto>(laneConfiguration.Application)
                        .PopulateUsing(laneConfiguration.Host)
                        .PopulateUsing(apiTokenRequest);
                    // Assigned after all population steps, so the provider here is always
                    // Paymetric whatever the populated sources held.
                    requestDto.TokenProvider = Shared.Models.TokenProvider.Paymetric;
                    // Header credentials are handled only once the DTO is fully populated, and
                    // before it is sent to the pipeline.
                    ParseHttpHeaderCredentialsAndValidate(requestDto);
                    var response = await _tokenWithTransIdProcess
                        .ProcessRequestAsync(requestDto)
                        .ConfigureAwait(false);
                    apiResponse.PopulateUsing(response);
                    // MerchantId comes from the request DTO rather than the pipeline response, so
                    // it reflects the acceptor id held on the DTO after population and header
                    // handling.
                    apiResponse.MerchantId = requestDto.AcceptorId;
                    apiResponse.BinAttributes = GetBinAttributesResponse(response);
                }
                catch (Exception ex)
                {
                    // Exceptions of the kinds the base class routes to the global handler are
                    // rethrown unchanged. All others are logged and recorded on the response,
                    // which is then returned normally.
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        throw;//pass to exception handler
                    }

                    Log.Error(LogMessages.PostError, ex, request: apiTokenRequest);
                    apiResponse.AddProcessorLog(ex);
                }
                return apiResponse;
            }
        }

        /// <summary>
        /// Handles a Paymetric token request without a transaction id. It is validated through the
        /// injected provider and may override manual entry and card-read retries.
        /// </summary>
        public async Task<object> Post(CreatePaymetricTokenRequest request)
        {
            var apiResponse = new CreatePaymetricTokenResponse(Request);
            using (new LoggingContext(request, apiResponse))
            {
                try
                {
                    Log.Trace(LogMessages.BuildingPipelineRequest);

                    var validation = _validationProvider.Validate(request);

                    // All validation messages are joined with commas into one
                    // RequestValidationException; for example, errors "A" and "B" become "A,B".
                    if (!validation.IsValid)
                    { 
                        throw new RequestValidationException(string.Join(",", validation.Errors.Select(v => v.ErrorMessage)));
                    }
 

                    // Built before the CSC check, so an unknown lane id fails before the
                    // IsCscSupported value is examined.
                    var laneConfiguration = new LaneConfiguration(request.LaneId, _masterConfig);



                    // only for swagger documentation need to do this for non string value -
                    // offering swagger - false and true although has typed bool secenario as well
                    // Service stack supports( true or false) or ("true" or "false") both in swagger and calls hence 
                    // i have to confirm AND check for garbage values - use upper logic only for swagger
                    CheckIsCscSupportedGarbageValue(request?.IsCscSupported);




                    // Here the mapping starts from the request itself, and host and then
                    // application settings are populated afterwards, the reverse of the
                    // transaction-id endpoints.
                    var requestDto = _triPosMapper
                        .Map<CreatePaymetricTokenRequest, CreateTokenRequestDto>(request)
                        .PopulateUsing(laneConfiguration.Host)
                        .PopulateUsing(laneConfiguration.Application);
                    // Set after mapping so the mapped sources cannot change the provider.
                    requestDto.TokenProvider = Shared.Models.TokenProvider.Paymetric;
                    requestDto.InvokeManualEntry = request.InokeManualEntry;

                    if (request.Configuration != null)
                    {
                        // Only a positive retry count replaces the populated value; zero, a
                        // negative count or a missing Configuration leaves it as populated.
                        if (request.Configuration.CardReadRetries > 0)
                        {
                            requestDto.CardReadRetries = request.Configuration.CardReadRetries;
                        }
                    }
                    ParseHttpHeaderCredentialsAndValidate(requestDto);
                    var response = await _tokenProcessRequest
                        .ProcessRequestAsync(requestDto)
                        .ConfigureAwait(false);
                    apiResponse.PopulateUsing(response);
                    apiResponse.MerchantId = requestDto.AcceptorId;
                    apiResponse.BinAttributes = GetBinAttributesResponse(response);
                }
                catch (Exception ex)
                {
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        throw;//pass to exception handler
                    }

                    Log.Error(LogMessages.PostError, ex);
                    apiResponse.AddProcessorLog(ex);
                }
                return apiResponse;
            }
        }

        /// <summary>
        /// Omni counterpart of the Paymetric transaction-id endpoint: same steps and order, with
        /// the Omni provider and response type.
        /// </summary>
        public async Task<object> Post(CreateOmniTokenWithTransIdRequest apiTokenRequest)
        {
            var apiResponse = new CreateOmniTokenResponse(Request);
            using (new LoggingContext(apiTokenRequest, apiResponse))
            {
                try
                {
                    Log.Trace(LogMessages.BuildingPipelineRequest);
                    apiTokenRequest.Validate();
                    var laneConfiguration = new LaneConfiguration(apiTokenRequest.LaneId, _masterConfig);
                    var requestDto = _triPosMapper
                        .Map<Shared.Configuration.ApplicationConfig, CreateTokenWithTransIdRequestDto>(laneConfiguration.Application)
                        .PopulateUsing(laneConfiguration.Host)
                        .PopulateUsing(apiTokenRequest);
                    // Fixes the provider after population, so the shared transaction-id process
                    // receives Omni for this route.
                    requestDto.TokenProvider = Shared.Models.TokenProvider.Omni;
                    ParseHttpHeaderCredentialsAndValidate(requestDto);
                    var response = await _tokenWithTransIdProcess
                        .ProcessRequestAsync(requestDto)
                        .ConfigureAwait(false);
                    apiResponse.PopulateUsing(response);
                    apiResponse.MerchantId = requestDto.AcceptorId;
                    apiResponse.BinAttributes = GetBinAttributesResponse(response);
                }
                catch (Exception ex)
                {
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        throw;//pass to exception handler
                    }

                    Log.Error(LogMessages.PostError, ex, request: apiTokenRequest);
                    apiResponse.AddProcessorLog(ex);
                }
                return apiResponse;
            }
        }
        /// <summary>
        /// Omni counterpart of the plain Paymetric endpoint, with the same validation, CSC check,
        /// manual-entry and retry handling.
        /// </summary>
        public async Task<object> Post(CreateOmniTokenRequest request)
        {
            var apiResponse = new CreateOmniTokenResponse(Request);
            using (new LoggingContext(request, apiResponse))
            {
                try
                {
                    Log.Trace(LogMessages.BuildingPipelineRequest);

                    var validation = _validationProvider.Validate(request);

                    if (!validation.IsValid)
                    {
                        throw new RequestValidationException(string.Join(",", validation.Errors.Select(v => v.ErrorMessage)));
                    }


                    var laneConfiguration = new LaneConfiguration(request.LaneId, _masterConfig);

                    // only for swagger documentation need to do this for non string value -
                    // offering swagger - false and true although has typed bool secenario as well
                    // Service stack supports( true or false) or ("true" or "false") both in swagger and calls hence 
                    // i have to confirm AND check for garbage values - use upper logic only for swagger
                    CheckIsCscSupportedGarbageValue(request?.IsCscSupported);




                    var requestDto = _triPosMapper
                        .Map<CreateOmniTokenRequest, CreateTokenRequestDto>(request)
                        .PopulateUsing(laneConfiguration.Host)
                        .PopulateUsing(laneConfiguration.Application);
                    requestDto.TokenProvider = Shared.Models.TokenProvider.Omni;
                    requestDto.InvokeManualEntry = request.InokeManualEntry;

                    // As in the Paymetric handler, a retry count of zero or less is ignored and
                    // the populated value stays.
                    if (request.Configuration != null)
                    {
                        if (request.Configuration.CardReadRetries > 0)
                        {
                            requestDto.CardReadRetries = request.Configuration.CardReadRetries;
                        }
                    }
                    ParseHttpHeaderCredentialsAndValidate(requestDto);
                    var response = await _tokenProcessRequest
                        .ProcessRequestAsync(requestDto)
                        .ConfigureAwait(false);
                    apiResponse.PopulateUsing(response);
                    apiResponse.MerchantId = requestDto.AcceptorId;
                    apiResponse.BinAttributes = GetBinAttributesResponse(response);
                }
                catch (Exception ex)
                {
                    if (IsGlobalExceptionHandlerExceptionType(ex))
                    {
                        throw;//pass to exception handler
                    }

                    Log.Error(LogMessages.PostError, ex);
                    apiResponse.AddProcessorLog(ex);
                }
                return apiResponse;
            }
        }

        /// <summary>
        /// Rejects an IsCscSupported string that is neither empty nor accepted by bool.TryParse,
        /// which takes "true" or "false" in any letter case with surrounding white space. For
        /// example, "TRUE" passes while "yes" or "1" throws.
        /// </summary>
        private void CheckIsCscSupportedGarbageValue(string isCscSupported)
        {
            // A null or empty value is treated as not supplied and passes without parsing.
            if(!string.IsNullOrEmpty(isCscSupported))
            {
                if(!bool.TryParse(isCscSupported, out var cscResult))
                {
                    throw new RequestValidationException(ExceptionMessages.InvalidValueIsCscSupported);
                }
            }
        }

        /// <summary>
        /// Turns the pipeline's comma-separated BIN attribute names into a dictionary keyed by
        /// every BinFlag name except None.
        /// </summary>
        private Dictionary<string, bool> GetBinAttributesResponse(CreateTokenResponseDto createTokenResponseDto)
        {
            var dictionaryResult = new Dictionary<string, bool>();
            BinFlag resulsetBinAttribute = BinFlag.None;
            if (!string.IsNullOrEmpty(createTokenResponseDto.BinAttributes))
            {
                // Each name is parsed case-insensitively into a BinFlag and all of them are OR-ed
                // together. An unknown name makes Enum.Parse throw, and that exception reaches the
                // calling Post handler's catch block.
                resulsetBinAttribute = (createTokenResponseDto.BinAttributes.Split(',')
                           .Select(obj =>
                           (BinFlag)Enum.Parse(typeof(BinFlag), obj, true))
                           .Aggregate((first, next) => first | next));
            }
            // If no names were supplied, or they combine to None, the dictionary is returned empty
            // rather than holding all-false entries.
            if (resulsetBinAttribute != BinFlag.None)
            {
                foreach (var enumValue in Enum.GetValues(typeof(BinFlag)).Cast<BinFlag>().Except(new[] { BinFlag.None }))
                {
                    // Each entry is true when the string form of the combined value contains that
                    // member's name, and false otherwise.
                    dictionaryResult.Add(enumValue.ToString(), resulsetBinAttribute.ToString().Contains(enumValue.ToString()));
                }
            }

            return dictionaryResult;

        }
    }
}
