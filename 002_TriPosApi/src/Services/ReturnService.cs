/*
 * Handles a return request by validating it, building a pipeline return request from the API
 * request and lane settings, running the return process, and copying the result into the API
 * response. Lane data comes from two sources. One is a lane configuration built from the master
 * configuration, into which the request configuration is mapped. The other is the lane context,
 * which supplies terminal and currency values. Credential failures propagate as exceptions; any
 * other failure inside processing is logged and added to the response as a processor log.
 */
using System;
using System.Linq;
using System.Security.Authentication;
using System.Threading.Tasks;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline;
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
    /// <summary>
    ///     ReturnService runs the process required by the return endpoint and builds the response data model.
    /// </summary>
    [HeaderValidation]
    public class ReturnService : TriPosService
    {
        private readonly ILaneContextProvider laneContextProvider;

        private readonly IProcessRequest<ReturnRequestDto, ReturnResponseDto> returnProcess;

        /// <summary>
        ///     The validator.
        /// </summary>
        private readonly IValidationProvider validator;

        /// <summary>
        /// Read once from the config factory at construction and used to build each request's lane
        /// configuration.
        /// </summary>
        private readonly MasterConfig masterConfig;

        private readonly IMapToRequestDto mapToRequestDto;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReturnService" /> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        ///     returnProcess
        ///     or
        ///     configFactory
        ///     or
        ///     mapToRequestDto
        ///     or
        ///     laneContextProvider
        /// </exception>
        public ReturnService(IProcessRequest<ReturnRequestDto, ReturnResponseDto> returnProcess,
            IConfigFactory configFactory, IMapToRequestDto mapToRequestDto,
            ILaneContextProvider laneContextProvider, IValidationProvider validator)
        {
            returnProcess.ThrowIfArgIsNull(nameof(returnProcess)); //null checks...
            configFactory.ThrowIfArgIsNull(nameof(configFactory));
            mapToRequestDto.ThrowIfArgIsNull(nameof(mapToRequestDto));
            laneContextProvider.ThrowIfArgIsNull(nameof(laneContextProvider));

            this.returnProcess = returnProcess; //assignments
            this.masterConfig = configFactory.GetMasterConfig();
            this.mapToRequestDto = mapToRequestDto;
            this.laneContextProvider = laneContextProvider;
            this.validator = validator;
        }
        /// <summary>
        ///     Posts the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        /// <exception cref="System.Security.Authentication.InvalidCredentialException"></exception>
        public async Task<object> Post(ReturnRequest request)
        {
            // Validation runs before the response and logging context exist, so a failure throws
            // straight out with every error message joined by ", ", for example "A, B".
            var validationResult = validator.Validate(request);
            if (!validationResult.IsValid)
            {
                throw new RequestValidationException(string.Join(", ",
                    validationResult.Errors.Select(e => e.ErrorMessage)));
            }
            ReturnResponse apiResponse = new ReturnResponse(Request);

            //to start a pipeline and provide context of X-DeviceId and X-Locale to subsequent calls and logging routines
            using (new LoggingContext(request, apiResponse))
            {
                try
                {
                    var laneContext = await laneContextProvider.GetLane(request);
                    // A fresh lane configuration for each request, separate from the lane context,
                    // receives the request configuration and drives the conversion below.
                    var laneConfig = new LaneConfiguration(request.LaneId, masterConfig);
                    Log.Trace(LogMessages.BuildingPipelineRequest, request);

                    if (request.Configuration == null)
                    {
                        // A default configuration ensures that the mapping below and the duplicate
                        // check flag further down have an object to read.
                        request.Configuration = new ReturnRequestConfiguration();
                    }

                    mapToRequestDto.RequestConfigToPipeline(request.Configuration, laneConfig);

                    var pipelineRequest = request.ConvertTo<ReturnRequestDto>(laneConfig);

                    pipelineRequest.StoreCard.PopulateUsing(request.StoreCard);


                    // Given the converted pipeline request; the AcceptorId on that request is what
                    // the response reports as MerchantId.
                    ParseHttpHeaderCredentialsAndValidate(pipelineRequest);

                    pipelineRequest.TerminalId = laneContext.Config.Host.TerminalId;
                    pipelineRequest.TerminalType = laneContext.Config.PinPad.TerminalType;
                    pipelineRequest.CurrencyCode = laneContext.Config.Transaction.CurrencyCode;
                    // An unset duplicate check takes the lane's default and writes it back into
                    // the request configuration. The flag is then inverted, so true becomes
                    // DuplicateCheckDisable false.
                    if (request.Configuration.CheckForDuplicateTransactions == null)
                    {
                        request.Configuration.CheckForDuplicateTransactions =
                            laneContext.Config.Transaction.CheckForDuplicateTransactions;
                    }
                    pipelineRequest.DuplicateCheckDisable = !request.Configuration.CheckForDuplicateTransactions.Value;

                    // Lodging, auto rental and fleet data are copied only when the request carries
                    // them; auto rental passes on just its duration.
                    if (request.Lodging != null)
                    {
                        pipelineRequest.Lodging = new LodgingDto();
                        pipelineRequest.Lodging.PopulateUsing(request.Lodging);
                    }

                    if (request.AutoRental != null)
                    {
                        pipelineRequest.AutoRental = new AutoRentalDto { Duration = request.AutoRental.Duration };
                    }

                    if (request.Fleet != null)
                    {
                        pipelineRequest.Fleet = request.Fleet.ToDto();
                    }

                    pipelineRequest.GiftCardProgram = request.GiftCardProgram;
                    pipelineRequest.GiftProgramType = request.GiftProgramType;
                    // Every return is sent with DCCRequested set to DoNotRequestDCC, regardless of
                    // the request.
                    pipelineRequest.DCCRequested = DCCRequestStatus.DoNotRequestDCC.ToString();

                    var processResult = await returnProcess.ProcessRequestAsync(pipelineRequest);

                    Log.Trace(LogMessages.PopulatingAPIResponse, request);
                    apiResponse.PopulateWith(processResult);
                    apiResponse.MerchantId = pipelineRequest.AcceptorId;
                }
                catch (InvalidCredentialException)
                {
                    // Rethrown unchanged, unlike the general catch below.
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error(LogMessages.PostError, ex, request);
                    // Any other exception raised after validation, from lane lookup to processing,
                    // is caught here, so the caller gets the response built so far with the error
                    // as a processor log.
                    apiResponse.AddProcessorLog(ex);
                }
            } 

            return apiResponse;
        }
    }
}
