/*
 * The broadest transaction contract here. It carries request, card, amount, merchant, lodging,
 * healthcare, fleet and BIN-lookup data. It connects to BinLookup through BinFlags, BinValue,
 * BinFileName and HasBinEntry, and to custom flows through PostHostProcessingResult. Card
 * capabilities are get-only, while support switches such as IsHealthcareSupported and
 * IsFleetSupported are settable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Processes.Transactions
{
    public interface ITransactionData : IRequestId  {
        string AccountNumber { get; set; }
        string Action { get; set; }
        AddressDto Address { get; set; }
        bool AllowPartialApprovals { get; set; }
        ApplicationSection ApplicationSection { get; set; }
        string ApprovalNumber { get; set; }
        string BinFileName { get; set; }
        /// <summary>
        /// BinFlag is a [Flags] enum, so one value can mark several card kinds at once.
        /// BinFlag.None (0) means no kind is set.
        /// </summary>
        BinFlag BinFlags { get; set; }
        string BinValue { get; set; }
        string CardHolderName { get; set; }
        CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        PinData CardPinData { get; set; }
        SecurityCodeData CardSecurityCodeData { get; set; }
        decimal CashbackAmount { get; set; }
        CashbackOptionsDto CashbackOptions { get; set; }
        bool CheckForDuplicateTransactions { get; set; }
        string ClerkNumber { get; set; }
        string CommercialCardCustomerCode { get; set; }
        /// <summary>
        /// RecurringPaymentType and SubmissionType are nullable enums, so null is a state every
        /// reader must handle.
        /// </summary>
        RecurringPaymentType? RecurringPaymentType { get; set; }
        SubmissionType? SubmissionType { get; set; }
        string NetworkTransactionID { get; set; }
        decimal ConvenienceFeeAmount { get; set; }
        CredentialsSection Credentials { get; set; }
        decimal CreditSaleSignatureThresholdAmount { get; set; }
        TransactionDataEntryModeDto EntryMode { get; set; }
        /// <summary>
        /// Expiry month and year are strings with no range check at this level.
        /// </summary>
        string ExpirationMonth { get; set; }
        string ExpirationYear { get; set; }
        bool HasBinEntry { get; set; }
        HealthcareDto Healthcare { get; set; }
        /// <summary>
        /// Capability members come in Capable and Only pairs and are all get-only, so none can be
        /// forced through this interface.
        /// </summary>
        bool IsCardCreditCapable { get; }
        bool IsCardCreditOnly { get; }
        bool IsCardDebitCapable { get; }
        bool IsCardDebitOnly { get; }
        bool IsCardGiftCapable { get; }
        bool IsCardGiftOnly { get; }
        bool IsCardHealthcareCapable { get; }
        bool IsHealthcareSupported { get; set; }
        bool IsPinPadInteractiveMode { get; set; }
        bool IsTransactionDebit { get; }
        LodgingDto Lodging { get; set; }
        MarketCodeDto MarketCode { get; set; }
        /// <summary>
        /// Being a HashSet, Networks keeps one entry for a name added twice. With the default
        /// string comparer, matching is ordinal and case-sensitive.
        /// </summary>
        HashSet<String> Networks { get; set; }
        decimal OriginalAmount { get; set; }
        PaymentType PaymentType { get; set; }
        bool PinVerified { get; set; }
        /// <summary>
        /// This matches the type ICustomTransactionFlow.PostHostProcessingAsync returns.
        /// </summary>
        OfflineProcessingResult PostHostProcessingResult { get; set; }
        TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }
        string ReferenceNumber { get; set; }
        /// <summary>
        /// Non-nullable enum, so an unset value reads as Timeout (0).
        /// </summary>
        ReversalReason ReversalReason { get; set; }
        /// <summary>
        /// The only nullable amount here, so null can be told apart from zero tax.
        /// </summary>
        decimal? SalesTaxAmount { get; set; }
        string ServiceCode { get; set; }
        string ShiftId { get; set; }
        SignatureData SignatureData { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        string TicketNumber { get; set; }
        decimal TipAmount { get; set; }
        /// <summary>
        /// TotalAmount is get-only, while OriginalAmount, TipAmount, CashbackAmount and
        /// ConvenienceFeeAmount are settable, so the total cannot be assigned directly.
        /// </summary>
        decimal TotalAmount { get; }
        string TransactionId { get; set; }
        TransactionType TransactionType { get; set; }
        bool IsFleetSupported { get; set; }
    }
}
