/*
 * Holds the data for one card sale as it moves through the transaction pipeline. Request fields,
 * card and BIN data, host results and amounts are plain settable properties. Capability checks,
 * the total and the endpoint check have no storage of their own and are worked out from those
 * properties on every read, so they always reflect the latest assignments. For example, card
 * capability follows BinFlags, or CardData when IsQuickChip is set.
 */
using System.Collections.Generic;
using TriPos.Shared.Common;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Hosts.Interfaces;
using TriPos.Shared;
using System;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;

namespace TriPos.Pipeline.Pipelines.Dto
{
    /// <summary>
    /// Implementing the many step-specific interfaces lets this single instance be handed to each
    /// pipeline step typed as the interface that step expects. Every step then reads and writes the
    /// same object.
    /// </summary>
    public class CardSaleTransactionPipelineDto : ITransactionData, IRequestId, IObtainCardDataDto, IBuildEmvTransactionProcessResponseDto, IBuildTransactionProcessResponseDto, IGetPaymentTypeWithHealthcareDto, IGetPaymentTypeDto, IStoreAndForwardDto, IHostDataDto, IUserInteractionDto, IProcessCardDataDto, IInitializePipelineDto, IEmvTransactionFlowDto, ITransactionFlowDto, ITransactionPipelineDto, IPreHostProcessingDto, IDelayedHostProcessingDto, IHostProcessingDto, IPinPadPostHostProcessingDto, IStorableTransaction, IAutoRentalCapableDto, ICashbackCapableDto, IEbtTypeDto, ICompleteEmvTransactionDto, IQuickChipPreReadDto, IConfirmTipAmountDto, IConfirmAmountDto, IConfirmTotalAmountDto, IConfirmOriginalAmountDto, IConfirmConvenienceFeeAmountDto, IConfirmCreditSurchargeAmountDto, IInitializeSignatureStatusDto, IStandardConfirmTipAmountDto, IStandardPreHostProcessingDto, IStandardUserInteractionDto, IStandardDelayedHostProcessingDto, IStandardZipCodeDto, IStandardPinDto, IStandardInitializeSignatureStatusDto, IStandardCheckIfDebitShouldBeConvertedToCreditDto, IDynamicCurrencyConversionDto
    {
        public string Action { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// The 0.00m initializer keeps a scale of two decimal places, so the default formats as
        /// "0.00" rather than "0".
        /// </summary>
        public decimal ProvisionalAmount { get; set; } = 0.00m;
        public string EstimatedAmountIndicator { get; set; }
        public AddressDto Address { get; set; }
        public bool AllowPartialApprovals { get; set; }
        public ApplicationSection ApplicationSection { get; set; }
        /// <summary>
        /// Application and ApplicationSection are separate properties of the same type, so setting
        /// one leaves the other unchanged.
        /// </summary>
        public ApplicationSection Application { get; set; }
        public TransactionRequestTransactionSection Transaction { get; set; }
        public string ApprovalNumber { get; set; }
        public bool IsCashbackAllowed
        {
            // Returns false when no options object is present, or when it has blank
            // SelectionAmounts and a null ManualEntry. For example, SelectionAmounts "  " with
            // ManualEntry null gives false, while empty SelectionAmounts with ManualEntry set
            // gives true.
            get
            {
                // If if has a list of amounts provided for cashback or it allows for manual entry, then lets
                // return true. Else return false
                if (CashbackOptions == null ||
                   (string.IsNullOrWhiteSpace(CashbackOptions.SelectionAmounts) &&
                    CashbackOptions.ManualEntry == null))
                {
                    return false;
                }
                return true;
            }
        }
        public string BinFileName { get; set; }
        public BinFlag BinFlags { get; set; }
        public string BinValue { get; set; }
        public CardData CardData { get; set; }
        public string CardHolderName { get; set; }
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        public CustomTransactionFlow CustomFlow { get; set; }
        public PinData CardPinData { get; set; }
        public SecurityCodeData CardSecurityCodeData { get; set; }
        public decimal CashbackAmount { get; set; }
        public CashbackOptionsDto CashbackOptions { get; set; }
        public bool CheckForDuplicateTransactions { get; set; }
        public string ClerkNumber { get; set; }
        public string CommercialCardCustomerCode { get; set; }
        public RecurringPaymentType? RecurringPaymentType { get; set; }
        public SubmissionType? SubmissionType { get; set; }

        public string NetworkTransactionID { get; set; }
        public decimal ConvenienceFeeAmount { get; set; }
        public CredentialsSection Credentials { get; set; }
        public decimal CreditSaleSignatureThresholdAmount { get; set; }
        public EmvFallbackType EmvFallback { get; set; }
        public DebitAccountType DebitAccountType { get; set; }
        public TransactionDataEntryModeDto EntryMode { get; set; }
        public bool AllowDebit { get; set; }
        /// <summary>
        /// Read-only alias that simply returns AllowDebit.
        /// </summary>
        public bool IsDebitAllowed
        {
            get { return AllowDebit; }
        }
        public bool AllowEbtFoodStamp { get; set; }
        public bool AllowEbtCashBenefit { get; set; }
        public bool ConfirmOriginalAmount { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public LodgingDto Lodging { get; set; }
        public IAutoRentalDto AutoRental { get; set; }
        public IHostResponse HostResponse { get; set; }
        public bool IsCardCreditCapable
        {
            get
            {
                // For QuickChip reads the answer comes from CardData instead of the BIN flags, so
                // CardData must be set whenever IsQuickChip is true.
                if (IsQuickChip)
                {
                    return (CardData.IsCardCreditCapable);
                }
                // A CheckCard flag counts as credit-capable here and as debit-capable in
                // IsCardDebitCapable. A card flagged only CheckCard is therefore neither
                // credit-only nor debit-only.
                return BinFlags.HasFlag(BinFlag.CreditCard) || BinFlags.HasFlag(BinFlag.CheckCard);
            }
        }
        public bool IsCardDebitCapable
        {
            get { return BinFlags.HasFlag(BinFlag.DebitCard) || BinFlags.HasFlag(BinFlag.CheckCard); }
        }
        public bool IsCardDebitOnly
        {
            // Every "only" check needs its own capability and none of the other three among
            // credit, debit, gift and EBT. Healthcare and fleet flags are ignored. For example,
            // DebitCard plus HsaFsaAccount still counts as debit-only.
            get { return IsCardDebitCapable && (!IsCardCreditCapable && !IsCardGiftCapable && !IsCardEbtCapable); }
        }
        public bool IsCardCreditOnly
        {
            get { return IsCardCreditCapable && (!IsCardDebitCapable && !IsCardGiftCapable && !IsCardEbtCapable); }
        }
        public bool IsCardHealthcareCapable
        {
            get { return BinFlags.HasFlag(BinFlag.HsaFsaAccount); }
        }
        public bool IsCardGiftCapable
        {
            get { return BinFlags.HasFlag(BinFlag.GiftCard); }
        }
        public bool IsCardGiftOnly
        {
            get { return (IsCardGiftCapable && (!IsCardCreditCapable && !IsCardDebitCapable && !IsCardEbtCapable)); }
        }
        public bool IsCardEbtCapable
        {
            get { return BinFlags.HasFlag(BinFlag.Ebt); }
        }
        public bool IsCardFleetCapable
        {
            get { return BinFlags.HasFlag(BinFlag.FleetCard); }
        }
        public bool IsCardEbtOnly
        {
            // The setter discards any assigned value, so this always reflects the current flags.
            get { return IsCardEbtCapable && (!IsCardCreditCapable && !IsCardDebitCapable && !IsCardGiftCapable); }
            set { }
        }
        public bool ConfirmEbtType { get; set; }
        public bool IsPinPadInteractiveMode { get; set; }
        public bool IsTransactionDebit
        {
            // Both conditions must hold: a debit-capable BIN alone, or PaymentType Debit on a card
            // without a debit or check flag, gives false.
            get { return IsCardDebitCapable && PaymentType == PaymentType.Debit; }
        }
        public ILaneContext Lane { get; set; }
        public MarketCodeDto MarketCode { get; set; }
        /// <summary>
        /// As a HashSet, adding a network name that is already present has no effect.
        /// </summary>
        public HashSet<string> Networks { get; set; }
        public decimal OriginalAmount { get; set; }
        public PaymentAccountProperties PaymentAccount { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool PinVerified { get; set; }
        public bool PinBypassed { get; set; }
        public string ReferenceNumber { get; set; }
        public string RequestId { get; set; }
        public decimal? SalesTaxAmount { get; set; }
        public string ServiceCode { get; set; }
        public SignatureData SignatureData { get; set; }
        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
        public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }
        public string ShiftId { get; set; }
        public string TicketNumber { get; set; }
        /// <summary>
        /// Only the two balance-inquiry types skip the amount, and every type except ManualLater
        /// requires a PIN.
        /// </summary>
        public bool IsAmountNotRequired => TransactionType == TransactionType.BalanceInquiry || TransactionType == TransactionType.StandAloneBalance;
        public bool IsPinRequired => TransactionType != TransactionType.ManualLater;
        public decimal RequestedCashbackAmount { get; set; }
        public bool NonFinancialExpected { get; set; }
        public NonFinancialCardDto NonFinancialCard { get; set; }
        public decimal TipAmount { get; set; }
        public decimal TotalAmount
        {
            get
            {
                // Summed afresh on every read from five components. SalesTaxAmount,
                // TransactionAmount and ProvisionalAmount are not included. For example, original
                // 10.00 plus fee 1.00, tip 2.00, cashback 20.00 and surcharge 0.30 gives 33.30.
                return OriginalAmount + ConvenienceFeeAmount + TipAmount + CashbackAmount + CreditSurchargeAmount;
            }
        }
        public string TransactionId { get; set; }
        public decimal TransactionAmount { get; set; } = 0.00m;
        public SignatureStatusCodeDto SignatureStatusCode { get; set; }
        public TransactionType TransactionType { get; set; }

        public CardDataEntryMethods UnsupportedEntryMethods { get; set; }
        public TransactionProcessResponse Response { get; set; }
        public ReversalReason ReversalReason { get; set; }
        public OfflineProcessingResult PostHostProcessingResult { get; set; }

        public HealthcareDto Healthcare { get; set; }
        public bool IsHealthcareSupported { get; set; }
        public bool HasBinEntry { get; set; }
        public bool IsUnattended { get; set; }
        public TipOptionsDto TipOptions { get; set; }
        public StoreCardDto StoreCard { get; set; }
        public bool InvokeManualEntry { get; set; }
        public bool DisplayTransactionAmount { get; set; }
        public EbtTypeSelection? EbtType { get; set; }
        public decimal FoodStampAmount { get; set; }
        public string EbtVoucherNumber { get; set; }
        public string PinlessPosConversionIndicator { get; set; }

        public bool ProvisionalAmountSupplied
        {
            // True only for a strictly positive amount; zero or any negative value gives false.
            get { return ProvisionalAmount != decimal.Zero && ProvisionalAmount > decimal.Zero; }
        }
        public bool IsPreRead { get; set; }
        public bool IsQuickChip { get; set; }
        public bool IsHostOnline { get; set; }
        public bool IsCreditOnlyEndPoint
        {
            get
            {
                // Short-circuiting fixes what gets read. The Action "store" (case-sensitive)
                // returns true without touching Lane. Otherwise Lane.Config is read only when
                // IsHostOnline is false, so Lane must be set for offline non-store requests. For
                // example, an offline host with StoreMode DebitToCredit gives true, and an online
                // host gives false.
                if (
                    Action == "store" ||                                             // Check for store endpoint (store only)
                ((IsHostOnline == false) && (Lane.Config.Transaction.Store.StoreMode == StoreForwardModeDto.DebitToCredit))  // Check for host connection (store fwd)
                )
                {
                    return true;
                }
                return false;
            }
        }
        public PaymentType[] AllowedPaymentTypes { get; set; }
        public Token Token { get; set; }
        public string CurrencyCode { get; set; }
        public GiftProgramTypes GiftProgramType { get; set; }
        public string GiftCardProgram { get; set; }
        /// <summary>
        /// These two have getters but no setter or initializer, so nothing in this class ever
        /// assigns them.
        /// </summary>
        public string GiftPointsBalance { get; }
        public string GiftRewardLevel { get; }
        public TestModeDto CurrentEnvironment { get; set; }
        public bool CheckForPreReadId { get; set; }
        /// <summary>
        /// Included in TotalAmount, so changing it changes the total the pipeline sees.
        /// </summary>
        public decimal CreditSurchargeAmount { get;  set; }
        public bool TransactionStored { get; set; }
        public bool IsDynamicCurrencyConversionEnabled { get; set; }
        public string ForeignTransactionAmount { get; set; }
        public string ForeignCurrencyCode { get; set; }
        public string ConversionRate { get; set; }
        /// <summary>
        /// Kept as a string, like the foreign amount and the conversion rate, rather than as a bool
        /// or a number.
        /// </summary>
        public string DCCRequested { get; set; }
        public bool IsFleetSupported { get; set; }
        public FleetDto Fleet { get; set; }
        public bool RejectOfflineApproval { get; set; }
    }
}
