/*
 * The main transaction-pipeline contract. It covers raw card fields (BIN value, cardholder name,
 * expiry strings), amounts, PIN and signature state, the host response, a final Response, and
 * healthcare and non-financial card data. OriginalAmount and TipAmount are writable, but
 * TotalAmount is get-only and cannot be assigned directly.
 */
using System.Diagnostics.CodeAnalysis;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto {
    /// <summary>
    /// Transaction pipeline Dto
    /// </summary>
    public interface ITransactionPipelineDto : IRequestId {
        string AccountNumber { get; set; }
        string BinValue { get; set; }
        CardData CardData { get; set; }
        string CardHolderName { get; set; }
        PinData CardPinData { get; set; }
        decimal CashbackAmount { get; set; }
        decimal ConvenienceFeeAmount { get; set; }
        decimal CreditSaleSignatureThresholdAmount { get; set; }
        TransactionDataEntryModeDto EntryMode { get; set; }
        /// <summary>
        /// Expiry month and year are plain strings, so no date type or range check applies at this
        /// level.
        /// </summary>
        string ExpirationMonth { get; set; }
        string ExpirationYear { get; set; }
        IHostResponse HostResponse { get; set; }
        bool IsCardHealthcareCapable { get; }
        ILaneContext Lane { get; set; }
        decimal OriginalAmount { get; set; }
        PaymentType PaymentType { get; set; }
        bool PinVerified { get; set; }
        SignatureData SignatureData { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        decimal TipAmount { get; set; }
        decimal TotalAmount { get; }
        TransactionType TransactionType { get; set; }
        /// <summary>
        /// Response is a TransactionProcessResponse kept separate from HostResponse, and both are
        /// settable independently.
        /// </summary>
        TransactionProcessResponse Response { get; set; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
        HealthcareDto Healthcare { get; set; }
        /// <summary>
        /// HasBinEntry and NonFinancialExpected are plain flags, separate from NonFinancialCard.
        /// INonFinancialCardFactory returns the NonFinancialCardDto type that fits this slot.
        /// </summary>
        bool HasBinEntry { get; set; }
        NonFinancialCardDto NonFinancialCard { get; set; }
        bool NonFinancialExpected { get; set; }
        bool IsCardDebitOnly { get; }
        bool IsCreditOnlyEndPoint { get; }
        bool InvokeManualEntry { get; }
    }
}
