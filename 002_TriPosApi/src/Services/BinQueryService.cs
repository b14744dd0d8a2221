/*
 * Handles a BIN query GET by building a response shell, converting the API request into a pipeline
 * DTO with a lane configuration, checking the optional IsCscSupported text and parsing header
 * credentials, then running the BIN query pipeline and copying its result onto the response. The
 * master config is read once in the constructor and shared by every response and lane
 * configuration built later. All request checks run before the pipeline call. A null pipeline
 * result becomes a card-not-found error rather than a near-empty response.
 */
using ServiceStack;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    /// <summary>
    /// This service serves the BIN query requests.
    /// </summary>
    [HeaderValidation]
    public class BinQueryService : TriPosService
    {
        private readonly IProcessRequest<BinQueryRequestDto, BinQueryResponseDto> binQueryPipeline;
        /// <summary>
        /// Read once from the config factory at construction, so every request served by this
        /// instance sees the same master config.
        /// </summary>
        private readonly MasterConfig masterConfig;
        private readonly ILaneContextProvider laneContextProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="BinQueryService" /> class.
        /// </summary>
        /// <param name="binQueryPipeline">The BIN query pipeline.</param>
        public BinQueryService(IProcessRequest<BinQueryRequestDto, BinQueryResponseDto> binQueryPipeline, IConfigFactory configFactory, ILaneContextProvider laneContextProvider)
        {
            this.binQueryPipeline = binQueryPipeline;
            this.masterConfig = configFactory.GetMasterConfig();
            this.laneContextProvider = laneContextProvider;
        }

        /// <summary>
        /// Handles the HTTP GET request to return BIN details
        /// </summary>
        /// <param name="apiRequest">The BIN query API request.</param>
        public async Task<object> Get(BinQueryRequest apiRequest)
        {            
            // Built before the logging context so that context can be given both the request and
            // the response.
            var apiResponse = new BinQueryResponse(masterConfig, Request, laneContextProvider, apiRequest);
            using (var loggingContext = new LoggingContext(apiRequest, apiResponse))
            {
                Log.Trace(LogMessages.BuildingPipelineRequest, apiRequest);
                // Combines the request's LaneId with the master config; the result is handed to
                // ConvertTo to build the DTO.
                var laneConfiguration = new TriPos.Pipeline.Common.LaneConfiguration(apiRequest.LaneId, masterConfig);
                BinQueryRequestDto binqueryRequestDto = apiRequest.ConvertTo<BinQueryRequestDto>(laneConfiguration);
                // Set explicitly because the request property is spelled InokeManualEntry while
                // the DTO property is InvokeManualEntry.
                binqueryRequestDto.InvokeManualEntry = apiRequest.InokeManualEntry;
                // Null or empty leaves the DTO value as the conversion set it. Any other text must
                // parse with bool.TryParse, e.g. "yes" throws a validation error. The raw string,
                // not the parsed bool, is what gets forwarded.
                if (!string.IsNullOrEmpty(apiRequest.IsCscSupported))
                {
                    if (!bool.TryParse(apiRequest.IsCscSupported, out _))
                    {
                        throw new RequestValidationException(ExceptionMessages.InvalidValueIsCscSupported);
                    }
                    binqueryRequestDto.IsCscSupported = apiRequest.IsCscSupported;
                }
                // Header credentials are parsed onto the DTO here, after its other fields are set
                // and before the pipeline sees it.
                ParseHttpHeaderCredentialsAndValidate(binqueryRequestDto, false);

                Log.Trace(LogMessages.CallingProcessRequestOnPipeline, apiRequest);
                BinQueryResponseDto result = await binQueryPipeline.ProcessRequestAsync(binqueryRequestDto);

                Log.Trace(LogMessages.PopulatingAPIResponse, apiRequest);
                // A null pipeline result is reported as CardNotFoundException instead of returning
                // a response holding only its constructor values.
                if (result == null)
                {
                    throw new CardNotFoundException("Card was not found in the BIN table");
                }

                apiResponse.PopulateWith(result);
            }
            // Returned after the using block has disposed the logging context.
            return apiResponse;
        }
    }
}
