/*
 * Carries the inputs for starting an authorization as one mutable set of properties, seen by
 * pipeline code through the six interfaces it implements: auto rental, EBT type, payment type,
 * request id, cashback and quick-chip pre-read. Apart from one derived flag, every member is a
 * plain auto-property. The three request sections and the healthcare and payment-account objects
 * start as fresh instances, so code can read their members without a null check unless a caller
 * assigns null. Every other reference-typed member starts null.
 */
namespace TriPos.Pipeline.Pipelines.Dto
{
    using System;

    using Pipeline.Common;

    using Processes.Transactions.BinLookup;
    using Processes.Transactions.CustomFlows;


    using Shared.Common;
    using Shared.Models;
    using Shared.Requests;

    using TransactionType = Shared.Common.TransactionType;

    public class AuthorizationInitializeDto :
        IAutoRentalCapableDto,
        IEbtTypeDto,
        IGetPaymentTypeDto,
        IRequestId,
        ICashbackCapableDto,
        IQuickChipPreReadDto
    {
        /// <summary>
        /// IsCardEbtOnly is settable here, while the other card-capability flags further down are
        /// get-only.
        /// </summary>
        public bool IsCardEbtOnly { get; set; }
        public ILaneContext Lane { get; set; }
        public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }
        public bool AllowPartialApprovals { get; set; }
        public string Action { get; set; }
        public StoreCardDto StoreCard { get; set; }
        public IAutoRentalDto AutoRental { get; set; }
        public string ClerkNumber { get; set; }
        public bool NonFinancialExpected { get; set; }
        public decimal CreditSaleSignatureThresholdAmount { get; set; }
        public string CommercialCardCustomerCode { get; set; }
        public RecurringPaymentType? RecurringPaymentType { get; set; }
        public SubmissionType? SubmissionType { get; set; }
        public string NetworkTransactionID { get; set; }
        public decimal ConvenienceFeeAmount { get; set; }
        public LodgingDto Lodging { get; set; }
        public string RequestId { get; set; }
        public decimal? SalesTaxAmount { get; set; }
        public string ShiftId { get; set; }
        public bool AllowEbtCashBenefit { get; set; }
        public bool ConfirmOriginalAmount { get; set; }
        public string TicketNumber { get; set; }
        public MarketCodeDto MarketCode { get; set; }
        /// <summary>
        /// Created with the object, like Healthcare and PaymentAccount below, so these sections are
        /// never null unless a caller assigns null to them.
        /// </summary>
        public ApplicationSection Application { get; set; } = new ApplicationSection();
        public CredentialsSection Credentials { get; set; } = new CredentialsSection();
        public TransactionRequestTransactionSection Transaction { get; set; } = new TransactionRequestTransactionSection();
        public bool CheckForDuplicateTransactions { get; set; }
        public TipOptionsDto TipOptions { get; set; }
        public bool InvokeManualEntry { get; set; }
        public bool DisplayTransactionAmount { get; set; }
        public bool ConfirmEbtType { get; set; }
        public TransactionDataEntryModeDto EntryMode { get; set; }
        public EmvFallbackType EmvFallback { get; set; }
        public bool AllowDebit { get; set; }
        public bool AllowEbtFoodStamp { get; set; }
        public HealthcareDto Healthcare { get; set; } = new HealthcareDto();
        public PaymentAccountProperties PaymentAccount { get; set; } = new PaymentAccountProperties();
        /// <summary>
        /// These are get-only auto-properties with no initializer, and the class declares no
        /// constructor, so each of these card-capability flags reads false on every instance.
        /// </summary>
        public bool IsCardDebitOnly { get; }
        public bool IsCardCreditCapable { get; }
        public bool IsCardDebitCapable { get; }
        public bool IsCardGiftCapable { get; }
        public bool IsCardGiftOnly { get; }
        public bool IsCardEbtCapable { get; }
        public bool IsCardFleetCapable { get; }
        public PaymentType PaymentType { get; set; }
        public bool PinBypassed { get; set; }
        public bool PinVerified { get; set; }
        public SignatureData SignatureData { get; set; }
        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        public TransactionType TransactionType { get; set; }
        /// <summary>
        /// Nullable, so an unset EBT selection reads null rather than the enum's first member.
        /// </summary>
        public EbtTypeSelection? EbtType { get; set; }
        public decimal FoodStampAmount { get; set; }
        public decimal OriginalAmount { get; set; }
        public CardData CardData { get; set; }
        public PinData CardPinData { get; set; }
        /// <summary>
        /// Also get-only with no initializer, so this reads false whatever CashbackOptions holds.
        /// </summary>
        public bool IsCashbackAllowed { get; }
        public decimal CashbackAmount { get; set; }
        public CashbackOptionsDto CashbackOptions { get; set; }

        public decimal RequestedCashbackAmount { get; set; }

        /// <summary>
        /// True only for a positive amount: 0 gives false, -5 gives false and 12.50 gives true. The
        /// greater-than test alone settles it, since zero fails both tests.
        /// </summary>
        public bool ProvisionalAmountSupplied => !(ProvisionalAmount == decimal.Zero) && ProvisionalAmount > decimal.Zero;
        public decimal ProvisionalAmount { get; set; }
        public decimal TipAmount { get; set; }
        public decimal TransactionAmount { get; set; }
        public bool IsPinPadInteractiveMode { get; set; }
        public bool IsPreRead { get; set; }
        public bool IsQuickChip { get; set; }
        public TransactionTokenTypeDto GetTokenType { get; set; }
        /// <summary>
        /// Get-only with no initializer, so this stays null.
        /// </summary>
        public string CurrencyCode { get; }
        public string EstimatedAmountIndicator { get; set; }
        public string PinlessPosConversionIndicator { get; set; }
        public bool CheckForPreReadId { get; set; }
        public decimal CreditSurchargeAmount { get; set; }
        public FleetDto Fleet { get; set; }
    }
}
