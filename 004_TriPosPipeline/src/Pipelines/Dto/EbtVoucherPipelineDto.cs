using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
  /// <summary>
  /// Working state for a paper EBT voucher sale. Many getter-only members have no body or
  /// initializer, so they always return false, zero or null; they exist only to satisfy the
  /// interfaces.
  /// </summary>
  public class EbtVoucherPipelineDto
     :
     IObtainCardDataDto,
     IRequestId,
     IBuildEmvTransactionProcessResponseDto,
     IBuildTransactionProcessResponseDto,
     IGetPaymentTypeForEbtVoucherDto,
     IProcessCardDataDto,
     IInitializePipelineDto,
     IEmvTransactionFlowDto,
     ITransactionFlowDto,
     ITransactionPipelineDto,
     IPreHostProcessingDto,
     IHostProcessingDto,
     IHostDataDto,
     IEbtTypeDto,
     IGetPaymentTypeDto,
     IPinPadPostHostProcessingDto
  {
    #region IRequestModelDto

    /// <summary>
    /// Identifier carried over from the initialize request.
    /// </summary>
    public string RequestId { get; set; }

    #endregion IRequestModelDto

    #region ICardDataDto

    /// <summary>
    /// Used for dukpt.iso AuthenticatedData
    /// </summary>
    public string Action { get; set; }

    /// <summary>
    /// Decrypted account number
    /// </summary>
    public string AccountNumber { get; set; }

    /// <summary>
    /// Transaction section copied from the request; null until the pipeline fills it.
    /// </summary>
    public TransactionRequestTransactionSection Transaction { get; set; }

    /// <summary>
    /// Billing address from AVS information found on magnetic stripe card
    /// </summary>
    public AddressDto Address { get; set; }

    /// <summary>
    /// Allow partial approvals
    /// </summary>
    public bool AllowPartialApprovals { get; set; }

    /// <summary>
    /// Query for transactions that use the exact same account number and amount within the past 30 seconds where the bin is configured.
    /// </summary>
    public bool CheckForDuplicateTransactions { get; set; }

    /// <summary>
    /// Incoming termainal tipping options.
    /// </summary>
    public TipOptionsDto TipOptions { get; set; }

    /// <summary>
    /// Name of the BIN file (if on file)
    /// </summary>
    public string BinFileName { get; set; }

    /// <summary>
    /// Extra <see cref="BinFlag"/> information obtained by the BIN lookup
    /// </summary>
    public BinFlag BinFlags { get; set; }

    /// <summary>
    /// Complete BIN value used to lookup the BIN flag above
    /// </summary>
    public string BinValue { get; set; }

    /// <summary>
    /// Tranaction Entry Mode - everything to complete the transaction
    /// </summary>
    public CardData CardData { get; set; }

    /// <summary>
    /// Custom flow chosen for this transaction, if any.
    /// </summary>
    public CustomTransactionFlow CustomFlow { get; set; }

    public PinData CardPinData { get; set; }

    /// <summary>
    /// Getter only, so always false; ProvisionalAmount can be set but this flag never reports it.
    /// </summary>
    public bool ProvisionalAmountSupplied { get; }

    public decimal ProvisionalAmount { get; set; }

    /// <summary>
    /// Not added into TotalAmount here, because TotalAmount is stored, not computed.
    /// </summary>
    public decimal CashbackAmount { get; set; }

    /// <summary>
    /// Overrides the lane cashback options during end pint transactions
    /// </summary>
    public CashbackOptionsDto CashbackOptions { get; set; }

    /// <summary>
    /// Clerk/employee ID or number
    /// </summary>
    public string ClerkNumber { get; set; }

    /// <summary>
    /// Fee value carried with the request data.
    /// </summary>
    public decimal ConvenienceFeeAmount { get; set; }

    ///<inheritdoc/>
    public ApplicationSection Application { get; set; }

    ///<inheritdoc/>
    public CredentialsSection Credentials { get; set; }

    /// <summary>
    /// Identifies the payment transaction type including the industry being served.
    /// </summary>
    public MarketCodeDto MarketCode { get; set; }

    /// <summary>
    /// Reference number (RRN) Used to store the host reference number for subsequent
    /// reversals (if needed)
    /// </summary>
    public string ReferenceNumber { get; set; }

    /// <summary>
    /// Amount of sales tax applied against purchase
    /// </summary>
    public decimal? SalesTaxAmount { get; set; }

    /// <summary>
    /// Id that links to a clerk's shift entry
    /// </summary>
    public string ShiftId { get; set; }

    /// <summary>
    /// Ticket number/identifier to tie the batch to the ticket
    /// </summary>
    public string TicketNumber { get; set; }
    public bool IsAmountNotRequired => TransactionType == TransactionType.BalanceInquiry || TransactionType == TransactionType.StandAloneBalance;
    public bool IsPinRequired => TransactionType != TransactionType.ManualLater;

    ///<inheritdoc/>
    public string ApprovalNumber { get; set; }

    /// <summary>
    /// Gets or sets a value that indicates whether the initial amount requested is confirmed or needs adjusting
    /// </summary>
    public bool ConfirmOriginalAmount { get; set; } = false;

    /// <summary>
    /// Gets a value indicating whether the payment type and request allows for cashback.
    /// </summary>
    public bool IsCashbackAllowed { get; }

    ///<inheritdoc/>
    public decimal CreditSaleSignatureThresholdAmount { get; set; }

    /// <summary>
    /// Optional commercial card customer code. If this value is null, it will not be sent in the transaction processing request.
    /// </summary>
    public string CommercialCardCustomerCode { get; set; }

    /// <summary>
    /// Nullable so an unset value is distinct from the enum's default.
    /// </summary>
    public RecurringPaymentType? RecurringPaymentType { get; set; }
    public SubmissionType? SubmissionType { get; set; }

    /// <summary>
    /// Passed through unchanged.
    /// </summary>
    public string NetworkTransactionID { get; set; }

    ///<inheritdoc/>
    public StoreCardDto StoreCard { get; set; }

    ///<inheritdoc/>
    public IAutoRentalDto AutoRental { get; set; }

    /// <summary>
    /// Surcharge value carried for the host request.
    /// </summary>
    public decimal CreditSurchargeAmount { get; set; }

    /// <summary>
    /// Defaults to false, so the EBT type is not confirmed again unless a step sets it.
    /// </summary>
    public bool ConfirmEbtType { get; set; } = false;

    /// <summary>
    /// Set to whether the pin pad is in interactive mode
    /// </summary>
    public bool IsPinPadInteractiveMode { get; set; }

    /// <summary>
    /// Yhe CVV or 3-digit security code found on the back of the card or 4-digit security code found on the front of the card.
    /// </summary>
    public SecurityCodeData CardSecurityCodeData { get; set; }

    ///<inheritdoc/>
    public TransactionDataEntryModeDto EntryMode { get; set; }

    /// <summary>
    /// Allow EBT debit.
    /// </summary>
    public bool AllowDebit { get; set; }

    /// <summary>
    /// Doesn't get saved to database
    /// </summary>
    public bool IsDebitAllowed => AllowDebit;

    /// <summary>
    /// Allow EBT food stamp purchases
    /// </summary>
    public bool AllowEbtFoodStamp { get; set; }

    /// <summary>
    /// Allow EBT cash benefit purchases
    /// </summary>
    public bool AllowEbtCashBenefit { get; set; }

    /// <summary>
    /// 2-digit card expiration month
    /// </summary>
    public string ExpirationMonth { get; set; }

    /// <summary>
    /// 2-digit card expiration year
    /// </summary>
    public string ExpirationYear { get; set; }

    ///<inheritdoc/>
    public System.Collections.Generic.HashSet<string> Networks { get; set; }

    ///<inheritdoc/>
    public Hosts.Interfaces.IHostResponse HostResponse { get; set; }

    ///<inheritdoc/>
    public bool PinBypassed { get; set; }

    ///<inheritdoc/>
    public EmvFallbackType EmvFallback { get; set; }

    ///<inheritdoc/>
    public DebitAccountType DebitAccountType { get; set; }

    ///<inheritdoc/>
    public bool IsCardHealthcareCapable { get; }

    ///<inheritdoc/>
    public bool IsCardDebitOnly { get; }

    /// <summary>
    /// These capability flags are getter-only with no body, so they always read false for this
    /// type.
    /// </summary>
    public bool IsCardCreditCapable { get; }

    /// <summary>
    /// Always false, so IsCardEbtOnly reduces to IsCardEbtCapable.
    /// </summary>
    public bool IsCardDebitCapable { get; }

    /// <summary>
    /// Always false as well.
    /// </summary>
    public bool IsCardGiftCapable { get; }

    /// <summary>
    /// Always false.
    /// </summary>
    public bool IsCardGiftOnly { get; }

    /// <summary>
    /// The only capability here read from BinFlags; false until the BIN lookup sets the Ebt flag.
    /// </summary>
    public bool IsCardEbtCapable => BinFlags.HasFlag(BinFlag.Ebt);

    /// <summary>
    /// Computed from the flags; the setter exists for the interface and discards any value given.
    /// </summary>
    public bool IsCardEbtOnly
    {
      // Because the credit, debit and gift flags here are always false, this equals
      // IsCardEbtCapable.
      get => IsCardEbtCapable && !IsCardCreditCapable && !IsCardDebitCapable && !IsCardGiftCapable;
      // Assignments are ignored so the value always reflects BinFlags.
      set { }
    }

    ///<inheritdoc/>
    public bool IsCardFleetCapable { get; }

    /// <summary>
    /// Lane the voucher sale runs on.
    /// </summary>
    public Common.ILaneContext Lane { get; set; }

    ///<inheritdoc/>
    public decimal FoodStampAmount { get; set; }

    ///<inheritdoc/>
    public decimal OriginalAmount { get; set; }

    ///<inheritdoc/>
    public PaymentAccountProperties PaymentAccount { get; set; }

    ///<inheritdoc/>
    public PaymentType PaymentType { get; set; }

    ///<inheritdoc/>
    public string ServiceCode { get; set; }

    ///<inheritdoc/>
    public bool PinVerified { get; set; }

    ///<inheritdoc/>
    public SignatureData SignatureData { get; set; }

    ///<inheritdoc/>
    public SignatureStatusCodeDto SignatureStatusCode { get; set; }

    ///<inheritdoc/>
    public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }

    ///<inheritdoc/>
    public LodgingDto Lodging { get; set; }

    ///<inheritdoc/>
    public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }

    ///<inheritdoc/>
    public decimal TipAmount { get; set; }

    ///<inheritdoc/>
    public decimal TransactionAmount { get; set; }

    /// <summary>
    /// Unique transaction id. Remains the same for the life of the transaction (i.e. transaction has been processed completely).
    /// </summary>
    public string TransactionId { get; set; }

    ///<inheritdoc/>
    public decimal TotalAmount { get; set; }

    ///<inheritdoc/>
    public TransactionType TransactionType { get; set; }

    ///<inheritdoc/>
    public ApplicationSection ApplicationSection { get; set; }

    ///<inheritdoc/>
    public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }

    /// <summary>
    ///     Response object to return back to the end point.
    /// </summary>
    public TransactionProcessResponse Response { get; set; }

    /// <summary>
    ///     Model sent to the pinpad during off-line EMV re-authorization for contact or contactless cards.
    /// </summary>
    public OfflineProcessingResult PostHostProcessingResult { get; set; }

    /// <summary>
    /// Healthcare data is not set up here, so it stays null unless the pipeline assigns it.
    /// </summary>
    public HealthcareDto Healthcare { get; set; }

    /// <summary>
    /// True when the BIN lookup found an entry for the card.
    /// </summary>
    public bool HasBinEntry { get; set; }

    /// <summary>
    /// Set from the lane for unattended terminals.
    /// </summary>
    public bool IsUnattended { get; set; }

    /// <summary>
    /// Holder name when the card read provides one.
    /// </summary>
    public string CardHolderName { get; set; }

    /// <summary>
    /// Always false for vouchers, since it has no body.
    /// </summary>
    public bool IsTransactionDebit { get; }

    /// <summary>
    /// Nullable; null means no EBT type has been chosen yet.
    /// </summary>
    public EbtTypeSelection? EbtType { get; set; }

    /// <summary>
    /// Voucher number copied from the initialize request's VoucherNumber.
    /// </summary>
    public string EbtVoucherNumber { get; set; }

    /// <summary>
    /// Passed on to the host unchanged.
    /// </summary>
    public string PinlessPosConversionIndicator { get; set; }

    /// <summary>
    /// Entry methods the lane does not allow.
    /// </summary>
    public CardDataEntryMethods UnsupportedEntryMethods { get; set; }

    /// <summary>
    /// Entry step flags set from request and lane settings.
    /// </summary>
    public bool InvokeManualEntry { get; set; }
    public bool DisplayTransactionAmount { get; set; }
    /// <summary>
    /// Cashback asked for, apart from CashbackAmount.
    /// </summary>
    public decimal RequestedCashbackAmount { get; set; }

    /// <summary>
    /// Set when a non-financial card read is expected.
    /// </summary>
    public bool NonFinancialExpected { get; set; }
    public NonFinancialCardDto NonFinancialCard { get; set; }

    /// <summary>
    /// Doesn't get saved to database
    /// </summary>
    public bool IsCreditOnlyEndPoint => false;

    /// <summary>
    /// Payment types permitted for this transaction.
    /// </summary>
    public PaymentType[] AllowedPaymentTypes { get; set; }
    public Token Token { get; set; }
    /// <summary>
    /// Getter only with no initializer, so always default and null.
    /// </summary>
    public GiftProgramTypes GiftProgramType { get; }
    public string GiftCardProgram { get; }

    public TestModeDto CurrentEnvironment { get; set; }

    /// <summary>
    /// Currency conversion values kept as strings.
    /// </summary>
    public string ForeignTransactionAmount { get; set; }

    public string ForeignCurrencyCode { get; set; }

    public string ConversionRate { get; set; }

    public string DCCRequested { get; set; }
    public FleetDto Fleet { get; set; }

    /// <summary>
    /// Flags set during card processing.
    /// </summary>
    public bool IsQuickChip { get; set; }

    public string EstimatedAmountIndicator { get; set; }
    public bool RejectOfflineApproval { get; set; }

    #endregion ICardDataDto
  }
}
