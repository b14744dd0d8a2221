/*
 * Signature prompt for pre-authorizations that also requires a signature when the transaction
 * amount reaches the threshold. TransactionAmount and ThresholdAmount default to 0 and are set
 * from outside. Its default status is SignatureNotRequiredByThresholdAmount.
 */
using System;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;

namespace TriPos.Pipeline.Pipelines.Signature
{
    public class SignaturePromptWithThreshold : ISignaturePrompt, IHasAmountSignaturePrompt
    {
        public virtual decimal ThresholdAmount { get; set; }
        public SignatureStatusCodeDto DefaultStatusCode { get; set; }
        public TransactionDataSignaturePromptOptionDto ConfigSignaturePromptOption { get; set; }
        public decimal TransactionAmount { get; set; }

        public SignaturePromptWithThreshold(TransactionDataSignaturePromptOptionDto configSignaturePromptOption)
        {
            ConfigSignaturePromptOption = configSignaturePromptOption;
            DefaultStatusCode = SignatureStatusCodeDto.SignatureNotRequiredByThresholdAmount;
        }

        /// <summary>
        /// The threshold is checked, and its debug line logged, before the switch, even for Prompt.
        /// Both UseMarketCodeDescription variants and AllOrNone give the same result:
        /// SignatureRequired when the threshold is reached or the default requires a signature,
        /// otherwise the default. Any unlisted option throws.
        /// </summary>
        public virtual SignatureStatusCodeDto GetStatus()
        {

            var thresholdExceeded = IsThresholdExceeded(TransactionAmount, ThresholdAmount);

            switch (ConfigSignaturePromptOption)
            {
                case TransactionDataSignaturePromptOptionDto.UseMarketCodeDescription:
                case TransactionDataSignaturePromptOptionDto.UseMarketCodeDescriptionForPreAuthOnly:
                    return thresholdExceeded ? SignatureStatusCodeDto.SignatureRequired :
                        DefaultStatusCode.SignatureIsRequired()
                            ? SignatureStatusCodeDto.SignatureRequired
                            : DefaultStatusCode;

                case TransactionDataSignaturePromptOptionDto.Prompt:
                    return SignatureStatusCodeDto.SignatureRequired;

                case TransactionDataSignaturePromptOptionDto.UseMarketCodeDescriptionAllOrNone:
                    return !thresholdExceeded && !DefaultStatusCode.SignatureIsRequired() ? DefaultStatusCode :
                        SignatureStatusCodeDto.SignatureRequired;

                default:
                    throw new ArgumentOutOfRangeException($"{ConfigSignaturePromptOption} is not a valid signature prompt for the transaction.");
            }
        }

		/// <summary>
		/// The comparison reads the TransactionAmount and ThresholdAmount properties. An amount
		/// below the threshold logs a debug line and returns false. Examples: 49.99 against 50
		/// gives false, while 50 against 50 gives true, and so does 0 against 0 with nothing set.
		/// </summary>
		public virtual bool IsThresholdExceeded(decimal transactionAmount, decimal thresholdAmount)
		{
			const bool requireSignature = true;

			if (TransactionAmount < ThresholdAmount)
			{
                var message = $"Total amount of the transaction ({TransactionAmount}) is less than the signature threshold ({ThresholdAmount}). No signature required.";
                Log.Debug(message);

                return !requireSignature;
			}

			return requireSignature;
		}
    }
}
