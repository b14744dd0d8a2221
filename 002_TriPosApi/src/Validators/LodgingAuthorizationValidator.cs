/*
 * Extends the inherited lodging rules for authorizations with one check: PrestigiousPropertyCode
 * must pass ValidatorHelper.BeValidEnum for the LodgingPrestigiousPropertyCode enum.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class LodgingAuthorizationValidator : LodgingValidator<LodgingAuthorization>
    {
        public LodgingAuthorizationValidator()
        {
            // Stops each rule chain at its first failure, so a chain reports at most one message.
            CascadeMode = CascadeMode.StopOnFirstFailure;

            When(lodging => lodging != null,
                () => RuleFor(lodging => lodging.PrestigiousPropertyCode)
                .Must(ValidatorHelper.BeValidEnum<LodgingPrestigiousPropertyCode>)
                .WithMessage($"{nameof(LodgingAuthorization.PrestigiousPropertyCode)} must be a valid value if present (NonParticipant, etc.)"));
        }
    }
}
