/*
 * Checks the gift card program on a gift request. Loyalty requests must supply one, and any
 * supplied value must be a positive whole number that names a defined GiftCardProgram member.
 */
using ServiceStack.FluentValidation;
using System;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
    class GiftRequestValidator : AbstractValidator<GiftTransactionRequest>
    {
        public GiftRequestValidator(IConfigFactory configFactory)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            When(request => request.GiftProgramType == GiftProgramTypes.loyalty, () =>
            {
                RuleFor(request => request.GiftCardProgram)
                .Must(val => !string.IsNullOrWhiteSpace(val))
                .WithMessage(ExceptionMessages.InvalidValueGiftCardProgramLoyalty);
            });

            When(request => !string.IsNullOrWhiteSpace(request.GiftCardProgram), () =>
            {
                // The pattern admits optional leading zeros followed by a nonzero digit and then
                // any digits, so "007" passes and is parsed as 7, while "0" and "-3" fail. The
                // cascade stops before Int32.Parse runs when the pattern fails.
                RuleFor(request => request.GiftCardProgram)
                .Matches("^(0*[1-9][0-9]*)$")
                .WithMessage(ExceptionMessages.InvalidValueGiftCardProgram)
                .Must(val => Enum.IsDefined(typeof(GiftCardProgram), Int32.Parse(val)))
                .WithMessage(ExceptionMessages.InvalidValueGiftCardProgram);
            });
        }
    }
}
