/*
 * Validates an input-prompt request by requiring a lane id and a prompt type, and checks that the
 * prompt type, and the format type when sent, parse case-insensitively to their enum values.
 */
using ServiceStack.FluentValidation;
using System;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Common;

namespace TriPos.Api.Validators
{
    public class InputRequestValidator : AbstractValidator<InputRequest>
    {
        public InputRequestValidator()
        {
            // Each rule chain stops at its first failed check.
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.LaneId)
                .NotEmpty()
                .WithMessage("laneId");

            RuleFor(request => request.PromptType)
                .NotEmpty()
                .WithMessage("promptType");

            // These locals only receive TryParse output; each rule passes or fails on the success
            // flag alone.
            InputPromptType outPromptTypeValue = InputPromptType.DebitCardBalanceInquiry;
            InputFormatType outFormatTypeValue = InputFormatType.AlphaNumeric;

            // Matching ignores case, so "debitcardbalanceinquiry" is accepted as
            // DebitCardBalanceInquiry.
            RuleFor(request => request.PromptType)
                .Must(promptType => Enum.TryParse(promptType, true, out outPromptTypeValue))
                .WithMessage("Invalid value for 'promptType'. Please see the API documentation for possible values.");

            // Format type is optional; a null value skips this check.
            When(request => request.FormatType != null, () =>
            {
                RuleFor(request => request.FormatType)
                    .Must(formatType => Enum.TryParse(formatType, true, out outFormatTypeValue))
                    .WithMessage("Invalid value for 'formatType'. Please see the API documentation for possible values.");
            });
        }
    }
}
