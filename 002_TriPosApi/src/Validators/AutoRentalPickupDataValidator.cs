/*
 * Checks the pickup part of an auto rental request: city, state, country code and location must
 * each contain a non-whitespace character, and the date must match one exact timestamp layout.
 * Nothing is checked when the pickup object itself is null.
 */
using System;
using System.Globalization;
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class AutoRentalPickupDataValidator : AbstractValidator<AutoRentalPickupData>
    {
        public AutoRentalPickupDataValidator()
        {
            // Validators chained on one rule keep running after one of them fails.
            CascadeMode = CascadeMode.Continue;

            When(pickupData => pickupData != null, () =>
            {
                RuleFor(pickupData => pickupData.City)
                    .Must(city => !string.IsNullOrWhiteSpace(city))
                    .WithMessage("auto rental pickup city must not be null or empty");

                RuleFor(pickupData => pickupData.State)
                    .Must(state => !string.IsNullOrWhiteSpace(state))
                    .WithMessage("auto rental pickup state must not be null or empty");

                RuleFor(pickupData => pickupData.CountryCode)
                    .Must(countryCode => !string.IsNullOrWhiteSpace(countryCode))
                    .WithMessage("auto rental pickup country code must not be null or empty");

                RuleFor(pickupData => pickupData.Location)
                    .Must(location => !string.IsNullOrWhiteSpace(location))
                    .WithMessage("auto rental pickup location must not be null or empty");

                // TryParseExact with the invariant culture accepts only this exact layout, so a
                // value with fractional seconds, a trailing Z or a UTC offset fails. A null date
                // also fails because parsing returns false.
                RuleFor(pickupData => pickupData.Date)
                    .Must(date => DateTime.TryParseExact(date, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture,
                        DateTimeStyles.RoundtripKind, out DateTime _))
                    .WithMessage("auto rental pickup date must be in yyyy-MM-ddTHH:mm:ss format.");
            });
        }
    }
}
