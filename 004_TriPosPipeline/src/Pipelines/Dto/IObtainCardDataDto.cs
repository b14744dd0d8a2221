/*
 * Inputs for reading a card: lane, amounts, transaction type and id, fallback state, entry methods
 * to exclude, allowed payment types and flags for manual entry, amount display, non-financial
 * reads and debit.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IObtainCardDataDto : IRequestId
    {
        /// <summary>
        /// Settable, so the step that reads the card can store its result on the same object.
        /// </summary>
        CardData CardData { get; set; }
        EmvFallbackType EmvFallback { get; set; }
        ILaneContext Lane { get; set; }
        decimal OriginalAmount { get; set; }
        decimal TipAmount { get; set; }
        string TransactionId { get; set; }
        TransactionType TransactionType { get; set; }
        CardDataEntryMethods UnsupportedEntryMethods { get; set; }
        bool InvokeManualEntry { get; set; }
        bool DisplayTransactionAmount { get; set; }
        decimal RequestedCashbackAmount { get; set; }
        bool NonFinancialExpected { get; set; }
        bool AllowDebit { get; set; }
        /// <summary>
        /// Get-only, so the implementation derives it and the read step only consults it.
        /// </summary>
        bool IsCreditOnlyEndPoint { get; }
        PaymentType[] AllowedPaymentTypes { get; set; }
    }
}
