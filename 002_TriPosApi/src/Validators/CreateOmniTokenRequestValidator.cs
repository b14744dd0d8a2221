using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// The validator TokenService.Post(CreateOmniTokenRequest) resolves: a lane is required, the vault id is optional.
    /// </summary>
    public class CreateOmniTokenRequestValidator : AbstractValidator<CreateOmniTokenRequest>
    {
        public CreateOmniTokenRequestValidator()
        {
            RuleFor(request => request.LaneId)
                .Must(laneId => laneId > 0)
                .WithMessage("A valid laneId was not specified");
        }
    }
}
