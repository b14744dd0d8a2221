/*
 * Validates a scrolling display request: the lane must be non-empty and listed in MasterConfig,
 * and each of the four display strings must contain at least one non-white-space character.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;

namespace TriPos.Api.Validators
{
    public class ScrollingDisplayRequestValidator : AbstractValidator<ScrollingDisplayRequest>
    {
        public ScrollingDisplayRequestValidator(MasterConfig masterConfig)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(request => request.LaneId).NotEmpty().WithMessage("laneId cannot be null or 0");
            // This is separate from the NotEmpty rule, so the config lookup still runs for an
            // empty LaneId.
            RuleFor(request => request.LaneId).Must(laneId => masterConfig.Lanes.LaneExists(laneId)).WithMessage("laneId not found in triPOS.config");
            // A value of null, an empty string or "   " fails, while " 1 " passes; the same test
            // applies to Subtotal, Tax and Total.
            RuleFor(request => request.LineItem).Must(lineItem => !string.IsNullOrEmpty(lineItem) && !string.IsNullOrWhiteSpace(lineItem)).WithMessage("lineItem cannot be null, empty, or consist solely of white space");
            RuleFor(request => request.Subtotal).Must(subtotal => !string.IsNullOrEmpty(subtotal) && !string.IsNullOrWhiteSpace(subtotal)).WithMessage("subtotal cannot be null, empty, or consist solely of white space");
            RuleFor(request => request.Tax).Must(tax => !string.IsNullOrEmpty(tax) && !string.IsNullOrWhiteSpace(tax)).WithMessage("tax cannot be null, empty, or consist solely of white space");
            RuleFor(request => request.Total).Must(total => !string.IsNullOrEmpty(total) && !string.IsNullOrWhiteSpace(total)).WithMessage("total cannot be null, empty, or consist solely of white space");
        }
    }
}
