/*
 * Sale and authorization outcome, with the base class's error and log lists. It holds card
 * details, amounts, approval data, EMV results, signature state, tokens and any non-financial card
 * read. Processor-level results sit in a separate object that is created with the response.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// TransactionProcessResponse holds the response of Sale and Authorization requests
    /// </summary>
    public class TransactionProcessResponse : ProcessResponse
    {
        /// <summary>
        /// Creates the processor details up front, so code can set their fields without a null
        /// check. That object has its own log list, separate from this response's logs.
        /// </summary>
        public TransactionProcessResponse()
        {
            Processor = new ProcessorDto();
        }
        public string AccountNumber { get; set; }
        public string ApprovalNumber { get; set; }
        public decimal ApprovedAmount { get; set; }
        /// <summary>
        /// Nullable, so a balance of zero can be told apart from no balance returned.
        /// </summary>
        public decimal? BalanceAmount { get; set; }
        public string BalanceCurrencyCode { get; set; }
        public string BinValue { get; set; }
        public string CardHolderName { get; set; }
        public string CardLogo { get; set; }
        public decimal CashbackAmount { get; set; }
        public decimal ConvenienceFeeAmount { get; set; }
        public decimal CreditSaleSignatureThresholdAmount { get; set; }
        public CurrencyCodeDto CurrencyCode { get; set; }
        public decimal DebitSurchargeAmount { get; set; }
        public EmvDto Emv { get; set; }
        public TransactionDataEntryModeDto EntryMode { get; set; }
        public string ExpirationYear { get; set; }
        public string ExpirationMonth { get; set; }
        public bool IsApproved { get; set; }
        public string NetworkLabel { get; set; }
        public string PaymentAccountId { get; set; }
        public string PaymentAccountReferenceNumber { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool PinVerified { get; set; }
        /// <summary>
        /// This code appears here and also on Processor, and the two are separate properties that
        /// are set independently.
        /// </summary>
        public ProcessorResponseCodeDto ProcessorResponseCode { get; set; }
        public string ProcessorResponseCodeDescription { get; set; }
        public ProcessorDto Processor { get; set; }
        public SignatureData SignatureData { get; set; }
        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        /// <summary>
        /// Status of the transaction flow, kept apart from IsApproved.
        /// </summary>
        public TransactionFlowStatus StatusCode { get; set; }
        public decimal SubTotalAmount { get; set; }
        public decimal TipAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public string TransactionDateTime { get; set; }
        public string TransactionId { get; set; }
        public string NetworkTransactionID { get; set; }
        public string PaymentBrand { get; set; }
        public FsaCardUsed FsaCard { get; set; }
        /// <summary>
        /// Null when no EBT type was selected.
        /// </summary>
        public EbtTypeSelection? EBTType { get; set; }
        public NonFinancialCardDto NonFinancialCard { get; set; }
        /// <summary>
        /// Set when a non-financial card read is expected, as opposed to one that has already been
        /// captured in NonFinancialCard.
        /// </summary>
        public bool NonFinancialExpected { get; set; }
        public string TokenId { get; set; }
        public string TokenProvider { get; set; }
    }
}
