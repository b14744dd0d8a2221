/*
 * Gathers what a host transaction needs: card, PIN and account data, entry mode, amounts, clerk
 * and shift ids, industry sections (lodging, auto rental, fleet, healthcare, store card), tokens,
 * EBT values and currency conversion values. Most members are settable; TotalAmount, the gift
 * program values and the healthcare and fleet capability flags are get-only and so derived by
 * implementations.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IHostDataDto : IRequestId
    {
        string AccountNumber { get; set; }
        string EstimatedAmountIndicator { get; set; }
        AddressDto Address { get; set; }
        bool AllowPartialApprovals { get; set; }
        ApplicationSection ApplicationSection { get; set; }
        string ApprovalNumber { get; set; }
        string BinValue { get; set; }
        CardData CardData { get; set; }
        string CardHolderName { get; set; }
        /// <summary>
        /// Nullable members here and below (CardHolderPresentCode, RecurringPaymentType,
        /// SubmissionType, SalesTaxAmount, EbtType) keep unset apart from every real value,
        /// including a zero sales tax.
        /// </summary>
        CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        PinData CardPinData { get; set; }
        decimal CashbackAmount { get; set; }
        bool CheckForDuplicateTransactions { get; set; }
        string ClerkNumber { get; set; }
        string CommercialCardCustomerCode { get; set; }
        RecurringPaymentType? RecurringPaymentType { get; set; }
        SubmissionType? SubmissionType { get; set; }
        string NetworkTransactionID { get; set; }
        decimal ConvenienceFeeAmount { get; set; }
        CredentialsSection Credentials { get; set; }
        EmvFallbackType EmvFallback { get; set; }
        TransactionDataEntryModeDto EntryMode { get; set; }
        string ExpirationMonth { get; set; }
        string ExpirationYear { get; set; }
        LodgingDto Lodging { get; set; }
        IAutoRentalDto AutoRental { get; set; }
        bool IsCardHealthcareCapable { get; }
        ILaneContext Lane { get; set; }
        MarketCodeDto MarketCode { get; set; }
        decimal OriginalAmount { get; set; }
        PaymentAccountProperties PaymentAccount { get; set; }
        PaymentType PaymentType { get; set; }
        string ReferenceNumber { get; set; }
        decimal? SalesTaxAmount { get; set; }
        string ShiftId { get; set; }
        string TicketNumber { get; set; }
        decimal TipAmount { get; set; }
        /// <summary>
        /// Get-only, unlike OriginalAmount, TipAmount, CashbackAmount, ConvenienceFeeAmount and
        /// CreditSurchargeAmount, which steps assign directly.
        /// </summary>
        decimal TotalAmount { get; }
        string TransactionId { get; set; }
        TransactionType TransactionType { get; set; }
        HealthcareDto Healthcare { get; set; }
        StoreCardDto StoreCard { get; set; }
        EbtTypeSelection? EbtType { get; set; }
        string EbtVoucherNumber { get; set; }
        string PinlessPosConversionIndicator { get; set; }
        Token Token { get; set; }
        /// <summary>
        /// Both gift program members are get-only, so host steps read them but cannot set them
        /// through this interface.
        /// </summary>
        GiftProgramTypes GiftProgramType { get; }
        string GiftCardProgram { get; }
        DebitAccountType DebitAccountType { get; set; }
        TestModeDto CurrentEnvironment { get; set; }
        decimal CreditSurchargeAmount { get; set; }
        bool InvokeManualEntry { get; set; }
        /// <summary>
        /// All four conversion values are strings, DCCRequested included, so any numeric or flag
        /// handling happens outside this type.
        /// </summary>
        string ForeignTransactionAmount { get; set; }
        string ForeignCurrencyCode { get; set; }
        string ConversionRate { get; set; }
        string DCCRequested { get; set; }
        FleetDto Fleet { get; set; }
        bool IsCardFleetCapable { get; }
    }
}
