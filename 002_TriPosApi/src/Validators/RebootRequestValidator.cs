/*
 * Validates a lane reboot request: the lane id must be non-empty and must be found among the
 * configured lanes. The two checks are separate rules, so both can report.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;

namespace TriPos.Api.Validators
{
    public class RebootRequestValidator : AbstractValidator<RebootLaneRequest>
    {
        public RebootRequestValidator(MasterConfig masterConfig)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.LaneId)
            .NotEmpty()
            .WithMessage("laneId cannot be null or 0");

            RuleFor(request => request.LaneId)
                .Must(laneId => masterConfig.Lanes.LaneExists(laneId))
                .WithMessage("laneId not found in triPOS.config");
        }
    }
}
