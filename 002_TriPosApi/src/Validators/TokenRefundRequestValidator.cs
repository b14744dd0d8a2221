/*
 * Validates a token refund with only a positive LaneId and the token transaction interface rules;
 * unlike the authorization validator, it applies no healthcare, indicator or auto rental checks.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    public class TokenRefundRequestValidator : CompositeValidator<TokenRefundRequest>
    {
        public TokenRefundRequestValidator(IConfigFactory configFactory)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(request => request.LaneId).Must(laneId => laneId > 0).WithMessage(ExceptionMessages.LaneIdRequired);
            RegisterInterfaceValidator<ITokenTransactionRequest>(new TokenTransactionRequestInterfaceValidator());
        }
    }
}
