/*
 * Signature prompt that never asks for a signature. GetStatus logs a debug line with the lane
 * context and returns DefaultStatusCode, which is SignatureNotRequiredByPaymentType unless the
 * constructor or a decorator such as SigCVMSignaturePrompt sets another value.
 */
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Signature
{
    public class NoSignaturePrompt : ISignaturePrompt
    {
        private readonly ILaneContext LaneContext;

        public SignatureStatusCodeDto DefaultStatusCode { get; set; } = SignatureStatusCodeDto.SignatureNotRequiredByPaymentType;
        public TransactionDataSignaturePromptOptionDto ConfigSignaturePromptOption { get; set; }

        /// <summary>
        /// This constructor leaves LaneContext null, and that null is what GetStatus passes to
        /// Log.Debug.
        /// </summary>
        public NoSignaturePrompt()
        {
        }

        public NoSignaturePrompt(SignatureStatusCodeDto defaultStatus, ILaneContext laneContext)
        {
            DefaultStatusCode = defaultStatus;
            LaneContext = laneContext;
        }

        public SignatureStatusCodeDto GetStatus()
        {
            Log.Debug($"Signature not required by payment type", LaneContext);
            return DefaultStatusCode;
        }
    }
}
