/*
 * Performs a reversal. The API request is validated and the lane context is fetched. A lane
 * configuration built from the master config plus the request's settings is then used to convert
 * the request into the pipeline DTO. Store card data, header credentials, lane terminal and
 * currency values, and several reversal-specific fields are set on the DTO before the reversal
 * pipeline runs. The pipeline result and the DTO's AcceptorId are copied onto the API response.
 * Credential exceptions are rethrown; any other failure inside the try is logged and attached to
 * the response, which is then returned.
 */
namespace TriPos.Api.Services
{
    using System;
    using System.Linq;
    using System.Security.Authentication;
    using System.Threading.Tasks;
    using ServiceStack;
    using ServiceStack.FluentValidation.Results;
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
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Models;
    using TriPos.Shared.Requests;
    using TriPos.Shared.Resources;
    using PaymentType = TriPos.Api.ServiceModels.PaymentType;

    /// <summary>
    /// Reversal service.
    /// </summary>
    [HeaderValidation]
    public class ReversalService : TriPosService
    {
        private readonly IMapToRequestDto mapToRequestDto;
        private readonly IProcessRequest<ReversalRequestDto, ReversalResponseDto> reversalProcess;
        private readonly MasterConfig masterConfig;
        private readonly ILaneContextProvider laneContextProvider;
        private readonly IValidationProvider validationProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReversalService" /> class.
        /// </summary>
        /// <param name="reversalProcess">The reversal process.</param>
        /// <param name="configFactory">The config factory.</param>
        /// <param name="mapToRequestDto">The map profile to use for API request to Pipeline request mapping.</param>
        /// <param name="laneContextProvider">he lane context provider to retrieve the lane configuration context to use for the given request.</param>
        /// <param name="validationProvider">Validation Provider.</param>
        /// <exception cref="System.ArgumentNullException">
        /// configFactory
        /// or
        /// reversalProcess
        /// or
        /// configFactory
        /// or
        /// mapToRequestDto
        /// or
        /// laneContextProvider
        /// </exception>
        public ReversalService(
            IProcessRequest<ReversalRequestDto, ReversalResponseDto> reversalProcess,
            IConfigFactory configFactory,
            IMapToRequestDto mapToRequestDto,
            ILaneContextProvider laneContextProvider,
            IValidationProvider validationProvider)
        {
            reversalProcess.ThrowIfArgIsNull(nameof(reversalProcess));
            configFactory.ThrowIfArgIsNull(nameof(configFactory));
            mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.reversalProcess = reversalProcess;
            // The master config is read once here and reused for every request this instance
            // serves.
            this.masterConfig = configFactory.GetMasterConfig();
            this.mapToRequestDto = mapToRequestDto;
            this.laneContextProvider = laneContextProvider;
            this.validationProvider = validationProvider;
        }

        /// <summary>
        /// Processes a request to make a reversal.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The response to the reversal request.</returns>
        public async Task<object> Post(ReversalRequest request)
        {
            ValidationResult result = this.validationProvider.Validate(request);

            // Validation is checked before the response exists and outside the try, so errors
            // reach the caller as a RequestValidationException with messages joined by ", ".
            if (!result.IsValid)
            {
                throw new RequestValidationException(string.Join(", ", result.Errors.Select(e => e.ErrorMessage)));
            }

            ReversalResponse apiResponse = new ReversalResponse(this.Request);

            using (new LoggingContext(request, apiResponse))
            {
                try
                {
                    // Unlike the refund flow, the lane is looked up from the API request itself,
                    // before any header parsing.
                    ILaneContext laneContext = await this.laneContextProvider.GetLane(request);

                    var laneConfiguration = new Pipeline.Common.LaneConfiguration(request.LaneId, this.masterConfig, null);

                    Log.Trace(LogMessages.BuildingPipelineRequest, request);

                    // A missing Configuration defaults to an empty
                    // TransactionIdRequestConfiguration, so the mapping call below never gets
                    // null.
                    if (request.Configuration == null)
                    {
                        request.Configuration = new TransactionIdRequestConfiguration();
                    }

                    this.mapToRequestDto.RequestConfigToPipeline(request.Configuration, laneConfiguration);

                    ReversalRequestDto pipelineRequest = request.ConvertTo<ReversalRequestDto>(laneConfiguration);

                    // Copies the API request's store card values onto the DTO's StoreCard after
                    // conversion.
                    pipelineRequest.StoreCard.PopulateUsing(request.StoreCard);

                    this.ParseHttpHeaderCredentialsAndValidate(pipelineRequest, false);

                    // Terminal ID, terminal type and currency come from the lane context and
                    // overwrite whatever the conversion produced.
                    pipelineRequest.TerminalId = laneContext.Config.Host.TerminalId;
                    pipelineRequest.TerminalType = laneContext.Config.PinPad.TerminalType;
                    pipelineRequest.CurrencyCode = laneContext.Config.Transaction.CurrencyCode;

                    // IsPartial is true only for a ReversalType equal to partial, ignoring case.
                    // "Partial" gives true, while null, blank or "full" give false.
                    pipelineRequest.IsPartial = !string.IsNullOrWhiteSpace(request.ReversalType) && request.ReversalType.EqualsIgnoreCase("partial");
                    // A null or empty NetworkTransactionID is normalised to string.Empty, so the
                    // DTO never carries null here.
                    pipelineRequest.NetworkTransactionID = !string.IsNullOrEmpty(request.NetworkTransactionID) ? request.NetworkTransactionID : string.Empty;
                    if (request.PaymentType.Equals(PaymentType.Ebt))
                    {
                        // EbtType is converted only for EBT payments. For any other payment type,
                        // EbtTypeIndex keeps whatever ConvertTo left.
                        pipelineRequest.EbtTypeIndex = Convert.ToInt16(request.EbtType);
                    }

                    if (!string.IsNullOrEmpty(request.GetTokenType))
                    {
                        // The name is parsed case-insensitively, so any casing of a member name
                        // matches. A name not in TransactionTokenTypeDto throws ArgumentException,
                        // which the general catch below turns into a processor log.
                        pipelineRequest.GetTokentype = (TransactionTokenTypeDto)Enum.Parse(typeof(TransactionTokenTypeDto), request.GetTokenType, true);
                    }

                    pipelineRequest.GiftCardProgram = request.GiftCardProgram;
                    pipelineRequest.GiftProgramType = request.GiftProgramType;

                    ReversalResponseDto pipelineResponse = await this.reversalProcess.ProcessRequestAsync(pipelineRequest);

                    Log.Trace(LogMessages.PopulatingAPIResponse, request);
                    apiResponse.PopulateWith(pipelineResponse);
                    apiResponse.MerchantId = pipelineRequest.AcceptorId;
                }
                catch (InvalidCredentialException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.PostError, ex, request);
                    apiResponse.AddProcessorLog(ex);
                }
            }

            return apiResponse;
        }
    }
}
