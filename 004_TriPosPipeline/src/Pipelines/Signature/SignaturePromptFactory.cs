/*
 * Chooses and composes ISignaturePrompt objects for a transaction. GetBasePrompt picks a prompt by
 * transaction type. One GetPrompt overload then layers on the card's CVM result, and the other
 * short-circuits by payment type.
 */
using System.Linq;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
namespace TriPos.Pipeline.Pipelines.Signature
{
    public class SignaturePromptFactory
    {
        private readonly ILaneContext LaneContext;

        /// <summary>
        /// These are the transaction types whose prompt is replaced according to the CVM result in
        /// the CVM overload of GetPrompt.
        /// </summary>
        private readonly TransactionType[] transactionTypesThatLooksAtCVM = { TransactionType.Credit, TransactionType.Debit, TransactionType.Void, TransactionType.Return, TransactionType.Sale, TransactionType.PartialRefund };
        /// <summary>
        /// Payment types in this list get a NoSignaturePrompt in the payment-type overload,
        /// whatever the transaction type.
        /// </summary>
        private readonly PaymentType[] paymentTypesThatDontPromptForSig = new[] { PaymentType.None, PaymentType.Cash, PaymentType.Discover, PaymentType.Gift, PaymentType.Loyalty, PaymentType.PrivateLabel};

        public SignaturePromptFactory(ILaneContext laneContext)
        {
            LaneContext = laneContext;
        }

        /// <summary>
        /// For types in the CVM list, the CVM result replaces the base prompt's decision. With the
        /// signature bit set, the base prompt is wrapped in SigCVMSignaturePrompt; without it, the
        /// base prompt is discarded for a NoSignaturePrompt. Types outside the list, such as
        /// PreAuthorization, keep the base prompt unchanged.
        /// </summary>
        public ISignaturePrompt GetPrompt(ITransactionFlowDto transactionData, CvmPerformed cvmPerformed)
        {
            var type = transactionData.TransactionType;
            var cardLogo = CardLogo.Get(transactionData.AccountNumber);
            var prompt = transactionData.PromptForSignature;
            var marketCode = transactionData.MarketCode;

            ISignaturePrompt decoratedPrompt = GetBasePrompt(type, prompt);

            if (transactionTypesThatLooksAtCVM.Contains(type))
            {
                // CvmPerformed is tested as a bit field, so Signature combined with other methods
                // still counts as signature CVM.
                if ((cvmPerformed & CvmPerformed.Signature) == CvmPerformed.Signature)
                {
                    decoratedPrompt = new SigCVMSignaturePrompt(decoratedPrompt);
                }
                else
                {
                    decoratedPrompt = new NoSignaturePrompt(SignatureStatusCodeDto.SignatureNotRequiredByPaymentType, LaneContext);
                }
            }
            return decoratedPrompt;
        }

        /// <summary>
        /// The payment-type check runs before anything else. For example, a Gift sale gets
        /// SignatureNotRequiredByPaymentType without looking at the configured option.
        /// </summary>
        public ISignaturePrompt GetPrompt(ITransactionFlowDto transactionData)
        {
            var type = transactionData.TransactionType;
            var paymentType = transactionData.PaymentType;
            var prompt = transactionData.PromptForSignature;

                if (paymentTypesThatDontPromptForSig.Contains(paymentType))
                {
                   ISignaturePrompt skipPrompt = new NoSignaturePrompt(SignatureStatusCodeDto.SignatureNotRequiredByPaymentType, LaneContext);
                    return skipPrompt;
                }

             return GetBasePrompt(type, prompt);
        }

        /// <summary>
        /// PreAuthorization gets a threshold prompt whose amounts are not set here. Credit and Void
        /// default to not required, and Sale defaults to required. Any other type never prompts.
        /// Example: under UseMarketCodeDescription, a Sale yields SignatureRequired and a Credit
        /// yields SignatureNotRequiredByPaymentType.
        /// </summary>
        private ISignaturePrompt GetBasePrompt(TransactionType transactionType, TransactionDataSignaturePromptOptionDto configPromptOption)
        {
            switch (transactionType)
            {
                case TransactionType.PreAuthorization: return new SignaturePromptWithThreshold(configPromptOption);
                case TransactionType.Credit:
                case TransactionType.Void:
                    return new SignaturePrompt(configPromptOption, SignatureStatusCodeDto.SignatureNotRequiredByPaymentType,
                        LaneContext);
                case TransactionType.Sale:
                    return new SignaturePrompt(configPromptOption,
                        SignatureStatusCodeDto.SignatureRequired, LaneContext);
                default:
                    return new NoSignaturePrompt(SignatureStatusCodeDto.SignatureNotRequiredByPaymentType, LaneContext);
            }
        }
    }
}
