/*
 * These receipt contracts pair captured signature data with a SignatureStatusCodeDto in
 * ISignatureResult. IReceiptInfo carries the values a receipt is built from: header and footer
 * lines, amounts, card, host and terminal identifiers, entry mode and EMV data.
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Value Storage for Use by Receipt Services.
    /// </summary>
    public interface ISignatureResult
    {
        SignatureData              Signature               { get; set; }
        SignatureStatusCodeDto     SignatureStatusCodeDto  { get; set; }
    }

    public interface IReceiptInfo
    {
        string                      AccountNumber           { get; set; }
        string                      ApprovalNumber          { get; set; }
        string                      CardLogo                { get; set; }
        /// <summary>
        /// Amounts are nullable decimals, so an amount never set stays null and can be told apart
        /// from an explicit 0.00.
        /// </summary>
        decimal?                    CashbackAmount          { get; set; }
        /// <summary>
        /// An unset CopyType is Merchant (0), not None (2).
        /// </summary>
        ReceiptCopyType             CopyType                { get; set; }
        CurrencyCodeDto             CurrencyCode            { get; set; }
        ReceiptEmvDto               Emv                     { get; set; }
        TransactionDataEntryModeDto? EntryMode              { get; set; }
        System.Collections.Generic.List<string> Footer      { get; set; }
        System.Collections.Generic.List<string> Header      { get; set; }
        string                      HostResponseCode        { get; set; }
        /// <summary>
        /// IsApproved and PinVerified are bool?, which gives three states: true, false, and null
        /// for not known.
        /// </summary>
        bool?                       IsApproved              { get; set; }
        string                      MerchantId              { get; set; }
        bool?                       PinVerified             { get; set; }
        ReceiptType                 ReceiptType             { get; set; }
        string                      ReferenceNumber         { get; set; }
        decimal?                    SubTotalAmount          { get; set; }
        string                      TerminalId              { get; set; }
        decimal?                    TipAmount               { get; set; }
        decimal?                    TotalAmount             { get; set; }
        string                      TransactionDateTime     { get; set; }
        string                      TransactionId           { get; set; }
        decimal?                    SurchargeAmount         { get; set; }
    }
}
