/*
 * Runs three request validators directly on hand-built DTOs and checks either validity or the
 * exact error messages they return, with no host or HTTP pipeline involved.
 */
using System.Linq;
using TriPos.Api.ServiceModels;
using TriPos.Api.Validators;
using TriPos.Shared.Resources;
using Xunit;

namespace TriPos.Tests.Api
{
    public class ApiValidatorTests
    {
        [Fact]
        public void Payment_account_refund_applies_the_interface_rules_it_registers()
        {
            var validator = new PaymentAccountRefundRequestValidator();

            // Lane 1, a positive amount and a GUID-form account id make a request expected to pass
            // every rule.
            var valid = validator.Validate(new PaymentAccountRefundRequest
            {
                LaneId = 1, TransactionAmount = 1.23m, PaymentAccountId = "5f0b1e2c-3d4a-4b5c-8d6e-7f8091a2b3c4"
            });
            var invalid = validator.Validate(new PaymentAccountRefundRequest
            {
                LaneId = 1, TransactionAmount = 0m, PaymentAccountId = "completion"
            });

            Assert.True(valid.IsValid);
            // The array comparison is ordered and exact, so these two messages must be the only
            // ones and must come in this order; a new or reordered rule changes the result.
            Assert.Equal(
                new[] { ExceptionMessages.TransactionAmountRequired, "Missing transactionId." },
                invalid.Errors.Select(e => e.ErrorMessage).ToArray());
        }

        [Fact]
        public void Auto_rental_checks_the_duration_and_each_data_section()
        {
            // Duration 0 is outside 1 to 99 and the pickup section is empty; Contains is used so
            // further messages from the same empty section do not matter.
            var result = new AutoRentalValidator<AutoRental>().Validate(new AutoRental
            {
                Duration = 0,
                PickupData = new AutoRentalPickupData()
            });

            var messages = result.Errors.Select(e => e.ErrorMessage).ToList();
            Assert.Contains("auto rental duration is required and must be between 1 and 99 if MarketCode is set to AutoRental", messages);
            Assert.Contains("auto rental pickup city must not be null or empty", messages);
        }

        [Theory]
        [InlineData("5,10,20,50", null, true)]
        [InlineData("5, 10.50", null, true)]
        [InlineData("5;10", null, false)]
        [InlineData("ten", null, false)]
        [InlineData(null, 0, false)]
        [InlineData(null, 40, true)]
        public void Cashback_options_need_numeric_selections_and_a_positive_maximum(string selections, int? maximum, bool isValid)
        {
            // Per the rows, comma lists with optional spaces and decimals pass, other separators
            // or words fail, and null selections pass; ManualEntry stays null without a maximum,
            // and fails on 0 but passes on 40.
            var options = new CashbackOptions
            {
                SelectionAmounts = selections,
                ManualEntry = maximum.HasValue ? new CashbackManualEntry { MaximumAmount = maximum.Value } : null
            };

            Assert.Equal(isValid, new CasbhackOptionsValidator().Validate(options).IsValid);
        }
    }
}
