/*
 * Decorator used when the card's CVM result includes signature. It starts from SignatureRequired
 * and either returns that directly or lets the wrapped prompt decide with SignatureRequired as its
 * default.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Signature
{
    public class SigCVMSignaturePrompt : ISignaturePrompt, ISignaturePromptDecorator
    {
        public ISignaturePrompt WrappedPrompt { get; set; }

        public TransactionDataSignaturePromptOptionDto ConfigSignaturePromptOption { get; set; }
        public SignatureStatusCodeDto DefaultStatusCode { get; set; }

        public SigCVMSignaturePrompt(ISignaturePrompt wrappedPrompt)
        {
            WrappedPrompt = wrappedPrompt;
            // The option is copied once, so later changes to the wrapped prompt's option are not
            // seen here.
            ConfigSignaturePromptOption = wrappedPrompt.ConfigSignaturePromptOption;
        }

        /// <summary>
        /// Under UseMarketCodeDescription the result is always SignatureRequired. For any other
        /// option this overwrites the wrapped prompt's DefaultStatusCode before asking it. So a
        /// wrapped NoSignaturePrompt then returns SignatureRequired.
        /// </summary>
        public SignatureStatusCodeDto GetStatus()
        {
            var signatureStatus = SignatureStatusCodeDto.SignatureRequired;

            if (ConfigSignaturePromptOption != TransactionDataSignaturePromptOptionDto.UseMarketCodeDescription)
            {
                WrappedPrompt.DefaultStatusCode = signatureStatus;
                signatureStatus = WrappedPrompt.GetStatus();
            }
            return signatureStatus;
        }
    }
}
