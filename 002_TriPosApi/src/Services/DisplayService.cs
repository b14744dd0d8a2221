/*
 * Accepts a request to show text on the lane's line display, validates it, maps it to a pipeline
 * DTO and awaits the display pipeline. A null Text is turned into an empty string before
 * validation and mapping run. A failed validation throws RequestValidationException before any
 * mapping or pipeline call. No try/catch is used, so pipeline exceptions reach the caller. The
 * response is created from the current HTTP Request and returned without any data from the
 * pipeline.
 */
using System.Linq;
using System.Threading.Tasks;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class DisplayService : TriPosService
    {
        /// <summary>
        /// Pipeline that performs the display. Its response DTO is never read;
        /// ProcessDisplayRequest only awaits its completion.
        /// </summary>
        private readonly IProcessRequest<DisplayRequestDto, DisplayResponseDto> _displayPipeline;
        private readonly ITriPOSMapper _triPosMapper;

        /// <summary>
        /// Unlike the readonly fields, this is a public settable property. The constructor sets it,
        /// and Post reads it on each call.
        /// </summary>
        public IValidationProvider ValidationProvider { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayService"/> class.
        /// </summary>
        /// <param name="DisplayPipeline">The display pipeline.</param>
        /// <param name="triPosMapper">The mapper.</param>
        /// <param name="validationProvider">The validation provider.</param>
        public DisplayService(IProcessRequest<DisplayRequestDto, DisplayResponseDto> DisplayPipeline,
                              ITriPOSMapper triPosMapper,
                              IValidationProvider validationProvider)
        {
            // Each dependency is checked before any field is assigned.
            DisplayPipeline.ThrowIfArgIsNull(nameof(DisplayPipeline));
            triPosMapper.ThrowIfArgIsNull(nameof(triPosMapper));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));
            _displayPipeline = DisplayPipeline;
            _triPosMapper = triPosMapper;
            ValidationProvider = validationProvider;
        }

        /// <summary>
        /// Displays the supplied text to the line-display of the current POS.
        /// </summary>
        /// <param name="apiDisplayRequest">The API display request.</param>
        /// <returns>The API display response</returns>
        public async Task<object> Post(DisplayRequest apiDisplayRequest)
        {

            // Created before the logging context so that both the request and the response can be
            // handed to it.
            var apiResponse = new DisplayResponse(Request);
            // Defaulting here means the validator and the mapper both see "" rather than null. A
            // request with no Text therefore clears the display instead of failing on a null
            // value.
            apiDisplayRequest.Text = apiDisplayRequest.Text ?? string.Empty;

            // Validation and the pipeline call both run inside this scope. The context is disposed
            // only after the awaited pipeline completes or throws.
            using (new LoggingContext(apiDisplayRequest, apiResponse))
            {                
                var validationResult = this.ValidationProvider.Validate(apiDisplayRequest);
                if (!validationResult.IsValid)
                {
                    // Every validation message is joined with a comma and no space. Two errors "A"
                    // and "B" give the exception message "A,B".
                    throw new RequestValidationException(string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
                }

                Log.Trace(LogMessages.BuildingPipelineRequest, apiDisplayRequest);
                // The awaited task surfaces any pipeline exception here. ConfigureAwait(false)
                // lets the continuation run without the captured context.
                await ProcessDisplayRequest(apiDisplayRequest).ConfigureAwait(false);
            }
            return apiResponse;
        }

        /// <summary>
        /// Processes the display request.
        /// </summary>
        /// <param name="request">The request</param>
        /// <returns>The pipeline task</returns>
        private Task ProcessDisplayRequest(DisplayRequest request)
        {
            // The task is returned without an await, so Post's await is where any failure from the
            // pipeline is observed.
            var dto = _triPosMapper.Map<DisplayRequest, DisplayRequestDto>(request);
            return _displayPipeline.ProcessRequestAsync(dto);
        }
    }
}
