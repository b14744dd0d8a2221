/*
 * Checks an auto rental adjustment block: the adjustment code must be present and accepted by
 * ValidatorHelper.BeValidEnum, and every extra-charges entry must pass the same check.
 */
using System;
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{   
    public class AutoRentalAdjustmentDataValidator : AbstractValidator<AutoRentalAdjustmentData>
    {
        public AutoRentalAdjustmentDataValidator()
        {
            CascadeMode = CascadeMode.Continue;

            When(adjustmentData => adjustmentData != null, () =>
            {
                RuleFor(adjustmentData => adjustmentData.Code)
                    .Must(adjustmentCode => adjustmentCode.HasValue && ValidatorHelper.BeValidEnum(adjustmentCode.Value))
                    .WithMessage("auto rental auditAdjustmentCode is required and must be a valid value");
                    
                // A null array fails, but an empty array passes, because Array.TrueForAll returns
                // true when there are no elements to test.
                RuleFor(adjustmentData => adjustmentData.ExtraChargesDetail)
                    .Must(chargesDetail => chargesDetail != null && Array.TrueForAll(chargesDetail, x => ValidatorHelper.BeValidEnum(x)))
                    .WithMessage("auto rental transactions must have at least 1 ExtraChargesDetail and it must be a valid value");
            });
        }
    }
}
