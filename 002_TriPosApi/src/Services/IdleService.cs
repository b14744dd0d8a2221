/*
 * Handles an idle POST by validating the API request, mapping it to the pipeline's request type
 * and running the idle pipeline inside a logging context. Validation failures are thrown to the
 * caller. Any failure from mapping or the pipeline is caught and recorded on the returned response
 * instead. The mapper, pipeline and validator are injected once and shared by every call on the
 * instance.
 */
namespace TriPos.Api.Services
{
    #region Using Directives

    using System;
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
    using TriPos.Shared.Requests;
    using TriPos.Shared.Resources;

    #endregion

    /// <summary>
    /// Idle service.
    /// </summary>
    [HeaderValidation]
    public class IdleService : TriPosService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdleService" /> class.
        /// </summary>
        /// <param name="idlePipeline">The idle pipeline.</param>
        /// <exception cref="System.ArgumentNullException">Idle pipeline should not be null.</exception>
        public IdleService(IProcessRequest<IdleRequestDto, IdleResponseDto> idlePipeline, ITriPOSMapper triPosMapper, IValidationProvider validationProvider)
        {
            // Each injected dependency goes through ThrowIfArgIsNull before it is stored, so Post
            // can use the fields without null checks.
            idlePipeline.ThrowIfArgIsNull("idleProcess");
            triPosMapper.ThrowIfArgIsNull(nameof(triPosMapper));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));

            _triPosMapper = triPosMapper;
            _idlePipeline = idlePipeline;
            _validationProvider = validationProvider;
        }

        private readonly IValidationProvider _validationProvider;
        private readonly IProcessRequest<IdleRequestDto, IdleResponseDto> _idlePipeline;
        private readonly ITriPOSMapper _triPosMapper;

        /// <summary>
        /// Posts the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>The response from the idle request.</returns>
        public async Task<object> Post(IdleRequest request)
        {
            var validationResult = _validationProvider.Validate(request);

            // Validation runs before the try block, so a RequestValidationException leaves Post
            // uncaught rather than becoming an error on the response.
            if (!validationResult.IsValid)
            {
                var message = string.Join(", ", validationResult.Errors.Select(e => e.ErrorMessage));
                throw new RequestValidationException(message);
            }

            // The response is built from the current ServiceStack request before the pipeline
            // runs, so the catch below has a response to attach errors to.
            IdleResponse response = new IdleResponse(this.Request);

            try
            {
                using (new LoggingContext(request, response))
                {
                    Log.Trace(LogMessages.BuildingPipelineRequest, request);

                    var pipelineRequest = _triPosMapper.Map<IdleRequest, IdleRequestDto>(request);

                    await _idlePipeline.ProcessRequestAsync(pipelineRequest).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                // An AggregateException gets a fixed offline message and the code Timeout, while
                // every other exception is added as it is. Either way the response is still
                // returned.
                if (exception is AggregateException)
                {
                    response.AddError(exception, "Device is offline. Please check connection and try again.", "Timeout");
                }
                else
                {
                    response.AddError(exception);
                }
            }

            return response;
        }
    }
}
