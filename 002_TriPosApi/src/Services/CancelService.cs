/*
 * Handles a cancel POST. The request is validated first, then mapped to a pipeline DTO and run
 * through the cancel pipeline, and the pipeline's ResetRequestedOnDevice flag is copied onto the
 * response. All three dependencies are null-checked in the constructor, so a missing one fails at
 * construction rather than on the first request. Validation errors are raised before any response
 * or logging context is created.
 */
using System.Linq;
using System.Threading.Tasks;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Api.Services
{
    [HeaderValidation]
    public class CancelService : TriPosService
    {
        private readonly IProcessRequest<CancelTransactionRequestDto, CancelTransactionResponseDto> _cancelPipeline;
        private readonly IValidationProvider _validationProvider;
        private readonly ITriPOSMapper _triPosMapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelService"/> class.
        /// </summary>
        /// <param name="cancelPipeline">The cancel pipeline.</param>
        public CancelService(
            IProcessRequest<CancelTransactionRequestDto, CancelTransactionResponseDto> cancelPipeline,
            IValidationProvider validationProvider,
            ITriPOSMapper triPosMapper)
        {
            // The pipeline's null check reports the name "CancelProcess" rather than the parameter
            // name.
            cancelPipeline.ThrowIfArgIsNull("CancelProcess");
            triPosMapper.ThrowIfArgIsNull(nameof(triPosMapper));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));

            _cancelPipeline = cancelPipeline;
            _validationProvider = validationProvider;
            _triPosMapper = triPosMapper;
        }

        /// <summary>
        /// Handle a cancel request
        /// </summary>
        /// <param name="request">The request body</param>
        public async Task<object> Post(CancelTransactionRequest request)
        {
            var disableCollectSignatureValidation = _validationProvider.Validate(request);

            if (!disableCollectSignatureValidation.IsValid)
            {
                // Every error message is joined with ", ", so two failures "A" and "B" give "A,
                // B".
                throw new RequestValidationException(string.Join(", ", disableCollectSignatureValidation.Errors.Select(e => e.ErrorMessage)));
            }

            var response = new CancelTransactionResponse(this.Request); //Base Class Constructor which populates common properties
            using (var loggingContext = new LoggingContext(request, response))
            {
                Log.Trace(LogMessages.BuildingPipelineRequest, request);

                var cancelTransactionRequest = _triPosMapper.Map<CancelTransactionRequest, CancelTransactionRequestDto>(request);

                var cancelPipelineResponse = await _cancelPipeline.ProcessRequestAsync(cancelTransactionRequest).ConfigureAwait(false);

                // A null pipeline result still gives a normal response, with
                // ResetRequestedOnDevice left at its default.
                if (cancelPipelineResponse != null)
                {
                    response.ResetRequestedOnDevice = cancelPipelineResponse.ResetRequestedOnDevice;
                }
                return response;
            }
        }
    }
}
