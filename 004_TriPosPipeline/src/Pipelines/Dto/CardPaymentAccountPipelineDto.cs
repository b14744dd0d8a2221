/*
 * Carries a card payment-account transaction through the stages named by its interfaces, from
 * obtaining and processing card data and choosing the payment type, through user interaction and
 * host processing, to building the response and post-host pin pad handling; each stage reads and
 * writes this same instance. Most capability flags are computed on every read from BinFlags, so
 * they follow whatever a BIN lookup last stored there. Whether the endpoint is credit-only and
 * whether debit is allowed are fixed constants, and TotalAmount re-sums its amount parts on each
 * read.
 */
using System;
using System.Collections.Generic;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public class CardPaymentAccountPipelineDto :
		ITransactionPipelineDto,
        IRequestId,
        IObtainCardDataDto,
		IProcessCardDataDto,
		IGetPaymentTypeForPaymentAccountDto,
		IInitializePipelineDto,
		IEmvTransactionFlowDto,
        ITransactionFlowDto,
        IUserInteractionDto,
        IPreHostProcessingDto,
        IHostProcessingDto,
        IHostDataDto,
        IBuildEmvTransactionProcessResponseDto,
        IBuildTransactionProcessResponseDto,
        IPinPadPostHostProcessingDto
    {
        public string Action { get; set; }

        public string AccountNumber { get; set; }

        public string BinFileName { get; set; }

        /// <summary>
        /// The Is*Capable properties below test these bit flags with HasFlag on every read, so
        /// changing BinFlags changes all of them at once.
        /// </summary>
        public BinFlag BinFlags { get; set; }

        public AddressDto Address { get; set; }

        public bool AllowPartialApprovals { get; set; }

        /// <summary>
        /// No property in this class has an initializer, so ApplicationSection, Credentials,
        /// Healthcare, Networks and the other object properties stay null until a stage assigns
        /// them.
        /// </summary>
        public ApplicationSection ApplicationSection { get; set; }

        public string ApprovalNumber { get; set; }

        /// <summary>
        /// True when cashback options exist and offer either a non-blank SelectionAmounts string or
        /// a ManualEntry object; a null CashbackOptions short-circuits to false before its members
        /// are read.
        /// </summary>
        public bool IsCashbackAllowed => CashbackOptions != null &&
                                      (!string.IsNullOrWhiteSpace(CashbackOptions.SelectionAmounts)
                                       || CashbackOptions.ManualEntry != null);

        public string BinValue { get; set; }

        public CardData CardData { get; set; }

        public CustomTransactionFlow CustomFlow { get; set; }

        public string CardHolderName { get; set; }

        public SecurityCodeData CardSecurityCodeData { get; set; }

        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }

        public PinData CardPinData { get; set; }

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

        public EmvFallbackType EmvFallback { get; set; }

        public DebitAccountType DebitAccountType { get; set; }

        public decimal CreditSaleSignatureThresholdAmount { get; set; }

        public decimal CreditSurchargeAmount { get; set; }

        public bool IsPinPadInteractiveMode { get; set; }

        public TransactionDataEntryModeDto EntryMode { get; set; }

        public string ExpirationMonth { get; set; }

        public string ExpirationYear { get; set; }

        public HashSet<string> Networks { get; set; }

        public LodgingDto Lodging { get; set; }

        public IHostResponse HostResponse { get; set; }

        /// <summary>
        /// Healthcare capability comes only from the HsaFsaAccount flag.
        /// </summary>
        public bool IsCardHealthcareCapable => BinFlags.HasFlag(BinFlag.HsaFsaAccount);

        /// <summary>
        /// CheckCard makes a card both debit- and credit-capable (see IsCardCreditCapable), so a
        /// check card is never debit-only.
        /// </summary>
        public bool IsCardDebitCapable => BinFlags.HasFlag(BinFlag.DebitCard) || BinFlags.HasFlag(BinFlag.CheckCard);

        /// <summary>
        /// Gift-only needs the gift flag with no credit, debit or check flag: GiftCard alone gives
        /// true, and GiftCard|CreditCard gives false.
        /// </summary>
        public bool IsCardGiftOnly => IsCardGiftCapable
                                      && (!IsCardCreditCapable && !IsCardDebitCapable);

        public bool IsCardGiftCapable => BinFlags.HasFlag(BinFlag.GiftCard);

        /// <summary>
        /// DebitCard alone gives true; DebitCard|GiftCard gives false, and CheckCard gives false
        /// because it also makes the card credit-capable.
        /// </summary>
        public bool IsCardDebitOnly => IsCardDebitCapable
                                      && (!IsCardCreditCapable && !IsCardGiftCapable);

        public ILaneContext Lane { get; set; }

        public MarketCodeDto MarketCode { get; set; }

        public decimal OriginalAmount { get; set; }

        public PaymentAccountProperties PaymentAccount { get; set; }

        public bool IsCardCreditCapable => BinFlags.HasFlag(BinFlag.CreditCard) || BinFlags.HasFlag(BinFlag.CheckCard);

        public PaymentType PaymentType { get; set; }

        public string ServiceCode { get; set; }

        public string ReferenceNumber { get; set; }

        public string RequestId { get; set; }

        public decimal? SalesTaxAmount { get; set; }

        public string ShiftId { get; set; }

        public string TicketNumber { get; set; }
        /// <summary>
        /// Both kinds of balance inquiry need no amount; every other transaction type does.
        /// </summary>
        public bool IsAmountNotRequired => TransactionType == TransactionType.BalanceInquiry || TransactionType == TransactionType.StandAloneBalance;
        /// <summary>
        /// A PIN is required for every transaction type except ManualLater.
        /// </summary>
        public bool IsPinRequired => TransactionType != TransactionType.ManualLater;

        /// <summary>
        /// Requires both a debit-capable BIN and a Debit payment type; a Debit payment type on a
        /// credit-only BIN gives false.
        /// </summary>
        public bool IsTransactionDebit => IsCardDebitCapable && PaymentType == PaymentType.Debit;

        public bool PinVerified { get; set; }

        public SignatureData SignatureData { get; set; }

        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }

        public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }

        public decimal TipAmount { get; set; }

        /// <summary>
        /// Recomputed on each read, for example 20.00 original + 1.50 fee + 3.00 tip + 10.00
        /// cashback = 34.50; CreditSurchargeAmount and SalesTaxAmount are not part of this sum.
        /// </summary>
        public decimal TotalAmount => OriginalAmount + ConvenienceFeeAmount + TipAmount + CashbackAmount;

        public string TransactionId { get; set; }

        public TransactionType TransactionType { get; set; }

        public CardDataEntryMethods UnsupportedEntryMethods { get; set; }

        public TransactionProcessResponse Response { get; set; }

        public OfflineProcessingResult PostHostProcessingResult { get; set; }

        public HealthcareDto Healthcare { get; set; }

        public bool HasBinEntry { get; set; }

        public bool IsUnattended { get; set; }

        public StoreCardDto StoreCard { get; set; }

        public EbtTypeSelection? EbtType { get; set; }
        public string EbtVoucherNumber { get; set; }

        public string PinlessPosConversionIndicator { get; set; }

        public bool InvokeManualEntry { get; set; }

        public bool DisplayTransactionAmount { get; set; }

        public bool NonFinancialExpected { get; set; }

        public NonFinancialCardDto NonFinancialCard { get; set; }

        public bool IsManualEntryAllowed { get; set; }

        public decimal RequestedCashbackAmount { get; set; }

        public bool AllowDebit { get; set; }

        /// <summary>
        /// Fixed at true for every instance, whatever card or request data is set.
        /// </summary>
        public bool IsCreditOnlyEndPoint => true;

        public bool PinBypassed { get; set; }

        /// <summary>
        /// Constant false, and it does not read the settable AllowDebit property above.
        /// </summary>
        public bool IsDebitAllowed => false;

        public PaymentType[] AllowedPaymentTypes { get; set; }

        public Token Token { get; set; }

        /// <summary>
        /// Get-only and never assigned, so GiftProgramType keeps its enum default and
        /// GiftCardProgram below reads null.
        /// </summary>
        public GiftProgramTypes GiftProgramType { get; }

        public string GiftCardProgram { get; }

        public TestModeDto CurrentEnvironment { get; set; }

        public IAutoRentalDto AutoRental { get; set; }

        public string ForeignTransactionAmount { get; set; }

        public string ForeignCurrencyCode { get; set; }

        public string ConversionRate { get; set; }

        public string DCCRequested { get; set; }

        public FleetDto Fleet { get; set; }

        /// <summary>
        /// Fleet capability comes only from the FleetCard flag.
        /// </summary>
        public bool IsCardFleetCapable => BinFlags.HasFlag(BinFlag.FleetCard);

        public bool IsQuickChip { get; set; }

        public string EstimatedAmountIndicator { get; set; }
        public bool RejectOfflineApproval { get; set; }
    }
}
