/*
 * Holds the request state for a card refund while it is initialized, with the same kinds of data
 * as the force-initialize DTO: lane and request identity, credentials, amounts, card, PIN,
 * cashback, tip, EBT, healthcare, fleet and signature details, plus a token type setting. It has
 * no behavior beyond one derived flag and is used through the five interfaces it implements.
 * Unlike the force DTO, it starts with StoreCard and Fleet already created, and it carries an
 * AutoRental property without implementing the auto-rental interface.
 */
using System;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    /// <summary>
    /// Consumers typed against any of these interfaces share this one instance, so a value written
    /// through one interface is visible through the others.
    /// </summary>
    public class CardRefundInitializeDto :
        IEbtTypeDto,
        IGetPaymentTypeDto,
        IRequestId,
        ICashbackCapableDto,
        IQuickChipPreReadDto
    {
        public ILaneContext Lane { get; set; }

        public string Action { get; set; }

        public string RequestId { get; set; }

        /// <summary>
        /// Application, Credentials, Transaction, Healthcare, StoreCard and Fleet start as new
        /// objects, so their nested fields can be written directly; CardData, CardPinData,
        /// CashbackOptions, Lodging and the other object properties start null.
        /// </summary>
        public ApplicationSection Application { get; set; } = new ApplicationSection();

        public CardData CardData { get; set; }

        public PinData CardPinData { get; set; }

        public CashbackOptionsDto CashbackOptions { get; set; }

        public LodgingDto Lodging { get; set; }

        public bool AllowPartialApprovals { get; set; }

        public string ClerkNumber { get; set; }

        public string ShiftId { get; set; }

        public string TicketNumber { get; set; }

        public decimal ConvenienceFeeAmount { get; set; }

        public CredentialsSection Credentials { get; set; } = new CredentialsSection();

        public TransactionRequestTransactionSection Transaction { get; set; } = new TransactionRequestTransactionSection();

        public bool NonFinancialExpected { get; set; }

        public EmvFallbackType EmvFallback { get; set; }

        public TransactionDataEntryModeDto EntryMode { get; set; }

        /// <summary>
        /// Get-only and never assigned, so this flag and the other get-only capability flags below
        /// read false on every instance; only IsCardEbtOnly can be set.
        /// </summary>
        public bool IsCardCreditCapable { get; }

        public bool IsCardDebitOnly { get; }

        public bool IsCardDebitCapable { get; }

        public bool IsCardGiftCapable { get; }

        public bool IsCardGiftOnly { get; }

        public bool IsCardEbtCapable { get; }

        public bool IsCardEbtOnly { get; set; }

        public bool IsCardFleetCapable { get; }

        public HealthcareDto Healthcare { get; set; } = new HealthcareDto();

        public MarketCodeDto MarketCode { get; set; }

        public bool InvokeManualEntry { get; set; }

        public bool DisplayTransactionAmount { get; set; }

        public bool ConfirmEbtType { get; set; }

        public EbtTypeSelection? EbtType { get; set; }

        public decimal FoodStampAmount { get; set; }

        public decimal OriginalAmount { get; set; }

        public PaymentType PaymentType { get; set; }

        public bool PinBypassed { get; set; }

        public bool PinVerified { get; set; }

        public SignatureData SignatureData { get; set; }

        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }

        public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }

        public TransactionType TransactionType { get; set; }

        public StoreCardDto StoreCard { get; set; } = new StoreCardDto();

        /// <summary>
        /// Get-only and never assigned, so cashback always reads as not allowed here; CurrencyCode
        /// below likewise always reads null.
        /// </summary>
        public bool IsCashbackAllowed { get; }

        public decimal CashbackAmount { get; set; }

        public decimal RequestedCashbackAmount { get; set; }

        public bool IsPinPadInteractiveMode { get; set; }

        public bool AllowDebit { get; set; }

        public bool AllowEbtFoodStamp { get; set; }
        public bool AllowEbtCashBenefit { get; set; }
        public bool ConfirmOriginalAmount { get; set; }

        /// <summary>
        /// True only for a strictly positive amount: 0 gives false, -2.00 fails the second test and
        /// gives false, and 8.75 gives true.
        /// </summary>
        public bool ProvisionalAmountSupplied => ProvisionalAmount != decimal.Zero && ProvisionalAmount > decimal.Zero;

        public decimal ProvisionalAmount { get; set; }

        public decimal TipAmount { get; set; }

        public decimal TransactionAmount { get; set; }

        public bool IsPreRead { get; set; }

        public bool IsQuickChip { get; set; }

        /// <summary>
        /// Among the three DTOs here, only this refund DTO carries a token type setting.
        /// </summary>
        public TransactionTokenTypeDto GetTokenType { get; set; }

        public string CurrencyCode { get; }

        public bool CheckForDuplicateTransactions { get; set; }

        public TipOptionsDto TipOptions { get; set; }

        public decimal CreditSaleSignatureThresholdAmount { get; set; }

        public string CommercialCardCustomerCode { get; set; }

        /// <summary>
        /// Null means unset for these nullable enums, as with EbtType above.
        /// </summary>
        public RecurringPaymentType? RecurringPaymentType { get; set; }

        public SubmissionType? SubmissionType { get; set; }

        public string NetworkTransactionID { get; set; }

        public IAutoRentalDto AutoRental { get; set; }

        public string PinlessPosConversionIndicator { get; set; }

        public bool CheckForPreReadId { get; set; }

        /// <summary>
        /// Created up front so that fleet fields can be filled in without a null check; the force
        /// DTO leaves Fleet null instead.
        /// </summary>
        public FleetDto Fleet { get; set; } = new FleetDto();
    }
}
