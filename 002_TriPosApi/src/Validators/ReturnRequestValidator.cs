/*
 * Validates a return request with the same lodging, auto-rental, gift-card program and fleet rules
 * as the refund validator, but without its amount and token-type checks. The constructor registers
 * all rules once. The two private helpers add complementary market-code blocks, so each section
 * gets either its market's validator or the validator for other markets.
 */
using System;
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
  internal class ReturnRequestValidator : AbstractValidator<ReturnRequest>
  {
    public ReturnRequestValidator(IConfigFactory configFactory)
    {
      // Stopping at the first failure within a rule keeps int.Parse below from seeing text that
      // failed the digits pattern.
      CascadeMode = CascadeMode.StopOnFirstFailure;
      SetLodgingValidator();
      SetAutoRentalValidator();
      // For SVDirect gift programs a blank program number is an error, and the next block then
      // checks its form.
      When(request => request.GiftProgramType == GiftProgramTypes.SVDirect, () =>
      {
        RuleFor(request => request.GiftCardProgram).Must(val => !string.IsNullOrWhiteSpace(val)).WithMessage(ExceptionMessages.InvalidValueGiftCardProgramLoyalty);
      });

      When(request => !string.IsNullOrWhiteSpace(request.GiftCardProgram), () =>
          {
            RuleFor(request => request.GiftCardProgram).Matches("^(0*[1-9][0-9]*)$").WithMessage(ExceptionMessages.InvalidValueGiftCardProgram).Must(val => Enum.IsDefined(typeof(GiftCardProgram), int.Parse(val))).WithMessage(ExceptionMessages.InvalidValueGiftCardProgram);
          }
        );
      RuleFor(request => request.Fleet).SetValidator(new FleetValidator(configFactory));
    }

    private void SetLodgingValidator()
    {
      When(request => request.Configuration.MarketCode != MarketCode.HotelLodging, () =>
      {
        RuleFor(request => request.Lodging).SetValidator(new NonHotelLodgingValidator<LodgingAuthorization>());
      });

      When(request => request.Configuration.MarketCode == MarketCode.HotelLodging, () =>
      {
        RuleFor(request => request.Lodging).SetValidator(new LodgingAuthorizationValidator());
      });
    }

    private void SetAutoRentalValidator()
    {
      When(request => request.Configuration.MarketCode != MarketCode.AutoRental, () =>
      {
        RuleFor(request => request.AutoRental).SetValidator(new NonAutoRentalBasicValidator<AutoRentalBasic>());
      });

      When(request => request.Configuration.MarketCode == MarketCode.AutoRental, () =>
      {
        // A null block would skip the child validator on the next line, so this rule makes the
        // block mandatory.
        RuleFor(request => request.AutoRental).NotNull().WithMessage("Duration is required and must be between 1 and 99 if MarketCode is set to AutoRental");
        RuleFor(request => request.AutoRental).SetValidator(new AutoRentalBasicValidator<AutoRentalBasic>());
      });
    }
  }
}
