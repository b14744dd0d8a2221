using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// Used only when the market is AutoRental: the duration rule of the basic validator plus the
    /// pickup, return and adjustment data rules. A null object skips all of them.
    /// </summary>
    public class AutoRentalValidator<T> : AutoRentalBasicValidator<T> where T : AutoRental
    {
        public AutoRentalValidator()
        {
            When(autoRental => autoRental != null, () =>
            {
                RuleFor(autoRental => autoRental.PickupData).SetValidator(new AutoRentalPickupDataValidator());
                RuleFor(autoRental => autoRental.ReturnData).SetValidator(new AutoRentalReturnDataValidator());
                RuleFor(autoRental => autoRental.AdjustmentData).SetValidator(new AutoRentalAdjustmentDataValidator());
            });
        }
    }
}
