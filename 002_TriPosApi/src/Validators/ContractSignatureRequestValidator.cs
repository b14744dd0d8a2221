/*
 * Validates a ContractSignatureRequest by requiring LaneId to be non-empty. On failure, the
 * reported message is just "laneId".
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class ContractSignatureRequestValidator : AbstractValidator<ContractSignatureRequest>
    {
        public ContractSignatureRequestValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.LaneId)
                .NotEmpty()
                .WithMessage("laneId");
        }
    }
}
