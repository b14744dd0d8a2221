/*
 * Validates a token authorization: a positive LaneId, the token transaction interface rules,
 * healthcare data, an optional estimated amount indicator, and auto rental data whose required
 * shape depends on the configured market code.
 */
using ServiceStack.FluentValidation;
using System.Text.RegularExpressions;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    public class TokenAuthorizationRequestValidator : CompositeValidator<TokenAuthorizationRequest>
    {
        public TokenAuthorizationRequestValidator(IConfigFactory configFactory)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(request => request.LaneId).Must(laneId => laneId > 0).WithMessage(ExceptionMessages.LaneIdRequired);
            RegisterInterfaceValidator<ITokenTransactionRequest>(new TokenTransactionRequestInterfaceValidator());
            // The healthcare child validator receives the config factory passed to this
            // constructor.
            RuleFor(request => request.Healthcare).SetValidator(new HealthcareValidator(configFactory));
            When(request => request.EstimatedAmountIndicator != null,
                    () => RuleFor(request => request.EstimatedAmountIndicator)
                    .Must(x => Regex.IsMatch(x, "^[0-2]$"))
                    .WithMessage(ExceptionMessages.EstimatedAmoutIndicatorRequired));
            SetAutoRentalValidator();
        }

        private void SetAutoRentalValidator()
        {
            // The two conditions are mutually exclusive: other market codes must send no
            // AutoRental block, while AutoRental requires one.
            When(request => request.Configuration.MarketCode != MarketCode.AutoRental,
                    () => RuleFor(request => request.AutoRental).SetValidator(new NonAutoRentalBasicValidator<AutoRentalBasic>()));
            When(request => request.Configuration.MarketCode == MarketCode.AutoRental,
                    () =>
                    {
                        // This check comes first, so a missing block yields the duration message;
                        // a present block then has its Duration range checked.
                        RuleFor(request => request.AutoRental)
                            .NotNull().WithMessage("Duration is required and must be between 1 and 99 if MarketCode is set to AutoRental");
                        RuleFor(request => request.AutoRental)
                            .SetValidator(new AutoRentalBasicValidator<AutoRentalBasic>());
                    });
        }
    }
}
