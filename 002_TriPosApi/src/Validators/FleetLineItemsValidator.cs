/*
 * Checks a single fleet line item before it is accepted. A null item skips every rule; otherwise
 * each rule reads the whole item and tests one field or a cross-field calculation. Every failure
 * is reported under the same name, "FleetNotSupported", so the message text is what tells callers
 * which field failed. String amounts are parsed as decimals, nullable codes are handed to the
 * shared BeValidEnum helper, and the last two checks delegate to methods on the line item itself.
 */
using ServiceStack.FluentValidation;
using static TriPos.Api.Validators.ValidatorHelper;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    /// <summary>
    /// Fleet line items validator
    /// </summary>
    public class FleetLineItemsValidator : AbstractValidator<FleetLineItem>
    {
        #region Constructor

        /// <summary>
        /// Create an instance of FleetLineItemsValidator
        /// </summary>
        public FleetLineItemsValidator()
        {
            // Sets the default cascade behaviour for the rules below. Each rule has a single Must
            // condition.
            CascadeMode = CascadeMode.StopOnFirstFailure;

            // Guards against a null item, so none of the lambdas below dereference null; a null
            // item produces no failures here.
            When(x => x != null, () =>
            {
                RuleFor(x => x)
                    .Must(val => val.ItemCommodityCode != null && !string.IsNullOrWhiteSpace(val.ItemCommodityCode))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet itemCommodityCode is required and must be a valid value");

                RuleFor(x => x)
                    .Must(val => val.ItemDescription != null && !string.IsNullOrWhiteSpace(val.ItemDescription))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet itemDescription is required and must be a valid value");

                RuleFor(x => x)
                    .Must(val => val.ProductCode != null && !string.IsNullOrWhiteSpace(val.ProductCode))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet productCode is required and must be a valid value");

                // Only rejects negative values, so a quantity of 0 passes despite the "required"
                // wording.
                RuleFor(x => x)
                    .Must(val => val.Quantity >= 0)
                    .WithName("FleetNotSupported")
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet quantity is required and must be a valid value");

                RuleFor(x => x)
                    .Must(val => val.UnitOfMeasure != null && !string.IsNullOrWhiteSpace(val.UnitOfMeasure))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet unitOfMeasure is required and must be a valid value");

                RuleFor(x => x)
                    .Must(val => val.UnitCost >= 0)
                    .WithName("FleetNotSupported")
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet unitCost is required and must be a valid value");

                // The VAT amount is a string that must parse as a non-negative decimal: "2.50" and
                // "0" pass, while "-1" and "abc" fail. Parsing follows the current culture's
                // number format.
                RuleFor(x => x)
                    .Must(val => val.LineItemVatAmount != null && decimal.TryParse(val.LineItemVatAmount, out var vatAmount) && vatAmount >= 0)
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet lineItemVatAmount is required and must be a valid value");

                // Unlike the VAT amount, the rate is only checked for being non-blank, so any
                // non-empty text such as "abc" passes.
                RuleFor(x => x)
                    .Must(val => val.LineItemVatRate != null && !string.IsNullOrWhiteSpace(val.LineItemVatRate))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet lineItemVatRate is required and must be a valid value");

                RuleFor(x => x)
                    .Must(val => val.LineItemTotalAmount >= 0)
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet lineItemTotalAmount is required and must be a valid value");

                // The null check short-circuits, so BeValidEnum only receives a value when the
                // nullable code is set.
                RuleFor(x => x)
                    .Must(val => val.DiscountCode != null && BeValidEnum(val.DiscountCode.Value))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet discountCode is required and must be a valid value (AmountIsDiscounted, etc.)");

                RuleFor(x => x)
                    .Must(val => val.NetGrossCode != null && BeValidEnum(val.NetGrossCode.Value))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet netGrossCode is required and must be a valid value");

                // Must parse as a decimal, but any sign is accepted, so "-5.00" passes where a
                // negative VAT amount would not.
                RuleFor(x => x)
                    .Must(val => val.ExtendedItemAmount != null && decimal.TryParse(val.ExtendedItemAmount, out var parsedAmount))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet extendedItemAmount is required and must be a valid value");

                RuleFor(x => x)
                    .Must(val => val.DebitCreditCode != null && BeValidEnum(val.DebitCreditCode.Value))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet debitCreditCode is required and must be a valid value");

                RuleFor(x => x)
                    .Must(val => val.ItemDiscountRate != null && !string.IsNullOrWhiteSpace(val.ItemDiscountRate))
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet itemDiscountRate is required and must be a valid value");

                // Delegates to the line item's own ValidateUnitOfMeasure. It is a separate rule
                // from the non-blank check above, so a blank unit of measure fails that check and
                // is also tested here.
                RuleFor(x => x)
                    .Must(val => val.ValidateUnitOfMeasure())
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet unitOfMeasure must be a valid value (G = Gallons, etc...)");

                // Delegates the arithmetic check to ValidateLineItemTotalAmount. Per the message,
                // with unitCost 2.50, quantity 4 and a discount of 1.00, the expected total is
                // 9.00.
                RuleFor(x => x)
                    .Must(val => val.ValidateLineItemTotalAmount())
                    .WithName("FleetNotSupported")
                    .WithMessage("fleet lineItemTotalAmount must be a valid value ((unitCost * quantity) - lineItemDiscountAmount)");
            });
        }
    }

    #endregion
}
