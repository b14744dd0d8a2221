/*
 * Validates a receipt request: the lane must be non-empty and configured, the listed transaction
 * fields must be non-null, Emv is needed for contact chip entry, and TotalAmount is needed when a
 * tip or cashback is given.
 */
using ServiceStack.FluentValidation;
using TriPos.Shared.Configuration;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class ReceiptRequestValidator : AbstractValidator<ReceiptRequest>
    {
        public ReceiptRequestValidator(MasterConfig masterConfig)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(request => request.LaneId).NotEmpty().WithMessage("laneId cannot be null or 0");
            // This runs as its own rule, so it is evaluated even when the NotEmpty check above
            // fails.
            RuleFor(request => request.LaneId).Must(laneId => masterConfig.Lanes.LaneExists(laneId)).WithMessage("laneId not found in triPOS.config");
            RuleFor(request => request.SubTotalAmount).NotNull().WithMessage("SubTotalAmount cannot be null.");
            RuleFor(request => request.TransactionDateTime).NotNull().WithMessage("TransactionDateTime cannot be null.");
            RuleFor(request => request.TerminalId).NotNull().WithMessage("TerminalId cannot be null.");
            RuleFor(request => request.ReferenceNumber).NotNull().WithMessage("ReferenceNumber cannot be null.");
            RuleFor(request => request.AccountNumber).NotNull().WithMessage("AccountNumber cannot be null.");
            RuleFor(request => request.CardLogo).NotNull().WithMessage("CardLogo cannot be null.");
            RuleFor(request => request.EntryMode).NotNull().WithMessage("EntryMode cannot be null.");
            RuleFor(request => request.IsApproved).NotNull().WithMessage("IsApproved cannot be null.");
            // Only ContactIcc entry requires Emv; other entry modes may omit it.
            When(request => request.EntryMode == TransactionDataEntryMode.ContactIcc,
                () => RuleFor(request => request.Emv).NotNull().WithMessage("Emv is required."));
            // The three conditions together cover every case where TipAmount or CashbackAmount has
            // a value; for example, a tip of 2.00 with no cashback matches the second one, while a
            // request with neither skips the TotalAmount check.
            When(request => request.CashbackAmount.HasValue && !request.TipAmount.HasValue,
                () => RuleFor(request => request.TotalAmount).NotNull().WithMessage("TotalAmount is required."));
            When(request => request.TipAmount.HasValue && !request.CashbackAmount.HasValue,
                () => RuleFor(request => request.TotalAmount).NotNull().WithMessage("TotalAmount is required."));
            When(request => request.TipAmount.HasValue && request.CashbackAmount.HasValue,
                () => RuleFor(request => request.TotalAmount).NotNull().WithMessage("TotalAmount is required."));
        }
    }
}
