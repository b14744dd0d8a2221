/*
 * Adds rules for a lodging completion to those inherited from LodgingValidator: a room amount that
 * is not negative, two date-format checks and several enum-valued fields. The base constructor
 * runs first, so its Duration rule is registered before these. Every rule here applies only when
 * the object is non-null, and each RuleFor chain reports its own error independently.
 */
using System.Linq;

using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// Represents a LodgingTransactionCompletion Validator
    /// </summary>
    public class LodgingTransactionCompletionValidator : LodgingValidator<LodgingTransactionCompletion>
    {
        /// <summary>
        /// Represents a LodgingTransactionCompletionValidator func
        /// </summary>
        public LodgingTransactionCompletionValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            // We will allow RoomAmount of 0 to be passed in
            When(
                lodging => lodging != null, () =>
                {
                    // Only negative values fail. For example, 0 passes here, while the inherited
                    // Duration rule rejects 0.
                    RuleFor(lodging => lodging.RoomAmount)
                        .Must(roomAmount => roomAmount >= 0)
                        .WithMessage("RoomAmount cannot be negative (but it can be 0)");

                    // Both dates are checked for format only, each through the shared
                    // BeValidDateFormat helper.
                    RuleFor(lodging => lodging.CheckInDate)
                        .Must(ValidatorHelper.BeValidDateFormat)
                        .WithMessage("CheckInDate is not in a supported date format (YYYY-mm-dd is supported)");

                    RuleFor(lodging => lodging.CheckOutDate)
                        .Must(ValidatorHelper.BeValidDateFormat)
                        .WithMessage("CheckOutDate is not in a supported date format (YYYY-mm-dd is supported)");

                    // Every element must satisfy BeValidEnum. All() returns true for an empty
                    // sequence, so an empty list passes this rule.
                    RuleFor(lodging => lodging.ExtraChargesDetail)
                        .Must(
                            chargesDetail =>
                                chargesDetail.All(ValidatorHelper.BeValidEnum))
                        .WithMessage("There must be at least 1 ExtraChargesDetail and it must be a valid value");

                    // This rule and the two below use the same BeValidEnum helper as the
                    // ExtraChargesDetail elements. That helper alone decides how an absent value
                    // is treated.
                    RuleFor(lodging => lodging.PrestigiousPropertyCode)
                        .Must(ValidatorHelper.BeValidEnum)
                        .WithMessage("PrestigiousPropertyCode must be a valid value if present (NonParticipant, etc.)");

                    RuleFor(lodging => lodging.ChargeType)
                        .Must(ValidatorHelper.BeValidEnum)
                        .WithMessage("ChargeType must be a valid value if present (Default, etc.)");

                    RuleFor(lodging => lodging.SpecialProgramCode)
                        .Must(ValidatorHelper.BeValidEnum)
                        .WithMessage("SpecialProgramCode must be a valid value if present (Default, etc.)");
                });
        }
    }
}
