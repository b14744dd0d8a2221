using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// The validator CancelService asks the validation provider for: the lane must be given and configured.
    /// </summary>
    public class CancelTransactionRequestValidator : AbstractValidator<CancelTransactionRequest>
    {
        public CancelTransactionRequestValidator(MasterConfig masterConfig)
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
