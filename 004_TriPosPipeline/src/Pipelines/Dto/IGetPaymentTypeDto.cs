/*
 * Provides the inputs for choosing a payment type: entry mode, debit permission, card capability
 * flags, lane, amounts, transaction type and optional EBT type, with PaymentType settable to hold
 * the choice.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IGetPaymentTypeDto : IRequestId
    {
        TransactionDataEntryModeDto EntryMode { get; set; }
        bool AllowDebit { get; set; }
        /// <summary>
        /// These capability flags are all get-only, so implementations derive them and pipeline
        /// steps only read them.
        /// </summary>
        bool IsCardDebitOnly { get; }
        bool IsCardCreditCapable { get; }
        bool IsCardDebitCapable { get; }
        bool IsCardGiftCapable { get; }
        bool IsCardGiftOnly { get; }
        bool IsCardEbtCapable { get; }
        bool IsCardEbtOnly { get; }
        ILaneContext Lane { get; set; }
        PaymentType PaymentType { get; set; }
        TransactionType TransactionType { get; set; }
        EbtTypeSelection? EbtType { get; set; }
        decimal FoodStampAmount { get; set; }
        decimal OriginalAmount { get; set; }
    }
}
