/*
 * The transaction-flow contract spans card and entry data, amounts and cashback, PIN and signature
 * state, fleet data, merchant credentials and reference numbers. Many of its flags and amounts are
 * get-only, so steps read them rather than set them through this interface.
 * IGetFleetPromptData.GetFleetPromptDataAsync receives an instance of it together with a lane
 * context.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto {
    public interface ITransactionFlowDto : IRequestId {
        CardData CardData { get; set; }
        CustomTransactionFlow CustomFlow { get; set; }
        TransactionDataEntryModeDto EntryMode { get; set; }
        bool IsCardDebitOnly { get; }
        bool IsCardFleetCapable { get; }
        ILaneContext Lane { get; set; }
        PaymentType PaymentType { get; set; }
        string Action { get; set; }
        string AccountNumber { get; set; }
        AddressDto Address { get; set; }
        bool AllowPartialApprovals { get; set; }
        bool CheckForDuplicateTransactions { get; set; }
        PinData CardPinData { get; set; }
        SecurityCodeData CardSecurityCodeData { get; set; }
        /// <summary>
        /// Setting CashbackAmount is not gated by this contract. IsCashbackAllowed is a separate
        /// get-only member a step can consult first.
        /// </summary>
        decimal CashbackAmount { get; set; }
        CashbackOptionsDto CashbackOptions { get; set; }
        decimal CreditSaleSignatureThresholdAmount { get; set; }
        bool IsPinPadInteractiveMode { get; set; }
        bool IsTransactionDebit { get; }
        /// <summary>
        /// Nullable enum: null is a valid state, so callers must check HasValue before reading the
        /// value.
        /// </summary>
        EbtTypeSelection? EbtType { get; }
        bool PinVerified { get; set; }
        SignatureData SignatureData { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }
        decimal TotalAmount { get; }
        /// <summary>
        /// Unlike ITransactionPipelineDto and ITransactionData, OriginalAmount and TipAmount are
        /// get-only here, so steps that work through this interface cannot change the amounts.
        /// </summary>
        decimal OriginalAmount { get; }
        decimal TipAmount { get; }
        TransactionType TransactionType { get; set; }
        ApplicationSection ApplicationSection { get; set; }
        /// <summary>
        /// Nullable enum, so null must be handled alongside every defined code.
        /// </summary>
        CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        string ClerkNumber { get; set; }
        decimal ConvenienceFeeAmount { get; set; }
        CredentialsSection Credentials { get; set; }
        MarketCodeDto MarketCode { get; set; }
        string ReferenceNumber { get; set; }
        string ShiftId { get; set; }
        string TicketNumber { get; set; }
        string ApprovalNumber { get; set; }
        bool IsCashbackAllowed { get; }
        FleetDto Fleet { get; set; }
        bool IsQuickChip { get; }
        bool RejectOfflineApproval { get; set; }
        /// <summary>
        /// A balance inquiry carries no amount to prompt for.
        /// </summary>
        bool IsAmountNotRequired { get; }
        /// <summary>
        /// Every EBT request takes a PIN except a manual-later voucher.
        /// </summary>
        bool IsPinRequired { get; }
    }
}
