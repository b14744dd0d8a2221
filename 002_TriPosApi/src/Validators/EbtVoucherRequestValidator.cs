/*
 * Validates an EBT voucher request before it is processed. The approval and voucher numbers must
 * be present, the lane must be non-empty and found in the lane configuration passed in, and the
 * amount must be above zero.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;

namespace TriPos.Api.Validators
{
    public class EbtVoucherRequestValidator : AbstractValidator<EbtVoucherRequest>
    {
        public EbtVoucherRequestValidator(MasterConfig masterConfig)
        {
            // Each rule stops at its first failing check, but separate RuleFor rules still all
            // run.
            CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(request => request.ApprovalNumber)
                .NotEmpty()
                .WithMessage("approvalNumber cannot be null or empty");

            RuleFor(request => request.VoucherNumber)
                .NotEmpty()
                .WithMessage("voucherNumber cannot be null or empty");

            RuleFor(request => request.LaneId)
                .NotEmpty()
                .WithMessage("laneId cannot be null or 0");

            // This is a separate rule, so it is still evaluated when the emptiness check above
            // fails.
            RuleFor(request => request.LaneId)
                .Must(laneId => masterConfig.Lanes.LaneExists(laneId))
                .WithMessage("laneId not found in triPOS.config");

            RuleFor(request => request.TransactionAmount)
                .Must(trxnAmount => trxnAmount > 0)
                .WithMessage("transactionAmount cannot be null or less than or equal to 0");
        }
    }
}
