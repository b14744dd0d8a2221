/*
 * Validates a display request's lane: LaneId must be non-empty and must name a lane present in the
 * injected MasterConfig.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;

namespace TriPos.Api.Validators
{
    public class DisplayRequestValidator : AbstractValidator<DisplayRequest>
    {
        public DisplayRequestValidator(MasterConfig masterConfig)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(request => request.LaneId).NotEmpty().WithMessage("laneId cannot be null or 0");
            // This is a separate rule, so the config lookup also runs when LaneId is empty.
            RuleFor(request => request.LaneId).Must(laneId => masterConfig.Lanes.LaneExists(laneId)).WithMessage("laneId not found in triPOS.config");
        }
    }
}
