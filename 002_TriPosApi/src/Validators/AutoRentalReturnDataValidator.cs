/*
 * Checks the return part of an auto rental request with the same text and date rules as the pickup
 * validator, using LocationId in place of Location. It adds a distance ceiling and a required
 * distance unit. All rules sit inside a null guard, so a null return object yields no errors,
 * while each failing rule on a non-null object adds its own message.
 */
using System;
using System.Globalization;
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class AutoRentalReturnDataValidator : AbstractValidator<AutoRentalReturnData>
    {
        public AutoRentalReturnDataValidator()
        {
            CascadeMode = CascadeMode.Continue;

            When(returnData => returnData != null, () =>
            {
                RuleFor(returnData => returnData.City)
                    .Must(city => !string.IsNullOrWhiteSpace(city))
                    .WithMessage("auto rental return city must not be null or empty");

                RuleFor(returnData => returnData.State)
                    .Must(state => !string.IsNullOrWhiteSpace(state))
                    .WithMessage("auto rental return state must not be null or empty");

                RuleFor(returnData => returnData.CountryCode)
                    .Must(countryCode => !string.IsNullOrWhiteSpace(countryCode))
                    .WithMessage("auto rental return country code must not be null or empty");

                RuleFor(returnData => returnData.LocationId)
                    .Must(locationId => !string.IsNullOrWhiteSpace(locationId))
                    .WithMessage("auto rental return locationId must not be null or empty");

                // Uses the same exact pattern as the pickup date, so a trailing Z or fractional
                // seconds fail here too.
                RuleFor(returnData => returnData.Date)
                    .Must(date => DateTime.TryParseExact(date, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture,
                        DateTimeStyles.RoundtripKind, out DateTime _))
                    .WithMessage("auto rental return date must be in yyyy-MM-ddTHH:mm:ss format");

                // Only the upper bound is tested: 99999 passes and 100000 fails.
                RuleFor(returnData => returnData.Distance)
                    .Must(distance => distance <= 99999)
                    .WithMessage("auto rental return distance must not exceed 99999");

                // HasValue is checked first, so the && stops before Value is read on a missing
                // unit. A null unit fails with this message.
                RuleFor(returnData => returnData.DistanceUnit)
                    .Must(distanceUnit => distanceUnit.HasValue && ValidatorHelper.BeValidEnum(distanceUnit.Value))
                    .WithMessage("auto rental return distance unit is required and must be a valid value");
            });
        }
    }
}
