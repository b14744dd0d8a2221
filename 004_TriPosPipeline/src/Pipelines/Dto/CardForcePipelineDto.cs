/*
 * Holds the state of a force transaction in one shared instance. It implements twenty-one pipeline
 * interfaces, so each consumer sees only the members its interface names. Most members are plain
 * auto-properties: card and BIN data, amounts, host response and the built Response. The derived
 * members turn BinFlags into card-capability answers, add the amounts into TotalAmount, and decide
 * cashback, PIN and amount requirements from CashbackOptions and TransactionType. No member has an
 * initializer, so every reference-typed member, the request sections included, is null until
 * something assigns it.
 */
namespace TriPos.Pipeline.Pipelines.Dto
{
    using System;
    using System.Collections.Generic;

    using Hosts.Interfaces;

    using Pipeline.Common;

    using Processes.Transactions.BinLookup;
    using Processes.Transactions.CustomFlows;

    using Shared.Common;
    using Shared.Models;
    using Shared.Requests;

    using TransactionType = Shared.Common.TransactionType;

    public class CardForcePipelineDto :
        IObtainCardDataDto,
        IRequestId,
        IBuildEmvTransactionProcessResponseDto,
        IBuildTransactionProcessResponseDto,
        IGetPaymentTypeForForceDto,
        IUserInteractionDto,
        IProcessCardDataDto,
        IInitializePipelineDto,
        IEmvTransactionFlowDto,
        ITransactionPipelineDto,
        IPreHostProcessingDto,
        IDelayedHostProcessingDto,
        IHostDataDto,
        IPinPadPostHostProcessingDto,
        IAutoRentalCapableDto,
        ICashbackCapableDto,
        IEbtTypeDto,
        IGetPaymentTypeDto,
        IPreReadPostHostProcessingDto,
        ICompleteEmvTransactionDto,
        IQuickChipPreReadDto
    {
        public TransactionRequestTransactionSection Transaction { get; set; }
        public string Action { get; set; }
        public string AccountNumber { get; set; }
        public AddressDto Address { get; set; }
        public bool AllowPartialApprovals { get; set; }
        public string BinFileName { get; set; }
        public bool AllowDebit { get; set; }
        public BinFlag BinFlags { get; set; }
        /// <summary>
        /// Mirrors AllowDebit, so changing AllowDebit is the only way to change this value.
        /// </summary>
        public bool IsDebitAllowed => AllowDebit;
        public string BinValue { get; set; }
        public CardData CardData { get; set; }
        public CustomTransactionFlow CustomFlow { get; set; }
        public PinData CardPinData { get; set; }
        public SecurityCodeData CardSecurityCodeData { get; set; }
        public decimal CashbackAmount { get; set; }
        public string TicketNumber { get; set; }
        /// <summary>
        /// Only the two balance-inquiry types need no amount; every other TransactionType does.
        /// </summary>
        public bool IsAmountNotRequired => TransactionType == TransactionType.BalanceInquiry || TransactionType == TransactionType.StandAloneBalance;
        /// <summary>
        /// A PIN is required for every TransactionType except ManualLater.
        /// </summary>
        public bool IsPinRequired => TransactionType != TransactionType.ManualLater;
        public decimal RequestedCashbackAmount { get; set; }
        public CashbackOptionsDto CashbackOptions { get; set; }
        public string ApprovalNumber { get; set; }
        /// <summary>
        /// Cashback is allowed only when options exist and offer something: non-blank
        /// SelectionAmounts or a non-null ManualEntry. For example, SelectionAmounts " " with
        /// ManualEntry null gives false, and any non-whitespace SelectionAmounts gives true.
        /// </summary>
        public bool IsCashbackAllowed
        {
            get
            {
                if (CashbackOptions == null)
                {
                    return false;
                }

                if (string.IsNullOrWhiteSpace(this.CashbackOptions.SelectionAmounts) && this.CashbackOptions.ManualEntry == null)
                {
                    return false;
                }

                return true;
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
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public HashSet<string> Networks { get; set; }
        public MarketCodeDto MarketCode { get; set; }
        public LodgingDto Lodging { get; set; }
        public IAutoRentalDto AutoRental { get; set; }
        public string ReferenceNumber { get; set; }
        public decimal? SalesTaxAmount { get; set; }
        public string RequestId { get; set; }
        public string ShiftId { get; set; }
        public IHostResponse HostResponse { get; set; }
        /// <summary>
        /// CheckCard counts as both credit and debit. A card flagged only CreditCard is
        /// credit-only, while a card flagged CheckCard is credit- and debit-capable, so it is
        /// neither credit-only nor debit-only.
        /// </summary>
        public bool IsCardCreditCapable => this.BinFlags.HasFlag(BinFlag.CreditCard) || this.BinFlags.HasFlag(BinFlag.CheckCard);
        /// <summary>
        /// The "only" tests here weigh credit, debit and gift flags alone. A card flagged
        /// CreditCard and Ebt still reads credit-only.
        /// </summary>
        public bool IsCardCreditOnly => this.IsCardCreditCapable && !this.IsCardDebitCapable && !this.IsCardGiftCapable;
        public bool IsCardDebitCapable => this.BinFlags.HasFlag(BinFlag.DebitCard) || this.BinFlags.HasFlag(BinFlag.CheckCard);
        public bool IsCardDebitOnly => this.IsCardDebitCapable && !this.IsCardCreditCapable && !this.IsCardGiftCapable;
        public bool IsCardHealthcareCapable => this.BinFlags.HasFlag(BinFlag.HsaFsaAccount);
        public bool IsCardGiftCapable => this.BinFlags.HasFlag(BinFlag.GiftCard);
        public bool IsCardGiftOnly => this.IsCardGiftCapable && !this.IsCardCreditCapable && !this.IsCardDebitCapable;
        /// <summary>
        /// IsCardEbtOnly is a plain settable value. IsCardEbtCapable is get-only with no
        /// initializer, so it reads false. Neither one is derived from BinFlags.
        /// </summary>
        public bool IsCardEbtOnly { get; set; }
        public bool IsCardEbtCapable { get; }
        public bool IsCardFleetCapable => this.BinFlags.HasFlag(BinFlag.FleetCard);
        public ILaneContext Lane { get; set; }
        public decimal OriginalAmount { get; set; }
        public PaymentAccountProperties PaymentAccount { get; set; }
        public PaymentType PaymentType { get; set; }
        public string ServiceCode { get; set; }
        /// <summary>
        /// True only when the BIN allows debit (DebitCard or CheckCard) and PaymentType is Debit. A
        /// Debit PaymentType on a card without either flag gives false.
        /// </summary>
        public bool IsTransactionDebit => this.IsCardDebitCapable && this.PaymentType == PaymentType.Debit;
        public bool PinVerified { get; set; }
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
        /// Adds the base amount, convenience fee, tip and cashback: 100 + 2.50 + 15 + 20 = 137.50.
        /// CreditSurchargeAmount, SalesTaxAmount and TransactionAmount are not part of the sum.
        /// </summary>
        public decimal TotalAmount =>
            this.OriginalAmount +
            this.ConvenienceFeeAmount +
            this.TipAmount +
            this.CashbackAmount ;
            
        public string TransactionId { get; set; }
        public SignatureStatusCodeDto SignatureStatusCode { get; set; }
        public TransactionType TransactionType { get; set; }
        public ApplicationSection ApplicationSection { get; set; }
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        public TransactionProcessResponse Response { get; set; }
        public OfflineProcessingResult PostHostProcessingResult { get; set; }
        public HealthcareDto Healthcare { get; set; }
        public bool HasBinEntry { get; set; }
        public bool IsUnattended { get; set; }
        public string CardHolderName { get; set; }
        public CardDataEntryMethods UnsupportedEntryMethods { get; set; }

        public StoreCardDto StoreCard { get; set; }
        public EbtTypeSelection? EbtType { get; set; }

        public bool ConfirmOriginalAmount { get; set; }

        public bool InvokeManualEntry { get; set; }
        public bool DisplayTransactionAmount { get; set; }
        public bool NonFinancialExpected { get; set; }
        public NonFinancialCardDto NonFinancialCard { get; set; }
        public bool IsManualEntryAllowed { get; set; }
        public bool PinBypassed { get; set; }
        public bool AllowEbtFoodStamp { get; set; }
        public bool AllowEbtCashBenefit { get; set; }
        public string EbtVoucherNumber { get; set; }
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
        /// Fixed at true for every force instance; nothing can change it.
        /// </summary>
        public bool IsCreditOnlyEndPoint => true;
        public PaymentType[] AllowedPaymentTypes { get; set; }
        public Token Token { get; set; }
        /// <summary>
        /// These three are get-only with no initializer, so the two strings read null and
        /// GiftProgramType reads its enum default on every instance.
        /// </summary>
        public string CurrencyCode { get; }
        public GiftProgramTypes GiftProgramType { get; }
        public string GiftCardProgram { get; }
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
