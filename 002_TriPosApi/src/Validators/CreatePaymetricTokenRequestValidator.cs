/*
 * Validates a Paymetric token creation request: LaneId must be positive and VaultId must contain a
 * non-whitespace character, so a zero or negative lane and an empty or blank vault id each fail.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class CreatePaymetricTokenRequestValidator : AbstractValidator<CreatePaymetricTokenRequest>
    {
        public CreatePaymetricTokenRequestValidator()
        {
            RuleFor(request => request.LaneId)
                .Must(laneId => laneId > 0)
                .WithMessage("A valid laneId was not specified");

            RuleFor(request => request.VaultId)
                .Must(vaultId => !string.IsNullOrWhiteSpace(vaultId))
                .WithMessage("A vaultId was not specified");
        }
    }
}
