/*
 * Validates server configuration updates whose values arrive as strings. ListeningPort is required
 * and must be a port from 1 to 65535. UseHttps is checked as a boolean and
 * ClientPinPadListeningPort as a port, each only when non-empty. The private helpers do the
 * parsing behind each Must rule.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class UpdateServerConfigurationRequestValidator : AbstractValidator<UpdateServerConfigurationRequest>
    {
        public UpdateServerConfigurationRequestValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.ListeningPort)
                .NotEmpty()
                .WithMessage("Listening Port not specified");

            // This is a separate rule from NotEmpty, so an empty port fails both and both messages
            // are returned.
            RuleFor(request => request.ListeningPort)
                .Must(BeValidPortNumber)
                .WithMessage("Listening Port Number must be within 1 and 65535");

            When(request => !string.IsNullOrEmpty(request.UseHttps), () =>
                {
                    RuleFor(request => request.UseHttps)
                        .Must(BeValidBoolean)
                        .WithMessage("The useHttps parameter must be 'true' or 'false', case insensitive, ignores leading and trailing whitespace.");
                });

            
            When(request => !string.IsNullOrEmpty(request.ClientPinPadListeningPort), () =>
            {
                RuleFor(request => request.ClientPinPadListeningPort)
                    .Must(BeValidPortNumber)
                    .WithMessage("Client Pin Pad Listening Port Number must be within 1 and 65535");
            });
        }

        private bool BeValidPortNumber(string providedPortNumber)
        {
            // int.TryParse allows surrounding whitespace and rejects overflow, so " 8080 " passes
            // while "0", "65536" and "99999999999" fail.
            if (!int.TryParse(providedPortNumber, out int intPortNumber))
            {
                return false;
            }

            return intPortNumber > 0 && intPortNumber <= 65535;
        }

        private bool BeValidBoolean(string providedValue)
        {
            // bool.TryParse ignores case and surrounding whitespace, matching the message, so "1"
            // and "yes" fail. The parsed value is discarded.
            return bool.TryParse(providedValue, out var isValidBoolean);
        }
    }
}
