/*
 * Validates a refund request with FluentValidation rules registered in the constructor. It covers
 * lodging and auto-rental data by market code, a required non-negative amount, an optional token
 * type, gift-card program checks and the fleet block. Each When block adds its rules only if its
 * predicate holds for the request, and paired blocks with opposite market-code tests make exactly
 * one child validator apply to each section.
 */
using System;
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Resources;

namespace TriPos.Api.Validators
{
  public class RefundRequestValidator : AbstractValidator<RefundRequest>
  {
    public RefundRequestValidator(IConfigFactory configFactory)
    {
      // Within each rule, validation stops at the first failing check, so the int.Parse after the
      // digits pattern below only runs on text that matched it.
      CascadeMode = CascadeMode.StopOnFirstFailure;

      SetLodgingValidator();
      SetAutoRentalValidator();
      // This checks the whole request rather than the property, so the error carries the given
      // name. The parse rule below is skipped when the amount is missing, which leaves a single
      // message.
      RuleFor(request => request).WithName("AuthorizationRequestTransactionAmountException").Must(val => val.TransactionAmount != null).WithMessage(ExceptionMessages.MissingTransactionAmount);

      When(request => request.TransactionAmount != null, () =>
      {
        // decimal.TryParse uses the current culture and rejects text that is not a number; zero
        // passes, negatives fail.
        RuleFor(request => request.TransactionAmount).Must(x => decimal.TryParse(x, out decimal amount) && amount >= 0).WithMessage(ExceptionMessages.TransactionAmountRequired);
      });

      When(request => !string.IsNullOrWhiteSpace(request.GetTokenType), () =>
      {
        // Any non-blank value other than the token type's name is rejected, compared ignoring case
        // under the current culture.
        RuleFor(request => request.GetTokenType).Must(val => val.Equals(TransactionTokenType.OmniToken.ToString(), StringComparison.CurrentCultureIgnoreCase)).WithMessage("Invalid value for 'GetToken'. Please see the API documentation for possible value(s).");
      });

      When(request => request.GiftProgramType == GiftProgramTypes.SVDirect, () =>
      {
        RuleFor(request => request.GiftCardProgram).Must(val => !string.IsNullOrWhiteSpace(val)).WithMessage(ExceptionMessages.InvalidValueGiftCardProgramLoyalty);
      });

      When(request => !string.IsNullOrWhiteSpace(request.GiftCardProgram), () =>
        {
          // The pattern requires a positive integer and allows leading zeros: "007" passes and
          // parses to 7, which must be a defined program value, while "0" fails the pattern.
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
        // Child validators are not run on a null property, so this NotNull is what makes the
        // auto-rental block required for that market.
        RuleFor(request => request.AutoRental).NotNull().WithMessage("Duration is required and must be between 1 and 99 if MarketCode is set to AutoRental");
        RuleFor(request => request.AutoRental).SetValidator(new AutoRentalBasicValidator<AutoRentalBasic>());
      });
    }
  }
}
