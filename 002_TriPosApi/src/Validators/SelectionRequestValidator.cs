/*
 * Validates a SelectionRequest. LaneId must be non-empty, and Form must name a SelectionForm
 * member, ignoring case. When Form equals MultiOption, the request also needs Text or
 * MultiLineText, and non-empty Options. MultiOptionTextArea needs non-empty Options only.
 */
using ServiceStack.FluentValidation;
using System;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Extensions;

namespace TriPos.Api.Validators
{
    public class SelectionRequestValidator : AbstractValidator<SelectionRequest>
    {
        public SelectionRequestValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.LaneId)
                .NotEmpty()
                .WithMessage("laneId");

            RuleFor(request => request.Form)
                .Must(IsValidForm).WithMessage("Must provide a valid form");

            // The rule targets the whole request because it checks two properties together.
            // WithName makes the failure report "text".
            RuleFor(request => request)
                .Must(IsTextSupplied)
                .When(request => string.Equals(request.Form, SelectionForm.MultiOption.ToString(), StringComparison.InvariantCultureIgnoreCase))
                .WithMessage("Must provide text or multiLineText")
                .WithName("text");

            RuleFor(request => request.Options)
                .NotEmpty()
                .When(request => string.Equals(request.Form, SelectionForm.MultiOption.ToString(), StringComparison.InvariantCultureIgnoreCase))
                .WithMessage("options");

            RuleFor(request => request.Options)
                .NotEmpty()
                .When(request => string.Equals(request.Form, SelectionForm.MultiOptionTextArea.ToString(), StringComparison.InvariantCultureIgnoreCase))
                .WithMessage("options");
        }

        private bool IsValidForm(string form)
        {
            // This ignores case, so "multioption" passes. Enum.TryParse also accepts numeric
            // strings such as "1", and rejects null or empty input.
            return Enum.TryParse(form, true, out SelectionForm selectionForm);
        }

        private bool IsTextSupplied(SelectionRequest request)
        {
            return !string.IsNullOrEmpty(request.Text) || !request.MultiLineText.IsNullorWhitespace();
        }
    }
}
