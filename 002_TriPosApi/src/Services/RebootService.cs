/*
 * Handles a lane reboot POST. The request is validated, copied field by field into a reboot DTO
 * and passed to the reboot pipeline, whose result is not read; the response is built from the HTTP
 * request alone. Validation failure and a PinPadNotFoundException from the pipeline both become
 * API errors, and a nonzero lane id is then reported as a lane-not-found error. Dependencies are
 * null-checked in the constructor, so a missing one fails at construction.
 */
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
    /// <summary>
    /// This service serves to reset a lane/terminal request
    /// </summary>
    [HeaderValidation]
    public class RebootService : TriPosService
    {
        private readonly IProcessRequest<RebootRequestDto, RebootResponseDto> rebootPipeline;
        private readonly IValidationProvider validationProvider;
        private readonly ITriPOSMapper triPosMapper;

        public RebootService(
           IProcessRequest<RebootRequestDto, RebootResponseDto> rebootPipeline,
           ITriPOSMapper triPosMapper,
           IValidationProvider validationProvider)
        {
            // The pipeline's null check reports the name "rebootProcess" rather than the parameter
            // name.
            rebootPipeline.ThrowIfArgIsNull("rebootProcess");
            triPosMapper.ThrowIfArgIsNull(nameof(triPosMapper));
            validationProvider.ThrowIfArgIsNull(nameof(validationProvider));

            this.triPosMapper = triPosMapper;
            this.rebootPipeline = rebootPipeline;
            this.validationProvider = validationProvider;
        }

        /// <summary>
        /// Handle a HTTP request for a reboot lane.
        /// </summary>
        /// <param name="request">The reboot lane request.</param>
        /// <returns>Response of the reboot operation.</returns>
        public async Task<RebootLaneResponse> Post(RebootLaneRequest request)
        {
            var validationResult = this.validationProvider.Validate(request);

            if (!validationResult.IsValid)
            {
                // A LaneId of 0 reports the first validation message. Any other failing LaneId,
                // e.g. 7, gives "Lane Id 7 not found." whichever rule failed.
                if (request.LaneId.Equals(0))
                {
                    throw new RequestValidationException(validationResult.Errors[0].ErrorMessage);
                }
                else
                {
                    throw new LaneIdNotFoundException($"Lane Id {request.LaneId} not found.");
                }
            }

            var response = new RebootLaneResponse(this.Request);
            using (var loggingContext = new LoggingContext(request, response))
            {
                Log.Trace(LogMessages.BuildingPipelineRequest, request);

                // The DTO is built by the private helper below, not by the injected mapper.
                var rebootRequest = MapRebootRequest(request);

                try
                {
                    // Call the pipeline to initiate the reboot.
                    await this.rebootPipeline.ProcessRequestAsync(rebootRequest);
                }
                catch (PinPadNotFoundException)
                {
                    // A missing pin pad is reported the same way as an unknown lane id, so callers
                    // see one not-found error for both cases.
                    throw new LaneIdNotFoundException($"Lane Id {request.LaneId} not found.");
                }
                // Reaching here means the pipeline call finished without throwing; no pipeline
                // data is added to the response.
                return response;
            }
        }

        /// <summary>
        /// Copies the lane, acceptor, account and request ids onto a new DTO; only these four
        /// fields are set.
        /// </summary>
        private RebootRequestDto MapRebootRequest(RebootLaneRequest rebootLaneRequest)
        {
            var request = new RebootRequestDto()
            {
                LaneId = rebootLaneRequest.LaneId,
                AcceptorId = rebootLaneRequest.AcceptorId,
                AccountId = rebootLaneRequest.AccountId,
                RequestId = rebootLaneRequest.RequestId
            };

            return request;
        }
    }
}
