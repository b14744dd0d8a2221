/*
 * Core signature-prompt contract: a configured prompt option, a default status code, and
 * GetStatus, which returns a SignatureStatusCodeDto.
 */
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Pipelines.Signature
{
    public interface ISignaturePrompt
    {
        TransactionDataSignaturePromptOptionDto ConfigSignaturePromptOption { get; set; }
        SignatureStatusCodeDto DefaultStatusCode { get; set; }
        SignatureStatusCodeDto GetStatus();
    }
}
