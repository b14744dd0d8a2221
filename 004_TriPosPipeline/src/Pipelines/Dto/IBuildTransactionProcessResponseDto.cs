/*
 * Holds the data used to build a transaction process response: card, account and expiry details,
 * amounts, entry mode, host response, PIN and signature results, healthcare and EBT data, and the
 * Response property that receives the built result. Most members are settable by pipeline steps.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IBuildTransactionProcessResponseDto : IRequestId
    {
        string AccountNumber { get; set; }
        string BinValue { get; set; }
        CardData CardData { get; set; }
        PinData CardPinData { get; set; }
        decimal CashbackAmount { get; set; }
        decimal ConvenienceFeeAmount { get; set; }
        decimal CreditSaleSignatureThresholdAmount { get; set; }
        decimal CreditSurchargeAmount { get; set; }
        TransactionDataEntryModeDto EntryMode { get; set; }
        string ExpirationMonth { get; set; }
        string ExpirationYear { get; set; }
        IHostResponse HostResponse { get; set; }
        /// <summary>
        /// Get-only, like TotalAmount below, so implementers derive it and callers cannot assign
        /// it.
        /// </summary>
        bool IsCardHealthcareCapable { get; }
        ILaneContext Lane { get; set; }
        decimal OriginalAmount { get; set; }
        PaymentType PaymentType { get; set; }
        bool PinVerified { get; set; }
        SignatureData SignatureData { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        decimal TipAmount { get; set; }
        /// <summary>
        /// Get-only even though each component amount above is settable; assigning the parts is the
        /// only way callers affect it.
        /// </summary>
        decimal TotalAmount { get; }
        TransactionType TransactionType { get; set; }
        TransactionProcessResponse Response { get; set; }
        OfflineProcessingResult PostHostProcessingResult { get; set; }
        HealthcareDto Healthcare { get; set; }
        bool HasBinEntry { get; set; }
        string CardHolderName { get; set; }
        /// <summary>
        /// Nullable, so null is a distinct state apart from any EbtTypeSelection member.
        /// </summary>
        EbtTypeSelection? EbtType { get; set; }
        DebitAccountType DebitAccountType { get; set; }
    }
}
