/*
 * Picks a signature status for debit transactions without a cardholder verification method by
 * choosing a threshold from the card logo and market code, then setting the default status and
 * threshold before deferring to the base class's GetStatus. IsThresholdExceeded compares the
 * stored transaction amount with the threshold set here.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Signature
{
    /// <summary>
    ///     Signature Prompt of Debit With No CVM
    /// </summary>
    public class NoCVMDebitSignaturePrompt : SignaturePromptWithThreshold
    {
        private static readonly decimal NoCVMThreshold = 50;
        private static readonly decimal NoCVMVisaNonRetailThreshold = 25;
        private readonly MarketCodeDto marketCode;
        private readonly string logo;

        public NoCVMDebitSignaturePrompt(TransactionDataSignaturePromptOptionDto configSignaturePromptOption,
            MarketCodeDto marketCode, string logo) :
            base(configSignaturePromptOption)
        {
            this.marketCode = marketCode;
            this.logo = logo;
        }

        public override SignatureStatusCodeDto GetStatus()
        {
            // The logo match ignores case, so "VISA" and "visa" both lead to the lower threshold
            // path.
            var visaLogo = string.Equals(this.logo, "Visa", System.StringComparison.CurrentCultureIgnoreCase);

            var isNonRetail = marketCode!=MarketCodeDto.Retail && visaLogo;

            // Example: logo "visa" with a non-Retail market uses 25; an amount of 30 under Auto
            // then requires a signature, while 20 does not.
            var thresholdToUse = isNonRetail ? NoCVMVisaNonRetailThreshold : NoCVMThreshold;

            //If Auto is selected and transaction amount is equal or less than the threshold no signature.
            if (ConfigSignaturePromptOption == TransactionDataSignaturePromptOptionDto.Auto &&
                TransactionAmount > thresholdToUse)
            {
                DefaultStatusCode = SignatureStatusCodeDto.SignatureRequired;
            }
            else
            {
                // Any option other than Auto also lands here, whatever the amount.
                DefaultStatusCode = SignatureStatusCodeDto.SignatureNotRequiredByThresholdAmount;
                ThresholdAmount = thresholdToUse;
            }

            return base.GetStatus();
        }

        public override bool IsThresholdExceeded(decimal transactionAmount, decimal thresholdAmount)
        {
            var exceeded = true;

            // Uses the TransactionAmount and ThresholdAmount properties; an amount equal to the
            // threshold counts as not exceeded.
            if (TransactionAmount <= ThresholdAmount)
            {
                Log.Debug(
                    $"Total amount of the transaction ({TransactionAmount}) is less than the signature threshold ({ThresholdAmount}). No signature required.");
                exceeded = false;
            }

            return exceeded;
        }
    }
}
