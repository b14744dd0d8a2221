/*
 * Validates a reversal request without configuration or market-code checks. EBT reversals must
 * name a supported EBT type, a non-blank token type must be the OmniToken name, and the gift-card
 * program rules match those of the refund and return validators.
 */
using System;
using ServiceStack;
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Common;
using PaymentType = TriPos.Api.ServiceModels.PaymentType;
using EbtTypeSelection = TriPos.Api.ServiceModels.EbtTypeSelection;
using ExceptionMessages = TriPos.Shared.Resources.ExceptionMessages;

namespace TriPos.Api.Validators
{
  public class ReversalRequestValidator : AbstractValidator<ReversalRequest>
  {
    public ReversalRequestValidator()
    {
      CascadeMode = CascadeMode.StopOnFirstFailure;
      
      When(req => req.PaymentType.Equals(PaymentType.Ebt), () =>
      {
        RuleFor(req => req.EbtType).NotNull().WithMessage(ExceptionMessages.MissingEbtTypeforReverseTransaction);
        // This is a separate rule, so it still runs when the NotNull check above fails.
        RuleFor(req=>req.EbtType).Must(x => ValidateEbtType(x.ToString())).WithMessage("Invalid EBT type. EBT type should be FoodStamp or Cashbenefit");
      });

      When(req => !string.IsNullOrWhiteSpace(req.GetTokenType), () =>
      {
        RuleFor(req=>req.GetTokenType).Must(val=>val.EqualsIgnoreCase(TransactionTokenType.OmniToken.ToString())).WithMessage("Invalid value for 'GetToken'. Please see the API documentation for possible value(s).");
      });

      When(req => req.GiftProgramType == GiftProgramTypes.SVDirect, () =>
      {
        RuleFor(req => req.GiftCardProgram).Must(val => !string.IsNullOrWhiteSpace(val)).WithMessage(ExceptionMessages.InvalidValueGiftCardProgramLoyalty);
      });

      When(req => !string.IsNullOrWhiteSpace(req.GiftCardProgram), () =>
        {
          // Leading zeros are allowed, so "012" is read as 12, while "0" and signed or non-digit
          // text fail the pattern and never reach int.Parse.
          RuleFor(req => req.GiftCardProgram).Matches("^(0*[1-9][0-9]*)$").WithMessage(ExceptionMessages.InvalidValueGiftCardProgram).Must(val => Enum.IsDefined(typeof(GiftCardProgram), int.Parse(val))).WithMessage(ExceptionMessages.InvalidValueGiftCardProgram);
        }
      );
    }

    /// <summary>
    /// Returns true for empty text, so a missing type is reported only by the NotNull rule.
    /// Otherwise the text must equal an enum member name exactly, so "foodstamp" fails.
    /// </summary>
    private bool ValidateEbtType(string EbtType)
    {
      if (string.IsNullOrEmpty(EbtType))
      {
        return true;
      }
      
      return (EbtType == EbtTypeSelection.FoodStamp.ToString() || EbtType == EbtTypeSelection.CashBenefit.ToString());
    }
  }
}
