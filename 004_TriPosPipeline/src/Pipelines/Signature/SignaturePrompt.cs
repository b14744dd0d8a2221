/*
 * Turns the configured signature prompt option and a default status into the signature status for
 * a transaction. The default comes from the factory, which passes SignatureRequired for sales and
 * SignatureNotRequiredByPaymentType for credits and voids.
 */
using System;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;

using TriPos.Shared.Logging;
namespace TriPos.Pipeline.Pipelines.Signature
{
    public class SignaturePrompt : ISignaturePrompt
    {
        private readonly ILaneContext LaneContext;

        public SignatureStatusCodeDto DefaultStatusCode { get; set; }
        public TransactionDataSignaturePromptOptionDto ConfigSignaturePromptOption { get; set; }
        
        public SignaturePrompt(TransactionDataSignaturePromptOptionDto configSignaturePromptOption, SignatureStatusCodeDto defaultSignatureStatusCode, ILaneContext laneContext)
        {
            ConfigSignaturePromptOption = configSignaturePromptOption;
            DefaultStatusCode = defaultSignatureStatusCode;
            LaneContext = laneContext;
        }

        /// <summary>
        /// Example: with AllOrNone, a default of SignatureRequired stays SignatureRequired. A
        /// default that does not require a signature is returned unchanged, so a credit would give
        /// SignatureNotRequiredByPaymentType.
        /// </summary>
        public SignatureStatusCodeDto GetStatus()
        {

            SignatureStatusCodeDto codeDto;
            var config = ConfigSignaturePromptOption;
            // Outside a pre-authorization, UseMarketCodeDescriptionForPreAuthOnly gives the default
            // as UseMarketCodeDescription does. Any option not listed here throws rather than
            // falling back to a default.
            switch (config)
            {
                case TransactionDataSignaturePromptOptionDto.UseMarketCodeDescription:
                case TransactionDataSignaturePromptOptionDto.UseMarketCodeDescriptionForPreAuthOnly:

                    codeDto = DefaultStatusCode;
                    break;
                // Prompt forces a signature whatever the default status is.
                case TransactionDataSignaturePromptOptionDto.Prompt:
                    codeDto = SignatureStatusCodeDto.SignatureRequired;
                    break;
                // AllOrNone collapses any default that requires a signature into plain
                // SignatureRequired. Otherwise the default passes through unchanged.
                case TransactionDataSignaturePromptOptionDto.UseMarketCodeDescriptionAllOrNone:
                    if (DefaultStatusCode.SignatureIsRequired())
                    {
                        codeDto = SignatureStatusCodeDto.SignatureRequired;
                    }
                    else
                    {
                        codeDto = DefaultStatusCode;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"{ConfigSignaturePromptOption} is not a valid signature prompt for this transaction.");
            }

            return codeDto;
        }
    }
}
