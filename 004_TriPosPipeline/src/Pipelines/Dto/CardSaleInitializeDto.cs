/*
 * Holds the inputs gathered when a card sale is initialized: request sections, amounts, cashback
 * and tip options, and flags for debit, EBT, quick-chip, partial approval and currency conversion.
 * Application, Credentials, Healthcare, Transaction, StoreCard, AutoRental and Fleet start as new
 * instances so callers can set their fields straight away. Lodging, CashbackOptions and TipOptions
 * start null. Every card capability member is a constant false, since the type holds no BIN flags
 * to derive them from.
 */
using System;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public class CardSaleInitializeDto : IAutoRentalCapableDto, IEbtTypeDto, IGetPaymentTypeDto, IRequestId, ICashbackCapableDto, IQuickChipPreReadDto
	{
		public ILaneContext Lane { get; set; }
		public string Action { get; set; }

		/// <summary>
		/// A new instance avoids a null section when callers assign fields such as Application
		/// values before anything else has set it.
		/// </summary>
		public ApplicationSection Application { get; set; } = new ApplicationSection();
		public bool ConfirmEbtType { get; set; }
		public CredentialsSection Credentials { get; set; } = new CredentialsSection();
		public HealthcareDto Healthcare { get; set; } = new HealthcareDto();
		public string RequestId { get; set; }
		public TransactionRequestTransactionSection Transaction { get; set; } = new TransactionRequestTransactionSection();
		/// <summary>
		/// Stays null unless assigned, so callers must check it before reading its fields.
		/// </summary>
		public LodgingDto Lodging { get; set; }
		public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }
		public decimal ConvenienceFeeAmount { get; set; }
		public bool AllowPartialApprovals { get; set; }
		public bool IsPinPadInteractiveMode { get; set; }
		public MarketCodeDto MarketCode { get; set; }
		public string TicketNumber { get; set; }
		public string ShiftId { get; set; }
		public bool AllowDebit { get; set; }
		public bool AllowEbtFoodStamp { get; set; }
		public bool AllowEbtCashBenefit { get; set; }
		public bool ConfirmOriginalAmount { get; set; }

		/// <summary>
		/// True when the cashback options offer selection amounts or manual entry.
		/// </summary>
		public bool IsCashbackAllowed => CashbackOptions != null && (!string.IsNullOrWhiteSpace(CashbackOptions.SelectionAmounts) || CashbackOptions.ManualEntry != null);
		public decimal CashbackAmount { get; set; }
		public CashbackOptionsDto CashbackOptions { get; set; }
		/// <summary>
		/// Stored separately from CashbackAmount, and neither is computed from the other here.
		/// </summary>
		public decimal RequestedCashbackAmount { get; set; }

		public bool CheckForDuplicateTransactions { get; set; }
		public TipOptionsDto TipOptions { get; set; }
		public decimal CreditSaleSignatureThresholdAmount { get; set; }
		public string CommercialCardCustomerCode { get; set; }
		public RecurringPaymentType? RecurringPaymentType { get; set; }

		public SubmissionType? SubmissionType { get; set; }

		public string NetworkTransactionID { get; set; }
		public bool InvokeManualEntry { get; set; }
		public StoreCardDto StoreCard { get; set; } = new StoreCardDto();
		public bool DisplayTransactionAmount { get; set; }
		public string EstimatedAmountIndicator { get; set; }

		public EbtTypeSelection? EbtType { get; set; }

		/// <summary>
		/// The amount designated as Food stamps for WIC voucher, EBT, or manual EBT transaction.
		/// </summary>

		public decimal FoodStampAmount { get; set; }

		public string PinlessPosConversionIndicator { get; set; }

		/// <summary>
		/// The amount of the original sale.
		/// </summary>
		public decimal OriginalAmount { get; set; }

		public bool IsCardEbtOnly { get; set; }
		public TransactionDataEntryModeDto EntryMode { get; set; }
		public EmvFallbackType EmvFallback { get; set; }

		/// <summary>
		/// Returns true if the card is debit card only.
		/// Returns false if the card can be used to access other types of accounts (credit, etc.).
		/// </summary>
		public bool IsCardDebitOnly => false;

		/// <summary>
		/// These capability members are constants and ignore CardData, so a capability check made
		/// on this type always comes out negative.
		/// </summary>
		public bool IsCardCreditCapable => false;
		public bool IsCardDebitCapable => false;
		public bool IsCardGiftCapable => false;
		public bool IsCardGiftOnly => false;
		public bool IsCardEbtCapable => false;
		public bool IsCardFleetCapable => false;

		public PaymentType PaymentType { get; set; }
		public bool PinBypassed { get; set; }
		public bool PinVerified { get; set; }
		public SignatureData SignatureData { get; set; }
		public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
		public TransactionType TransactionType { get; set; }
		public string ClerkNumber { get; set; }
		public bool NonFinancialExpected { get; set; }
		public CardData CardData { get; set; }
		public PinData CardPinData { get; set; }
		/// <summary>
		/// True only for a positive ProvisionalAmount; zero or a negative value gives false.
		/// </summary>
		public bool ProvisionalAmountSupplied => this.ProvisionalAmount != default && this.ProvisionalAmount > 0;
		public decimal ProvisionalAmount { get; set; }
		public decimal TipAmount { get; set; }
		public decimal TransactionAmount { get; set; }
		public bool IsPreRead { get; set; }
		public bool IsQuickChip { get; set; }
		public bool IsHostOnline { get; set; }
		/// <summary>
		/// Null until assigned; nothing on this type fills it from AllowDebit or the EBT flags.
		/// </summary>
		public PaymentType[] AllowedPaymentTypes { get; set; }
		public TransactionTokenTypeDto GetTokenType { get; set; }
		public string CurrencyCode { get; set; }

		public GiftProgramTypes GiftProgramType { get; set; }

		public string GiftCardProgram { get; set; }
		public bool CheckForPreReadId { get; set; }
		public decimal CreditSurchargeAmount { get; set; }
		public bool IsDynamicCurrencyConversionEnabled { get; set; }

		/// <summary>
		/// Starts as a concrete AutoRentalDto behind the interface type, so it is never null unless
		/// a caller sets it to null.
		/// </summary>
		public IAutoRentalDto AutoRental { get; set; } = new AutoRentalDto();

		public FleetDto Fleet { get; set; } = new FleetDto();

		public bool RejectOfflineApproval { get; set; }
	}
}
