/*
 * Carries the values a receipt is built from, for one copy type and one receipt type. Amounts and
 * flags such as IsApproved and PinVerified are nullable, so null marks a value that was never
 * supplied, as opposed to zero or false.
 */
using System.Collections.Generic;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public interface IReceiptInfo
    {
        string AccountNumber { get; set; }
        string ApprovalNumber { get; set; }
        string CardLogo { get; set; }
        decimal? CashbackAmount { get; set; }
        ReceiptCopyType CopyType { get; set; }
        CurrencyCodeDto CurrencyCode { get; set; }
        ReceiptEmvDto Emv { get; set; }
        TransactionDataEntryModeDto? EntryMode { get; set; }
        List<string> Footer { get; set; }
        List<string> Header { get; set; }
        string HostResponseCode { get; set; }
        bool? IsApproved { get; set; }
        string MerchantId { get; set; }
        bool? PinVerified { get; set; }
        ReceiptType ReceiptType { get; set; }
        string ReferenceNumber { get; set; }
        decimal? SubTotalAmount { get; set; }
        string TerminalId { get; set; }
        decimal? TipAmount { get; set; }
        decimal? TotalAmount { get; set; }
        /// <summary>
        /// Held as a string, not a DateTime, so its format is whatever the setter wrote.
        /// </summary>
        string TransactionDateTime { get; set; }
        string TransactionId { get; set; }
    }
}
