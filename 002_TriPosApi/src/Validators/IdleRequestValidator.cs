/*
 * Validates an IdleRequest's lane. LaneId must be non-empty and must be known to the configured
 * lanes through LaneExists.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;

namespace TriPos.Api.Validators
{
    public class IdleRequestValidator : AbstractValidator<IdleRequest>
    {
        public IdleRequestValidator(MasterConfig masterConfig)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.LaneId)
                .NotEmpty()
                .WithMessage("laneId cannot be null or 0");

            // This is its own rule, not chained after NotEmpty, so the stop-on-first-failure
            // cascade does not prevent it from running.
            RuleFor(request => request.LaneId)
                .Must(laneId => masterConfig.Lanes.LaneExists(laneId))
                .WithMessage("laneId not found in triPOS.config");
        }
    }
}
