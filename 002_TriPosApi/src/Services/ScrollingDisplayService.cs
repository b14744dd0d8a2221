/*
 * Handles scrolling display POST requests. It validates the request, converts it to a DTO and
 * awaits the display pipeline. The pipeline's result is discarded, so the response is returned as
 * it was built from the HTTP request. There is no try/catch, so validation exceptions and pipeline
 * exceptions both leave the method.
 */
using ServiceStack.FluentValidation;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class ScrollingDisplayService : TriPosService
    {
        private readonly IProcessRequest<ScrollingDisplayRequestDto, ScrollingDisplayResponseDto> scrollingDisplayPipeline;

        /// <summary>
        /// A private getter-only property, set once in the constructor.
        /// </summary>
        private IValidationProvider ValidationProvider { get; }

        public ScrollingDisplayService(IProcessRequest<ScrollingDisplayRequestDto, ScrollingDisplayResponseDto> scrollingDisplayPipeline,
            IValidationProvider validationProvider)
        {
            // A fixed string is passed here instead of nameof, so the name given in the exception
            // stays the same if the parameter is renamed.
            scrollingDisplayPipeline.ThrowIfArgIsNull("ScrollingDisplayPipeline");
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));
            this.scrollingDisplayPipeline = scrollingDisplayPipeline;
            ValidationProvider = validationProvider;
        }

        /// <summary>
        /// Accepts Post data for scrolling display messages and processes the request.
        /// </summary>
        /// <param name="request">Post data to be processed</param>
        /// <returns>Response from transaction</returns>
        public async Task<object> Post(ScrollingDisplayRequest request)
        {
            var apiResponse = new ScrollingDisplayResponse(Request);
            using (new LoggingContext(request, apiResponse))
            {
                var validationResult = ValidationProvider.Validate(request);
                if (!validationResult.IsValid)
                {
                    // Messages are joined with commas, so failures "A" and "B" become "A,B".
                    throw new RequestValidationException(string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)));
                }

                Log.Trace(LogMessages.BuildingPipelineRequest, request);
                // The await still surfaces any pipeline exception, even though the returned result
                // is ignored.
                await scrollingDisplayPipeline.ProcessRequestAsync(request.ToDto());
            }

            return apiResponse;
        }
    }
}
