/*
 * Collects the full request and working state for a quick chip pre-read: application, credentials
 * and transaction sections, industry data (healthcare, lodging, auto rental, fleet, store card),
 * cashback, tip, EBT and signature options, card and PIN data, and the payment type, PIN and
 * signature results later steps fill in. Unlike the other DTOs it does not extend IRequestId;
 * RequestId is declared here directly as a settable string.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Pipeline.Common;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IQuickChipPreReadDto
    {
        ApplicationSection Application { get; set; }
        CredentialsSection Credentials { get; set; }
        ILaneContext Lane { get; set; }
        TransactionRequestTransactionSection Transaction { get; set; }
        string Action { get; set; }
        string RequestId { get; set; }
        HealthcareDto Healthcare { get; set; }
        LodgingDto Lodging { get; set; }
        TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }
        decimal ConvenienceFeeAmount { get; set; }
        bool AllowPartialApprovals { get; set; }
        MarketCodeDto MarketCode { get; set; }
        string TicketNumber { get; set; }
        string ShiftId { get; set; }
        bool AllowDebit { get; set; }
        bool AllowEbtFoodStamp { get; set; }
        bool AllowEbtCashBenefit { get; set; }
        bool ConfirmOriginalAmount { get; set; }
        /// <summary>
        /// Get-only, while CashbackAmount and RequestedCashbackAmount are separately settable, so
        /// permission and amounts are tracked apart.
        /// </summary>
        bool IsCashbackAllowed { get; }
        decimal CashbackAmount { get; set; }
        CashbackOptionsDto CashbackOptions { get; set; }
        decimal RequestedCashbackAmount { get; set; }
        bool CheckForDuplicateTransactions { get; set; }
        TipOptionsDto TipOptions { get; set; }
        decimal CreditSaleSignatureThresholdAmount { get; set; }
        string CommercialCardCustomerCode { get; set; }
        RecurringPaymentType? RecurringPaymentType { get; set; }
        SubmissionType? SubmissionType { get; set; }
        string NetworkTransactionID { get; set; }
        StoreCardDto StoreCard { get; set; }
        IAutoRentalDto AutoRental { get; set; }
        bool InvokeManualEntry { get; set; }
        bool DisplayTransactionAmount { get; set; }
        bool ConfirmEbtType { get; set; }
        bool IsPinPadInteractiveMode { get; set; }
        /// <summary>
        /// Nullable, so null is a distinct unset state apart from any EbtTypeSelection member.
        /// </summary>
        EbtTypeSelection? EbtType { get; set; }
        decimal FoodStampAmount { get; set; }
        decimal OriginalAmount { get; set; }
        /// <summary>
        /// Settable here, unlike the get-only card capability flags that follow and the get-only
        /// IsCardEbtOnly on IGetPaymentTypeDto.
        /// </summary>
        bool IsCardEbtOnly { get; set; }
        TransactionDataEntryModeDto EntryMode { get; set; }
        EmvFallbackType EmvFallback { get; set; }
        bool IsCardDebitOnly { get; }
        bool IsCardCreditCapable { get; }
        bool IsCardDebitCapable { get; }
        bool IsCardGiftCapable { get; }
        bool IsCardGiftOnly { get; }
        bool IsCardEbtCapable { get; }
        bool IsCardFleetCapable { get; }
        PaymentType PaymentType { get; set; }
        bool PinBypassed { get; set; }
        bool PinVerified { get; set; }
        SignatureData SignatureData { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        TransactionType TransactionType { get; set; }
        string ClerkNumber { get; set; }
        bool NonFinancialExpected { get; set; }
        CardData CardData { get; set; }
        PinData CardPinData { get; set; }
        /// <summary>
        /// Get-only, paired with the settable ProvisionalAmount below.
        /// </summary>
        bool ProvisionalAmountSupplied { get; }
        decimal ProvisionalAmount { get; set; }
        decimal TipAmount { get; set; }
        decimal TransactionAmount { get; set; }
        /// <summary>
        /// Two independent flags, so a request can be marked pre-read, quick chip, both or neither.
        /// </summary>
        bool IsPreRead { get; set; }
        bool IsQuickChip { get; set; }
        /// <summary>
        /// Get-only, so the implementation supplies the currency code.
        /// </summary>
        string CurrencyCode { get; }
        string PinlessPosConversionIndicator { get; set; }
        bool CheckForPreReadId { get; set; }
        FleetDto Fleet { get; set; }
    }
}
