/*
 * Holds the state of a refund transaction in one shared instance. It implements twenty-one
 * interfaces, including the store-and-forward ones, so each consumer works on the same object
 * through a narrow view. Beside plain auto-properties for card, amount, host and response data, it
 * derives card capability from BinFlags, switching credit capability to CardData for quick chip.
 * Its "only" flags rule out EBT as well as credit, debit and gift. It also adds the amounts into
 * TotalAmount and decides whether only credit may be processed, from Action, IsHostOnline and the
 * lane's store mode. No member has an initializer, so every reference-typed member is null until
 * assigned.
 */
namespace TriPos.Pipeline.Pipelines.Dto
{
    using System;
    using System.Collections.Generic;

    using Hosts.Interfaces;

    using Pipeline.Common;

    using Pipelines.Operations;

    using Processes.Transactions.BinLookup;
    using Processes.Transactions.CustomFlows;

    using Shared.Common;
    using Shared.Models;
    using Shared.Requests;

    using TransactionType = Shared.Common.TransactionType;

    public class CardRefundPipelineDto :
        IObtainCardDataDto,
        IStoreAndForwardDto,
        IRequestId,
        IBuildEmvTransactionProcessResponseDto,
        IBuildTransactionProcessResponseDto,
        IGetPaymentTypeForRefundDto,
        IUserInteractionDto,
        IProcessCardDataDto,
        IInitializePipelineDto,
        IEmvTransactionFlowDto,
        ITransactionPipelineDto,
        IPreHostProcessingDto,
        IDelayedHostProcessingDto,
        IHostDataDto,
        IPinPadPostHostProcessingDto,
        IStorableTransaction,
        ICashbackCapableDto,
        IEbtTypeDto,
        IGetPaymentTypeDto,
        ICompleteEmvTransactionDto,
        IQuickChipPreReadDto
    {
        public TransactionRequestTransactionSection Transaction { get; set; }
        public string Action { get; set; }
        public string AccountNumber { get; set; }
        public string BinFileName { get; set; }
        public BinFlag BinFlags { get; set; }
        public AddressDto Address { get; set; }
        public string TicketNumber { get; set; }
        /// <summary>
        /// Only the two balance-inquiry types need no amount; every other TransactionType does.
        /// </summary>
        public bool IsAmountNotRequired => TransactionType == TransactionType.BalanceInquiry || TransactionType == TransactionType.StandAloneBalance;
        /// <summary>
        /// A PIN is required for every TransactionType except ManualLater.
        /// </summary>
        public bool IsPinRequired => TransactionType != TransactionType.ManualLater;
        public bool AllowPartialApprovals { get; set; }
        public string BinValue { get; set; }
        public CardData CardData { get; set; }
        public CustomTransactionFlow CustomFlow { get; set; }
        public PinData CardPinData { get; set; }
        public SecurityCodeData CardSecurityCodeData { get; set; }
        public decimal CashbackAmount { get; set; }
        
        public CashbackOptionsDto CashbackOptions { get; set; }
        public decimal RequestedCashbackAmount { get; set; }
        public string ApprovalNumber { get; set; }

        /// <summary>
        /// Null options give false. Otherwise the result is true when SelectionAmounts has
        /// non-whitespace text or ManualEntry is set, so " " with ManualEntry null gives false.
        /// </summary>
        public bool IsCashbackAllowed
        {
            get
            {
                if (CashbackOptions == null)
                {
                    return false;
                }

                return !string.IsNullOrWhiteSpace(this.CashbackOptions.SelectionAmounts) || this.CashbackOptions.ManualEntry != null;
            }
        }

        public bool CheckForDuplicateTransactions { get; set; }
        public TipOptionsDto TipOptions { get; set; }
        public string ClerkNumber { get; set; }
        public string CommercialCardCustomerCode { get; set; }
        public RecurringPaymentType? RecurringPaymentType { get; set; }

        public decimal CreditSaleSignatureThresholdAmount { get; set; }
        public decimal CreditSurchargeAmount { get; set; }
        
        public SubmissionType? SubmissionType { get; set; }
        public string NetworkTransactionID { get; set; }
        public decimal ConvenienceFeeAmount { get; set; }
        public ApplicationSection Application { get; set; }
        public CredentialsSection Credentials { get; set; }
        public EmvFallbackType EmvFallback { get; set; }
        public DebitAccountType DebitAccountType { get; set; }
        public bool ConfirmEbtType { get; set; }
        public bool IsPinPadInteractiveMode { get; set; }
        public TransactionDataEntryModeDto EntryMode { get; set; }
        public bool AllowDebit { get; set; }
        /// <summary>
        /// Mirrors AllowDebit and cannot be set on its own.
        /// </summary>
        public bool IsDebitAllowed => this.AllowDebit;
        public bool AllowEbtFoodStamp { get; set; }
        public bool AllowEbtCashBenefit { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public HashSet<string> Networks { get; set; }
        public MarketCodeDto MarketCode { get; set; }
        public LodgingDto Lodging { get; set; }
        public string ReferenceNumber { get; set; }
        public decimal? SalesTaxAmount { get; set; }
        public string RequestId { get; set; }
        public string ShiftId { get; set; }
        public IHostResponse HostResponse { get; set; }
        /// <summary>
        /// For a quick-chip transaction the answer comes from CardData, which must then be
        /// non-null, or reading this throws NullReferenceException. Otherwise CheckCard counts as
        /// credit as well as debit.
        /// </summary>
        public bool IsCardCreditCapable
        {
            get
            {
                if (this.IsQuickChip)
                {
                    return this.CardData.IsCardCreditCapable;
                }

                return this.BinFlags.HasFlag(BinFlag.CreditCard) || this.BinFlags.HasFlag(BinFlag.CheckCard);
            }
        }

        /// <summary>
        /// Each "only" flag excludes the other three kinds, EBT included. Debit, gift and EBT
        /// capability always come from BinFlags. So for a quick-chip card whose CardData says
        /// credit-capable but whose flags hold only DebitCard, both capabilities are true and
        /// neither only-flag is.
        /// </summary>
        public bool IsCardCreditOnly => this.IsCardCreditCapable && !this.IsCardDebitCapable && !this.IsCardGiftCapable && !this.IsCardEbtCapable;
        public bool IsCardDebitCapable => this.BinFlags.HasFlag(BinFlag.DebitCard) || this.BinFlags.HasFlag(BinFlag.CheckCard);
        public bool IsCardDebitOnly => this.IsCardDebitCapable && !this.IsCardCreditCapable && !this.IsCardGiftCapable && !this.IsCardEbtCapable;
        public bool IsCardHealthcareCapable => this.BinFlags.HasFlag(BinFlag.HsaFsaAccount);
        public bool IsCardGiftCapable => this.BinFlags.HasFlag(BinFlag.GiftCard);
        public bool IsCardGiftOnly => this.IsCardGiftCapable && !this.IsCardCreditCapable && !this.IsCardDebitCapable && !this.IsCardEbtCapable;
        public bool IsCardEbtCapable => this.BinFlags.HasFlag(BinFlag.Ebt);

        /// <summary>
        /// Always computed from the flags. The setter discards whatever is assigned, so writes to
        /// this property have no effect.
        /// </summary>
        public bool IsCardEbtOnly 
        { 
            get { return this.IsCardEbtCapable && !this.IsCardCreditCapable && !this.IsCardDebitCapable && !this.IsCardGiftCapable; }
            set { }
        }

        public bool IsCardFleetCapable => this.BinFlags.HasFlag(BinFlag.FleetCard);

        public ILaneContext Lane { get; set; }
        public decimal OriginalAmount { get; set; }

        public PaymentType PaymentType { get; set; }
        public string ServiceCode { get; set; }
        /// <summary>
        /// True only when the BIN allows debit and PaymentType is Debit.
        /// </summary>
        public bool IsTransactionDebit => this.IsCardDebitCapable && this.PaymentType == PaymentType.Debit;
        public bool PinVerified { get; set; }
        public bool PinBypassed { get; set; }
        public SignatureData SignatureData { get; set; }
        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }
        public decimal TipAmount { get; set; }
        public decimal TransactionAmount
        {
            get;
            set;
        }

        /// <summary>
        /// Adds OriginalAmount, ConvenienceFeeAmount, TipAmount and CashbackAmount only, so 50 + 1
        /// + 0 + 0 = 51. Surcharge, sales tax and TransactionAmount are left out.
        /// </summary>
        public decimal TotalAmount =>
            this.OriginalAmount +
            this.ConvenienceFeeAmount +
            this.TipAmount +
            this.CashbackAmount ;
            
        public string TransactionId { get; set; }
        public SignatureStatusCodeDto SignatureStatusCode { get; set; }
        public TransactionType TransactionType { get; set; }
        public PaymentAccountProperties PaymentAccount { get; set; }
        public CardDataEntryMethods UnsupportedEntryMethods { get; set; }
        public ApplicationSection ApplicationSection { get; set; }
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        public TransactionProcessResponse Response { get; set; }
        public OfflineProcessingResult PostHostProcessingResult { get; set; }
        public HealthcareDto Healthcare { get; set; }
        public bool HasBinEntry { get; set; }
        public bool IsUnattended { get; set; }
        public string CardHolderName { get; set; }
        public StoreCardDto StoreCard { get; set; }
        public IAutoRentalDto AutoRental { get; set; }
        public EbtTypeSelection? EbtType { get; set; }
        public string EbtVoucherNumber { get; set; }

        public bool ConfirmOriginalAmount { get; set; }

        public bool InvokeManualEntry { get; set; }
        public bool DisplayTransactionAmount { get; set; }

        public bool NonFinancialExpected { get; set; }
        public NonFinancialCardDto NonFinancialCard { get; set; }
        public decimal FoodStampAmount { get; set; }
        public string PinlessPosConversionIndicator { get; set; }

        /// <summary>
        /// True only for a positive ProvisionalAmount; zero and negative amounts give false.
        /// </summary>
        public bool ProvisionalAmountSupplied => !(ProvisionalAmount == decimal.Zero) && ProvisionalAmount > decimal.Zero;
        public decimal ProvisionalAmount { get; set; }
        public bool IsPreRead { get; set; }
        public bool IsQuickChip { get; set; }
        /// <summary>
        /// IsHostOnline is read by IsCreditOnlyEndPoint below.
        /// </summary>
        public bool IsHostOnline { get; set; }
        public bool TransactionStored { get; set; }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the test reads: Action equals "store", or the host
        /// is offline and StoreMode is CreditOnly. The comparison is case-sensitive. Action "store"
        /// returns true without touching Lane, and an online host also skips the lane config. Only
        /// an offline host with any other Action reads Lane.Config.Transaction.Store, which must
        /// then be non-null. For example, Action null, host offline and CreditOnly give true, while
        /// the same values with the host online give false.
        /// </summary>
        public bool IsCreditOnlyEndPoint
        {
            get
            {
                if (this.Action == "store" || !this.IsHostOnline && this.Lane.Config.Transaction.Store.StoreMode == StoreForwardModeDto.CreditOnly)
                {
                    return true;
                }

                return false;
            }
        }

        public PaymentType[] AllowedPaymentTypes { get; set; }
        public Token Token { get; set; }
        public string CurrencyCode { get; }
        /// <summary>
        /// Settable here, unlike in the force DTO. CurrencyCode stays get-only and reads null.
        /// </summary>
        public GiftProgramTypes GiftProgramType { get; set; }
        public string GiftCardProgram { get; set; }
        public TestModeDto CurrentEnvironment { get; set; }
        public bool CheckForPreReadId { get; set; }
        public string ForeignTransactionAmount { get; set; }
        public string ForeignCurrencyCode { get; set; }
        public string ConversionRate { get; set; }
        public string DCCRequested { get; set; }
        public FleetDto Fleet { get; set; }
        public string EstimatedAmountIndicator { get; set; }
        public bool RejectOfflineApproval { get; set; }
    }
}
