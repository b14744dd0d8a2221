/*
 * Carries the state of one card authorization through the pipeline. Each step sees it through one
 * of the narrow interfaces the class implements, and reads or writes the settable properties it
 * needs: request sections, card and BIN data, amounts and the host result. Card capabilities are
 * not stored but computed from the BinFlags bit set, except credit capability during a quick-chip
 * read, which comes from CardData. TotalAmount is recomputed on each read, so it only includes the
 * parts set by then. A few members are fixed whatever is set: it is a credit-only endpoint, debit
 * is not allowed, and EBT capability is false.
 */
using System;
using System.Collections.Generic;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public class AuthorizationTransactionPipelineDto : IObtainCardDataDto, IStorableTransaction, ICashbackCapableDto,
		IEbtTypeDto, IGetPaymentTypeDto, ICompleteEmvTransactionDto,
		IQuickChipPreReadDto, IConfirmCreditSurchargeAmountDto,
		IConfirmAmountDto, IConfirmTotalAmountDto,
		IInitializeSignatureStatusDto, IDynamicCurrencyConversionDto, ITransactionPipelineDto,
		IInitializePipelineDto, IProcessCardDataDto, IGetPaymentTypeForAuthorizationDto, ICheckCardTypeDto, ITransactionFlowDto,
		IUserInteractionDto, IPreHostProcessingDto, IDelayedHostProcessingDto, IBuildTransactionProcessResponseDto
	{
		public TransactionRequestTransactionSection Transaction { get; set; }
		public string Action { get; set; }
		public string AccountNumber { get; set; }
		public AddressDto Address { get; set; }
		public bool AllowPartialApprovals { get; set; }
		public ApplicationSection ApplicationSection { get; set; }
		public string ApprovalNumber { get; set; }

		public IAutoRentalDto AutoRental { get; set; }
		public bool AllowEbtCashBenefit { get; set; }
		public bool ConfirmOriginalAmount { get; set; }
		/// <summary>
		/// True only when CashbackOptions exists and offers either non-blank selection amounts or a
		/// non-null manual entry. Null options, or blank amounts with no manual entry, give false.
		/// </summary>
		public bool IsCashbackAllowed
		{
			get
			{
				if (this.CashbackOptions == null)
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
		public decimal RequestedCashbackAmount { get; set; }
		public bool CheckForDuplicateTransactions { get; set; }
		public TipOptionsDto TipOptions { get; set; }
		public string ClerkNumber { get; set; }
		public string CommercialCardCustomerCode { get; set; }
		public RecurringPaymentType? RecurringPaymentType { get; set; }
		public SubmissionType? SubmissionType { get; set; }
		public string NetworkTransactionID { get; set; }
		public decimal ConvenienceFeeAmount { get; set; }
		public ApplicationSection Application { get; set; }
		public CredentialsSection Credentials { get; set; }
		public decimal CreditSurchargeAmount { get; set; }
		public EmvFallbackType EmvFallback {get; set; }
		public DebitAccountType DebitAccountType { get; set; }
		public bool IsCardEbtOnly { get; set; }
		public TransactionDataEntryModeDto EntryMode { get; set; }
		public string ExpirationMonth { get; set; }
		public string ExpirationYear { get; set; }
		public LodgingDto Lodging { get; set; }
		public IHostResponse HostResponse { get; set; }
		public string AuthorizationSignature { get; set; }
		public bool ReturnLogs { get; set; }
		public TestModeDto TestMode { get; set; }
		public bool BinQuerySuccessful { get; set; }
		public bool Prepaid { get; set; }
		/// <summary>
		/// During a quick-chip read the answer comes from CardData, so CardData must be set by then
		/// or this throws. Otherwise the CreditCard or CheckCard bit decides, so a check card
		/// counts as credit capable.
		/// </summary>
		public bool IsCardCreditCapable
		{
			get
			{
				if (IsQuickChip)
				{
					return CardData.IsCardCreditCapable;
				}

				return BinFlags.HasFlag(BinFlag.CreditCard) || BinFlags.HasFlag(BinFlag.CheckCard);
			} 
		}

		/// <summary>
		/// A CheckCard bit makes a card debit capable as well as credit capable, so a check card is
		/// neither debit-only nor credit-only.
		/// </summary>
		public bool IsCardDebitCapable
		{
			get
			{							
				return BinFlags.HasFlag(BinFlag.DebitCard) || BinFlags.HasFlag(BinFlag.CheckCard);
			} 
		}
		/// <summary>
		/// Gift capability also rules out debit-only. For example, DebitCard|GiftCard gives false.
		/// In quick-chip mode the credit side of this test follows CardData, not the BIN flags.
		/// </summary>
		public bool IsCardDebitOnly 
		{
				get
				{							
					return IsCardDebitCapable && !IsCardCreditCapable && !IsCardGiftCapable;
				}
		} 
		public bool IsCardCreditOnly 
		{
				get
				{							
					return IsCardCreditCapable && !IsCardDebitCapable && !IsCardGiftCapable;
				}
		} 

		public bool IsCardHealthcareCapable 
		{
			get
			{							
				return BinFlags.HasFlag(BinFlag.HsaFsaAccount);
			}
		}

		public bool IsCardGiftCapable 
		{
			get
			{							
				return BinFlags.HasFlag(BinFlag.GiftCard);
			}
		} 

		/// <summary>
		/// GiftCard|CheckCard gives false, because CheckCard makes the card credit and debit
		/// capable.
		/// </summary>
		public bool IsCardGiftOnly 
		{
				get
				{							
					return IsCardGiftCapable && !IsCardCreditCapable && !IsCardDebitCapable;
				}
		} 
		/// <summary>
		/// Fixed at false on this type regardless of BIN flags, while IsCardEbtOnly is a separate
		/// settable value.
		/// </summary>
		public bool IsCardEbtCapable { get; } = false;

		public bool IsCardFleetCapable 
		{ 
			get
			{	
				return BinFlags.HasFlag(BinFlag.FleetCard);
			}

		} 
		public bool ConfirmEbtType { get; set; }
		public bool IsPinPadInteractiveMode { get; set; }
		/// <summary>
		/// Needs both a debit-capable BIN and a payment type already chosen as Debit. A debit
		/// choice on a credit-only BIN still gives false.
		/// </summary>
		public bool IsTransactionDebit =>  IsCardDebitCapable && PaymentType == PaymentType.Debit ;
		public ILaneContext Lane { get; set; }
		public MarketCodeDto MarketCode { get; set; }
		public HashSet<string> Networks { get; set; }
		public decimal FoodStampAmount { get; set; }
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
		public bool AllowDebit { get; set; }
		public bool AllowEbtFoodStamp { get; set; }
		public string TicketNumber { get; set; }
		/// <summary>
		/// Only the two balance transaction types skip the amount. Every other type, including
		/// returns or voids, counts as needing one.
		/// </summary>
		public bool IsAmountNotRequired => TransactionType == TransactionType.BalanceInquiry || TransactionType == TransactionType.StandAloneBalance;
		/// <summary>
		/// Only ManualLater turns the PIN requirement off.
		/// </summary>
		public bool IsPinRequired => TransactionType != TransactionType.ManualLater;
		public decimal TipAmount { get; set; }
		public decimal TransactionAmount { get; set; }
		/// <summary>
		/// For example, original 50.00, fee 1.50, tip 5.00, cashback 20.00 and surcharge 1.50 give
		/// 78.00. FoodStampAmount, SalesTaxAmount and TransactionAmount are not included.
		/// </summary>
		public decimal TotalAmount => this.OriginalAmount + this.ConvenienceFeeAmount +
									  this.TipAmount + this.CashbackAmount + this.CreditSurchargeAmount;

		public string TransactionId { get; set; }
		/// <summary>
		/// Stored apart from SignatureStatusCodeDto above, in the same way that Application is
		/// stored apart from ApplicationSection. Setting one does not change the other.
		/// </summary>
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
		public decimal CreditSaleSignatureThresholdAmount { get; set; }
		public StoreCardDto StoreCard { get; set; }
		public EbtTypeSelection? EbtType { get; set; }

		public string EbtVoucherNumber { get; set; }
		public string PinlessPosConversionIndicator { get; set; }
		public bool InvokeManualEntry { get; set; }
		public bool DisplayTransactionAmount { get; set; }
		public bool NonFinancialExpected { get; set; }
		public NonFinancialCardDto NonFinancialCard { get; set; }
		/// <summary>
		/// True only for a positive amount; zero or a negative value gives false.
		/// </summary>
		public bool ProvisionalAmountSupplied => this.ProvisionalAmount != default && this.ProvisionalAmount > 0;
		public decimal ProvisionalAmount { get; set; }
		public bool IsPreRead { get; set; }
		public bool IsQuickChip { get; set; }
		/// <summary>
		/// Constant true here, and IsDebitAllowed is constant false, whatever AllowDebit is set to.
		/// </summary>
		public bool IsCreditOnlyEndPoint { get; } = true;
		public bool IsHostOnline { get; set; }
		public bool IsDebitAllowed => false;
		public PaymentType[] AllowedPaymentTypes { get; set; }
		public Token Token { get; set; }
		/// <summary>
		/// These three get-only properties have no initializer or setter, so on this type they
		/// always keep their type defaults.
		/// </summary>
		public string CurrencyCode { get; }
		public GiftProgramTypes GiftProgramType { get; }
		public string GiftCardProgram { get; }
		public TestModeDto CurrentEnvironment { get; set; }
		public bool CheckForPreReadId { get; set; }
		public bool TransactionStored { get; set; }
		public string ForeignTransactionAmount { get; set; }
		public string ForeignCurrencyCode { get; set; }
		public string ConversionRate { get; set; }
		public string DCCRequested { get; set; }
		public bool IsFleetSupported { get; set; }
		public FleetDto Fleet { get; set; }
		public string EstimatedAmountIndicator { get; set; }

		public bool RejectOfflineApproval { get; set; }
	}
}
