/*
 * Answers an input GET by validating the API request, mapping it to the pipeline's input DTO,
 * running the input pipeline and copying its result onto the API response. The whole sequence runs
 * inside a logging context tied to the request and response. Nothing here catches exceptions, so
 * validation, mapping and pipeline failures all propagate to the caller.
 */
namespace TriPos.Api.Services
{
    #region Using Directives

    using System.Linq;
    using System.Threading.Tasks;
    using TriPos.Api.Common;
    using TriPos.Api.Exceptions;
    using TriPos.Api.ServiceModels;
    using TriPos.Api.Validators;
    using TriPos.Pipeline.Processes.Transactions.Processes;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Mapper;
    using TriPos.Shared.Models;
    using TriPos.Shared.Requests;
    using TriPos.Shared.Resources;

    #endregion Using Directives

    /// <summary>
    /// Input Service.
    /// </summary>
    [HeaderValidation]
    public class InputService : TriPosService
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InputService" /> class.
        /// </summary>
        /// <param name="inputPipeline">The input pipeline.</param>
        /// <param name="triPosMapper">TriPOS Mapper.</param>
        /// <param name="validationProvider">Validation Provider.</param>
        public InputService(IProcessRequest<InputRequestDto, InputResponseDto> inputPipeline, ITriPOSMapper triPosMapper, IValidationProvider validationProvider)
        {
            inputPipeline.ThrowIfArgIsNull(nameof(inputPipeline));
            triPosMapper.ThrowIfArgIsNull(nameof(triPosMapper));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));

            _inputPipeline = inputPipeline;
            _triPosMapper = triPosMapper;
            this.ValidationProvider = validationProvider;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// This property is public and settable, so it can be swapped after construction. Get
        /// validates with whatever instance is set at call time.
        /// </summary>
        public IValidationProvider ValidationProvider { get; set; }

        #endregion Properties

        private readonly IProcessRequest<InputRequestDto, InputResponseDto> _inputPipeline;
        private readonly ITriPOSMapper _triPosMapper;

        #region Public Methods

        /// <summary>
        /// Processes a request to collect input.
        /// </summary>
        /// <param name="apiInputRequest">The request.</param>
        /// <returns>The response to the input request.</returns>
        /// <exception cref="RequestValidationException">Invalid Request</exception>
        public async Task<object> Get(InputRequest apiInputRequest)
        {
            // The response is created first so the logging context below can be opened with both
            // the request and the response.
            var apiResponse = new InputResponse(this.Request);

            using (new LoggingContext(apiInputRequest, apiResponse))
            {
                // Validate request coming from service.
                var result = this.ValidationProvider.Validate(apiInputRequest);

                if (!result.IsValid)
                {
                    // Error messages are joined with a bare comma, so two errors A and B give
                    // "A,B".
                    var message = string.Join(",", result.Errors.Select(e => e.ErrorMessage));
                    throw new RequestValidationException(message);
                }

                Log.Trace(LogMessages.BuildingPipelineRequest, apiInputRequest);

                // The helper fills apiResponse in place, which is why the same object is returned
                // after the await.
                await this.ProcessInputRequestAsync(apiInputRequest, apiResponse).ConfigureAwait(false);
            }

            return apiResponse;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Maps the API request to InputRequestDto, awaits the pipeline, then copies the pipeline
        /// response onto the caller's apiResponse via PopulateUsing. It returns nothing itself.
        /// </summary>
        private async Task ProcessInputRequestAsync(InputRequest request, InputResponse apiResponse)
        {
            var inputRequest = this._triPosMapper.Map<InputRequest, InputRequestDto>(request);

            // Process the request via the pipeline
            var response = await this._inputPipeline.ProcessRequestAsync(inputRequest).ConfigureAwait(false);

            apiResponse.PopulateUsing(response);
        }

        #endregion Private Methods
    }
}
