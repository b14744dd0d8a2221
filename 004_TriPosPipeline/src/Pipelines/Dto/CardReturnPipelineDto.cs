/*
 * Holds the state of a card return as it passes through the pipeline steps, including host
 * processing and pin-pad post-host processing, each step seeing it through the interface it needs.
 * Unlike the authorization DTO, its card and endpoint checks are constants, not read from BIN
 * data: not debit-only, not healthcare or fleet capable, not a debit transaction, and not a
 * credit-only endpoint. Amounts are plain settable values apart from TotalAmount, which is
 * recomputed from four of them on each read. The cashback check uses the same rule as the
 * authorization DTO.
 */
using System;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public class CardReturnPipelineDto : ITransactionPipelineDto, IInitializePipelineDto, IGetPaymentTypeForReturnDto, ITransactionFlowDto,
		IUserInteractionDto, IPreHostProcessingDto, IHostProcessingDto, IPinPadPostHostProcessingDto, IBuildTransactionProcessResponseDto
	{
		public bool AllowPartialApprovals { get; set; }

		public bool CheckForDuplicateTransactions { get; set; }

		public string CommercialCardCustomerCode { get; set; }

		public RecurringPaymentType? RecurringPaymentType { get; set; }

		public SubmissionType? SubmissionType { get; set; }

		public string NetworkTransactionID { get; set; }

		public EmvFallbackType EmvFallback { get; set; }

		public LodgingDto Lodging { get; set; }

		public IAutoRentalDto AutoRental { get; set; }

		public PaymentAccountProperties PaymentAccount { get; set; }
		public decimal? SalesTaxAmount { get; set; }
		public string TransactionId { get; set; }
		public string Action { get; set; }

		public AddressDto Address { get; set; }

		public ApplicationSection ApplicationSection { get; set; }

		public string ApprovalNumber { get; set; }

		/// <summary>
		/// False when CashbackOptions is null, or when it has blank selection amounts and no manual
		/// entry; true otherwise.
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

		public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }

		public SecurityCodeData CardSecurityCodeData { get; set; }

		public string ClerkNumber { get; set; }

		public CredentialsSection Credentials { get; set; }

		public CustomTransactionFlow CustomFlow { get; set; }

		/// <summary>
		/// Constant here, so debit-only handling never triggers for a return, whatever card data or
		/// payment type is set.
		/// </summary>
		public bool IsCardDebitOnly => false;

		public bool IsPinPadInteractiveMode { get; set; }

		public bool IsTransactionDebit => false;

		public MarketCodeDto MarketCode { get; set; }

		public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }

		public string ReferenceNumber { get; set; }
		public string RequestId { get; set; }
		public string ShiftId { get; set; }
		public string TicketNumber { get; set; }
		/// <summary>
		/// Only BalanceInquiry and StandAloneBalance skip the amount. IsPinRequired below is false
		/// only for ManualLater.
		/// </summary>
		public bool IsAmountNotRequired => TransactionType == TransactionType.BalanceInquiry || TransactionType == TransactionType.StandAloneBalance;
		public bool IsPinRequired => TransactionType != TransactionType.ManualLater;
		public string AccountNumber { get; set; }
		public string BinValue { get; set; }
		public CardData CardData { get; set; }
		public string CardHolderName { get; set; }
		public PinData CardPinData { get; set; }
		public decimal CashbackAmount { get; set; }
		public CashbackOptionsDto CashbackOptions { get; set; }
		public decimal ConvenienceFeeAmount { get; set; }
		public decimal CreditSaleSignatureThresholdAmount { get; set; }
		public decimal CreditSurchargeAmount { get; set; }
		public TransactionDataEntryModeDto EntryMode { get; set; }
		public string ExpirationMonth { get; set; }
		public string ExpirationYear { get; set; }
		public bool HasBinEntry { get; set; }

		public NonFinancialCardDto NonFinancialCard { get; set; }
		public bool NonFinancialExpected { get; set; }
		public HealthcareDto Healthcare { get; set; }
		public IHostResponse HostResponse { get; set; }
		public bool IsCardHealthcareCapable => false;
		public ILaneContext Lane { get; set; }
		public decimal OriginalAmount { get; set; }
		public PaymentType PaymentType { get; set; }
		public bool PinVerified { get; set; }
		public OfflineProcessingResult PostHostProcessingResult { get; set; }
		public TransactionProcessResponse Response { get; set; }
		public SignatureData SignatureData { get; set; }
		public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
		public decimal TipAmount { get; set; }
		/// <summary>
		/// Unlike the authorization DTO, the credit surcharge is not added. For example, original
		/// 40.00, fee 2.00, tip 0 and cashback 0 give 42.00 even if CreditSurchargeAmount is 3.00.
		/// </summary>
		public decimal TotalAmount => this.OriginalAmount + this.ConvenienceFeeAmount + this.TipAmount + this.CashbackAmount;

		public TransactionType TransactionType { get; set; }
		public StoreCardDto StoreCard { get; set; }

		public EbtTypeSelection? EbtType { get; set; }
		public DebitAccountType DebitAccountType { get; set; }
		public string EbtVoucherNumber { get; set; }
		/// <summary>
		/// Fixed false here, while the authorization DTO fixes it true.
		/// </summary>
		public bool IsCreditOnlyEndPoint => false;
		public bool InvokeManualEntry { get; set; }
		public Token Token { get; set; }
		public GiftProgramTypes GiftProgramType { get; set; }
		public string GiftCardProgram { get; set; }
		public string GiftPointsBalance { get; set; }

		public string GiftRewardLevel { get; set; }
		public string PinlessPosConversionIndicator { get; set; }
		public TestModeDto CurrentEnvironment { get; set; }

		public string ForeignTransactionAmount { get; set; }
		public string ForeignCurrencyCode { get; set; }
		public string ConversionRate { get; set; }
		public string DCCRequested { get; set; }

		public FleetDto Fleet { get; set; }

		/// <summary>
		/// Fixed false, so fleet handling keyed on card capability does not run for returns even
		/// when Fleet is set.
		/// </summary>
		public bool IsCardFleetCapable => false;
		public bool IsQuickChip { get; set; }
		public string EstimatedAmountIndicator { get; set; }

		public bool RejectOfflineApproval { get; set; }
	}
}
