using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Pipelines.Dto
{
  /// <summary>
  /// Working state for an authorization completion as it passes through card reading, BIN lookup,
  /// host processing and response building. Each interface exposes a subset of these members to one
  /// pipeline step.
  /// </summary>
  public class AuthorizationCompletionPipelineDto :
      TriPos.Shared.Requests.IRequestId,
      ITransactionData,
      IObtainCardDataDto,
      IBuildTransactionProcessResponseDto,
      IGetPaymentTypeForAuthorizationDto,
      IStoreAndForwardDto,
      IHostDataDto,
      IUserInteractionDto,
      IProcessCardDataDto,
      IInitializePipelineDto,
      ITransactionFlowDto,
      ITransactionPipelineDto,
      IPreHostProcessingDto,
      IDelayedHostProcessingDto,
      IHostProcessingDto,
      IPinPadPostHostProcessingDto,
      ICheckCardTypeDto,
      IBinQueryDto,
      IAutoRentalCapableDto
  {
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
    /// Billing address from AVS information found on magnetic stripe card
    /// </summary>
    public Shared.Requests.AddressDto Address { get; set; }

    /// <summary>
    /// Allow partial approvals if the amount is higher than the pre-paid amount loaded on the card
    /// </summary>
    public bool AllowPartialApprovals { get; set; }

    ///<inheritdoc/>
    public Shared.Requests.ApplicationSection ApplicationSection { get; set; }

    /// <summary>
    /// Gets or sets the approval number.
    /// </summary>
    /// <value>
    /// The approval number.
    /// </value>
    public string ApprovalNumber { get; set; }

    /// <summary>
    /// Specifies whether the original transaction request is allowing cashback amounts.
    /// </summary>
    public bool IsCashbackAllowed => CashbackOptions != null && (!string.IsNullOrWhiteSpace(CashbackOptions.SelectionAmounts) || CashbackOptions.ManualEntry != null);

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
    /// Holder's name
    /// </summary>
    public string CardHolderName { get; set; }

    /// <summary>
    /// This is sent by the client - not be confused with <see cref="CardData.CardHolderPresentCode"/>
    /// </summary>
    public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }

    ///<inheritdoc/>
    public CustomTransactionFlow CustomFlow { get; set; }

    ///<inheritdoc/>
    public PinData CardPinData { get; set; }

    ///<inheritdoc/>
    public SecurityCodeData CardSecurityCodeData { get; set; }

    /// <summary>
    /// Part of TotalAmount, so any cashback set here raises the amount sent for the completion.
    /// </summary>
    public decimal CashbackAmount { get; set; }

    /// <summary>
    /// Overrides the lane cashback options during end pint transactions
    /// </summary>
    public CashbackOptionsDto CashbackOptions { get; set; }

    /// <summary>
    /// Query for transactions that use the exact same account number and amount within the past 30 seconds where the bin is configured.
    /// </summary>
    public bool CheckForDuplicateTransactions { get; set; }

    /// <summary>
    /// Clerk/employee ID or number
    /// </summary>
    public string ClerkNumber { get; set; }

    /// <summary>
    /// Optional commercial card customer code. If this value is null, it will not be sent in the transaction processing request.
    /// </summary>
    public string CommercialCardCustomerCode { get; set; }

    /// <summary>
    /// Both are nullable so an unset value stays distinct from the enum's default member.
    /// </summary>
    public RecurringPaymentType? RecurringPaymentType { get; set; }
    public SubmissionType? SubmissionType { get; set; }

    /// <summary>
    /// Passed through from the request; this type does not check its format.
    /// </summary>
    public string NetworkTransactionID { get; set; }

    ///<inheritdoc/>
    public decimal ConvenienceFeeAmount { get; set; }

    ///<inheritdoc/>
    public Shared.Requests.CredentialsSection Credentials { get; set; }

    ///<inheritdoc/>
    public decimal CreditSurchargeAmount { get; set; }

    ///<inheritdoc/>
    public EmvFallbackType EmvFallback { get; set; }

    /// <summary>
    /// Terminal entry mode model
    /// </summary>
    public TransactionDataEntryModeDto EntryMode { get; set; }

    /// <summary>
    /// 2-digit card expiration month
    /// </summary>
    public string ExpirationMonth { get; set; }

    /// <summary>
    /// 2-digit card expiration year
    /// </summary>
    public string ExpirationYear { get; set; }

    /// <summary>
    /// Industry-specific data; null when the request did not carry it.
    /// </summary>
    public LodgingDto Lodging { get; set; }

    public IAutoRentalDto AutoRental { get; set; }

    /// <summary>
    /// Set when a force or reversal is used in the request and have already been sent to the host for processing
    /// </summary>
    public Hosts.Interfaces.IHostResponse HostResponse { get; set; }

    ///<inheritdoc/>
    public string AuthorizationSignature { get; set; }

    ///<inheritdoc/>
    public bool ReturnLogs { get; set; }

    ///<inheritdoc/>
    public TestModeDto TestMode { get; set; }

    ///<inheritdoc/>
    public bool BinQuerySuccessful { get; set; }

    /// <summary>
    /// Set by card processing; no member here reads it.
    /// </summary>
    public bool Prepaid { get; set; }

    ///<inheritdoc/>
    public bool IsCardCreditCapable => BinFlags.HasFlag(BinFlag.CreditCard) || BinFlags.HasFlag(BinFlag.CheckCard);

    ///<inheritdoc/>
    public bool IsCardDebitCapable => BinFlags.HasFlag(BinFlag.DebitCard) || BinFlags.HasFlag(BinFlag.CheckCard);

    ///<inheritdoc/>
    public bool IsCardDebitOnly => IsCardDebitCapable && !IsCardCreditCapable && !IsCardGiftCapable;

    ///<inheritdoc/>
    public bool IsCardCreditOnly => IsCardCreditCapable && !IsCardDebitCapable && !IsCardGiftCapable;

    ///<inheritdoc/>
    public bool IsCardHealthcareCapable => BinFlags.HasFlag(BinFlag.HsaFsaAccount);

    ///<inheritdoc/>
    public bool IsCardGiftCapable => BinFlags.HasFlag(BinFlag.GiftCard);

    ///<inheritdoc/>
    public bool IsCardGiftOnly => IsCardGiftCapable && !IsCardCreditCapable && !IsCardDebitCapable;

    /// <summary>
    /// Set to whether the pin pad is in interactive mode
    /// </summary>
    public bool IsPinPadInteractiveMode { get; set; }

    ///<inheritdoc/>
    public bool IsTransactionDebit => IsCardDebitCapable && PaymentType == PaymentType.Debit;

    /// <summary>
    /// Lane the transaction runs on; null until the pipeline assigns it.
    /// </summary>
    public Common.ILaneContext Lane { get; set; }

    ///<inheritdoc/>
    public MarketCodeDto MarketCode { get; set; }

    /// <summary>
    /// Valid list of networks built from the products on the decrypted emv tag (9F06)
    /// </summary>
    public System.Collections.Generic.HashSet<string> Networks { get; set; }

    ///<inheritdoc/>
    public decimal OriginalAmount { get; set; }

    ///<inheritdoc/>
    public Shared.Requests.PaymentAccountProperties PaymentAccount { get; set; }

    ///<inheritdoc/>
    public PaymentType PaymentType { get; set; }

    ///<inheritdoc/>
    public bool PinVerified { get; set; }

    ///<inheritdoc/>
    public string ReferenceNumber { get; set; }

    /// <summary>
    /// Identifier carried over from the initialize request to match the response.
    /// </summary>
    public string RequestId { get; set; }

    ///<inheritdoc/>
    public decimal? SalesTaxAmount { get; set; }

    ///<inheritdoc/>
    public string ServiceCode { get; set; }

    ///<inheritdoc/>
    public SignatureData SignatureData { get; set; }

    /// <summary>
    /// Kept beside SignatureData; this class does not keep the two in step.
    /// </summary>
    public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }

    ///<inheritdoc/>
    public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }

    ///<inheritdoc/>
    public string ShiftId { get; set; }

    ///<inheritdoc/>
    public string TicketNumber { get; set; }
    public bool IsAmountNotRequired => TransactionType == TransactionType.BalanceInquiry || TransactionType == TransactionType.StandAloneBalance;
    public bool IsPinRequired => TransactionType != TransactionType.ManualLater;

    ///<inheritdoc/>
    public decimal TipAmount { get; set; }

    ///<inheritdoc/>
    public decimal TotalAmount => OriginalAmount + ConvenienceFeeAmount + TipAmount + CashbackAmount;

    ///<inheritdoc/>
    public string TransactionId { get; set; }

    ///<inheritdoc/>
    public TransactionType TransactionType { get; set; }

    /// <summary>
    ///     Response object to return back to the end point.
    /// </summary>
    public Shared.Models.TransactionProcessResponse Response { get; set; }

    /// <summary>
    ///     Model sent to the pinpad in order to perform a contact or contactless card reversal.
    /// </summary>
    public ReversalReason ReversalReason { get; set; }

    /// <summary>
    /// Result reported after host processing.
    /// </summary>
    public OfflineProcessingResult PostHostProcessingResult { get; set; }

    public Shared.Models.HealthcareDto Healthcare { get; set; }
    /// <summary>
    /// Whether the lane supports healthcare, kept separate from IsCardHealthcareCapable, which
    /// comes from the BIN flags.
    /// </summary>
    public bool IsHealthcareSupported { get; set; }

    /// <summary>
    /// Whether the BIN lookup found an entry; with no entry BinFlags keeps its default and every
    /// IsCard... capability reads false.
    /// </summary>
    public bool HasBinEntry { get; set; }

    public bool IsUnattended { get; set; }

    public bool NonFinancialExpected { get; set; }

    public Shared.Models.NonFinancialCardDto NonFinancialCard { get; set; }

    /// <summary>
    /// Threshold used when deciding on a signature for credit sales.
    /// </summary>
    public decimal CreditSaleSignatureThresholdAmount { get; set; }

    public CardDataEntryMethods UnsupportedEntryMethods { get; set; }

    public StoreCardDto StoreCard { get; set; }

    /// <summary>
    /// Nullable so no EBT selection can be told apart from the enum's first value.
    /// </summary>
    public EbtTypeSelection? EbtType { get; set; }
    public DebitAccountType DebitAccountType { get; set; }
    public string EbtVoucherNumber { get; set; }
    public string PinlessPosConversionIndicator { get; set; }

    /// <summary>
    /// Flags for the card entry step, set from request and lane settings.
    /// </summary>
    public bool InvokeManualEntry { get; set; }
    public bool DisplayTransactionAmount { get; set; }
    public bool IsManualEntryAllowed { get; set; }
    /// <summary>
    /// Cashback asked for, kept apart from CashbackAmount, the value that counts in TotalAmount.
    /// </summary>
    public decimal RequestedCashbackAmount { get; set; }
    public bool AllowDebit { get; set; }

    /// <summary>
    /// Doesn't get saved to database
    /// </summary>
    public bool IsCreditOnlyEndPoint => true;

    /// <summary>
    /// Host availability, set during processing.
    /// </summary>
    public bool IsHostOnline { get; set; }
    public bool TransactionStored { get; set; }

    /// <summary>
    /// Always false here, matching IsCreditOnlyEndPoint being always true: completions are handled
    /// as credit, so a debit prompt is never offered.
    /// </summary>
    public bool IsDebitAllowed => false;

    public PaymentType[] AllowedPaymentTypes { get; set; }
    public Token Token { get; set; }
    /// <summary>
    /// Getter only with no initializer, so these always hold the type's default and null.
    /// </summary>
    public GiftProgramTypes GiftProgramType { get; }
    public string GiftCardProgram { get; }

    public TestModeDto CurrentEnvironment { get; set; }

    /// <summary>
    /// Currency conversion values are kept as strings exactly as exchanged, with no parsing here.
    /// </summary>
    public string ForeignTransactionAmount { get; set; }

    public string ForeignCurrencyCode { get; set; }

    public string ConversionRate { get; set; }

    public string DCCRequested { get; set; }

    public bool IsFleetSupported { get; set; }

    public FleetDto Fleet { get; set; }

    /// <summary>
    /// Reads BinFlags like the other capability checks, so it is false until the BIN lookup sets
    /// the flags.
    /// </summary>
    public bool IsCardFleetCapable => BinFlags.HasFlag(BinFlag.FleetCard);

    public bool IsQuickChip { get; set; }

    public string EstimatedAmountIndicator { get; set; }
    /// <summary>
    /// Set by processing and read by later steps.
    /// </summary>
    public bool RejectOfflineApproval { get; set; }
    #endregion ICardDataDto
  }
}
