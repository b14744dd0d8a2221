/*
 * Validates the optional fleet section of a request. Nothing is checked when it is absent, and
 * when it is present every rule below runs against it. Fleet support is read from the master
 * configuration once, when the validator is built. Line items are handed to a per-item validator,
 * and a final rule checks the declared item count against them.
 */
using ServiceStack.FluentValidation;
using System;
using System.Globalization;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;

namespace TriPos.Api.Validators
{
    public class FleetValidator : AbstractValidator<Fleet>
    {
        public FleetValidator(IConfigFactory configFactory)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            // Fleet is not mandatory but Validation rules will kick in if it set on the request
            var isFleeteSupported = configFactory.GetMasterConfig().Transaction.IsFleetSupported;
            
            When(fleet => fleet != null, () =>
            {
                // When support is switched off, every present fleet fails here, yet the field
                // rules below still run and can add their own errors.
                RuleFor(fleet => fleet)
                    .Must(fleet => isFleeteSupported)
                    .WithName("FleetNotSupported")
                    .WithMessage("triPOS is not currently configured to support passing fleet values in this request.");

                RuleFor(fleet => fleet)
                    .Must(val => val.SummaryCommodityCode != null && !string.IsNullOrWhiteSpace(val.SummaryCommodityCode))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet summaryCommodityCode is required and must be a valid value");

                // The text must parse as a non-negative decimal: "0" and "5" pass, while "-1" and
                // "abc" fail.
                RuleFor(fleet => fleet)
                    .Must(val => val.DiscountAmount != null && Decimal.TryParse(val.DiscountAmount, out decimal discountAmount) && discountAmount >= 0)
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet discountAmount is required and must be a valid value");

                RuleFor(fleet => fleet)
                    .Must(val => val.DestinationZipCode != null && !string.IsNullOrWhiteSpace(val.DestinationZipCode))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet destinationZipCode is required and must be a valid value");

                RuleFor(fleet => fleet)
                    .Must(val => val.ShipFromZipCode != null && !string.IsNullOrWhiteSpace(val.ShipFromZipCode))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet shipFromZipCode is required and must be a valid value");

                RuleFor(fleet => fleet.DestinationCountryCode)
                    .Must(ValidatorHelper.BeValidEnum)
                    .WithMessage("fleet destinationCountryCode is required and must be a valid value");

                // The date text must match yyyyMMdd exactly under the invariant culture, so it
                // must be eight digits with no separators, and a dashed form fails.
                RuleFor(fleet => fleet)
                    .Must(val => val.OrderDate != null && DateTime.TryParseExact(val.OrderDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime returnDate))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet orderDate is required and must be in yyyyMMdd format");
                
                RuleFor(fleet => fleet)
                    .Must(val => val.LineItemCount != null && !string.IsNullOrWhiteSpace(val.LineItemCount))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet lineItemCount is required and must be a valid value");

                RuleFor(fleet => fleet)
                    .Must(val => val.LineItemDetail != null )
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet lineItemDetail is required");

                // This guard keeps the per-item rule from reading FleetLineItems through a null
                // LineItemDetail, and the rule above already reports the missing detail.
                When(fleet => fleet.LineItemDetail != null, () =>
                {
                    RuleForEach(fleet => fleet.LineItemDetail.FleetLineItems).SetValidator(new FleetLineItemsValidator());
                });

                // Fails with the count-mismatch message whenever ValidateLineItemCount on the
                // fleet returns false.
                RuleFor(fleet => fleet)
                    .Must(val => val.ValidateLineItemCount())
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet lineItemCount doesn't match the no. of line items sent");
            });
        }
    }
}
