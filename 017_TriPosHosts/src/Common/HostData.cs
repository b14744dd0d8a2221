using System.Collections.Generic;
using AutoMapper;
using TriPos.Hosts.Express;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;

namespace TriPos.Hosts.Common
{
    /// <summary>
    /// Class HostData.
    /// Implements the <see cref="TriPos.Shared.Requests.IRequestId" />
    /// </summary>
    /// <seealso cref="TriPos.Shared.Requests.IRequestId" />
    public class HostData : IRequestId
    {
        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public AddressDto Address { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [allow partial approvals].
        /// </summary>
        /// <value><c>true</c> if [allow partial approvals]; otherwise, <c>false</c>.</value>
        public bool AllowPartialApprovals { get; set; }
        /// <summary>
        /// Gets or sets the application.
        /// </summary>
        /// <value>The application.</value>
        public ApplicationSection Application { get; set; }
        /// <summary>
        /// Gets or sets the approval number.
        /// </summary>
        /// <value>The approval number.</value>
        public string ApprovalNumber { get; set; }
        /// <summary>
        /// Gets or sets the automatic rental.
        /// </summary>
        /// <value>The automatic rental.</value>
        public IAutoRentalDto AutoRental { get; set; }
        /// <summary>
        /// Gets or sets the card data.
        /// </summary>
        /// <value>The card data.</value>
        public CardData CardData { get; set; }
        /// <summary>
        /// Gets or sets the card holder present code.
        /// </summary>
        /// <value>The card holder present code.</value>
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        /// <summary>
        /// Gets or sets the cashback amount.
        /// </summary>
        /// <value>The cashback amount.</value>
        public decimal CashbackAmount { get; set; }
        /// <summary>
        /// Gets or sets the clerk number.
        /// </summary>
        /// <value>The clerk number.</value>
        public string ClerkNumber { get; set; }
        /// <summary>
        /// Gets or sets the commercial card customer code.
        /// </summary>
        /// <value>The commercial card customer code.</value>
        public string CommercialCardCustomerCode { get; set; }
        /// <summary>
        /// Gets or sets the convenience fee amount.
        /// </summary>
        /// <value>The convenience fee amount.</value>
        public decimal ConvenienceFeeAmount { get; set; }
        /// <summary>
        /// Gets or sets the credentials.
        /// </summary>
        /// <value>The credentials.</value>
        public CredentialsSection Credentials { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [duplicate check disable].
        /// </summary>
        /// <value><c>true</c> if [duplicate check disable]; otherwise, <c>false</c>.</value>
        public bool DuplicateCheckDisable { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [duplicate override].
        /// </summary>
        /// <value><c>true</c> if [duplicate override]; otherwise, <c>false</c>.</value>
        public bool DuplicateOverride { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [emv enabled].
        /// </summary>
        /// <value><c>true</c> if [emv enabled]; otherwise, <c>false</c>.</value>
        public bool EmvEnabled { get; set; }
        /// <summary>
        /// Gets or sets the emv fallback.
        /// </summary>
        /// <value>The emv fallback.</value>
        public EmvFallbackType EmvFallback { get; set; }
        /// <summary>
        /// Gets or sets the entry mode.
        /// </summary>
        /// <value>The entry mode.</value>
        public TransactionDataEntryModeDto EntryMode { get; set; }
        /// <summary>
        /// Gets or sets the lane identifier.
        /// </summary>
        /// <value>The lane identifier.</value>
        public int LaneId { get; set; }
        /// <summary>
        /// Gets or sets the market code.
        /// </summary>
        /// <value>The market code.</value>
        public MarketCodeDto MarketCode { get; set; }
        /// <summary>
        /// Gets or sets the payment account.
        /// </summary>
        /// <value>The payment account.</value>
        public PaymentAccountProperties PaymentAccount { get; set; }
        /// <summary>
        /// Gets or sets the type of the payment.
        /// </summary>
        /// <value>The type of the payment.</value>
        public PaymentType PaymentType { get; set; }
        /// <summary>
        /// Gets or sets the pin data.
        /// </summary>
        /// <value>The pin data.</value>
        public PinData PinData { get; set; }
        /// <summary>
        /// Gets or sets the pin pad capability.
        /// </summary>
        /// <value>The pin pad capability.</value>
        public PinPadCapability PinPadCapability { get; set; }
        /// <summary>
        /// Gets or sets the reference number.
        /// </summary>
        /// <value>The reference number.</value>
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// Gets or sets the shift identifier.
        /// </summary>
        /// <value>The shift identifier.</value>
        public string ShiftId { get; set; }
        /// <summary>
        /// Gets or sets the start and end of the date/time range a transaction query asks for.
        /// </summary>
        public string TransactionDateTimeBegin { get; set; }
        public string TransactionDateTimeEnd { get; set; }
        /// <summary>
        /// Gets or sets the debit surcharge amount.
        /// </summary>
        /// <value>The debit surcharge amount.</value>
        public decimal DebitSurchargeAmount { get; set; }
        /// <summary>
        /// Gets or sets the subtotal amount.
        /// </summary>
        /// <value>The subtotal amount.</value>
        public decimal SubtotalAmount { get; set; }
        /// <summary>
        /// Gets or sets the tax amount.
        /// </summary>
        /// <value>The tax amount.</value>
        public decimal TaxAmount { get; set; }
        /// <summary>
        /// Gets or sets the terminal environment code.
        /// </summary>
        /// <value>The terminal environment code.</value>
        public TerminalEnvironmentCode TerminalEnvironmentCode { get; set; }
        /// <summary>
        /// Gets or sets the terminal serial number.
        /// </summary>
        /// <value>The terminal serial number.</value>
        public string TerminalSerialNumber { get; set; }
        /// <summary>
        /// Gets or sets the type of the terminal.
        /// </summary>
        /// <value>The type of the terminal.</value>
        public TriPos.Shared.Common.TerminalType TerminalType { get; set; }
        /// <summary>
        /// Gets or sets the ticket number.
        /// </summary>
        /// <value>The ticket number.</value>
        public string TicketNumber { get; set; }
        /// <summary>
        /// Gets or sets the tip amount.
        /// </summary>
        /// <value>The tip amount.</value>
        public decimal TipAmount { get; set; }
        /// <summary>
        /// Gets or sets the total amount.
        /// </summary>
        /// <value>The total amount.</value>
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// Gets or sets the transaction identifier.
        /// </summary>
        /// <value>The transaction identifier.</value>
        public string TransactionId { get; set; }
        /// <summary>
        /// Gets or sets the type of the transaction.
        /// </summary>
        /// <value>The type of the transaction.</value>
        public TransactionType TransactionType { get; set; }
        /// <summary>
        /// Gets or sets the terminal model.
        /// </summary>
        /// <value>The terminal model.</value>
        public string TerminalModel { get; set; }
        /// <summary>
        /// Gets or sets the terminal EMV kernel version.
        /// </summary>
        /// <value>The terminal EMV kernel version.</value>

        public string TerminalEMVKernelVersion { get; set; }
        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>The token.</value>
        public TokenWithVaultId Token { get; set; }
        /// <summary>
        /// Gets or sets the card logo.
        /// </summary>
        /// <value>The card logo.</value>
        public string CardLogo { get; set; }
        /// <summary>
        /// Gets or sets the expiration month.
        /// </summary>
        /// <value>The expiration month.</value>
        public string ExpirationMonth { get; set; }
        /// <summary>
        /// Gets or sets the expiration year.
        /// </summary>
        /// <value>The expiration year.</value>
        public string ExpirationYear { get; set; }
        /// <summary>
        /// Gets or sets the account number.
        /// </summary>
        /// <value>The account number.</value>
        public string AccountNumber { get; set; }
        /// <summary>
        /// Gets or sets the name of the card holder.
        /// </summary>
        /// <value>The name of the card holder.</value>
        public string CardHolderName { get; set; }
        /// <summary>
        /// Gets or sets the bin.
        /// </summary>
        /// <value>The bin.</value>
        public string BinValue { get; set; }
        /// <summary>
        /// Gets or sets the healthcare.
        /// </summary>
        /// <value>The healthcare.</value>
        public HealthcareDto Healthcare { get; set; }
        /// <summary>
        /// Gets or sets the lodging.
        /// </summary>
        /// <value>The lodging.</value>
        public LodgingDto Lodging { get; set; }

        /// <summary>
        /// EMV Issuer Script Results.
        /// </summary>
        public TlvCollection IssuerScriptResults { get; set; } 

        /// <summary>
        /// Gets a value indicating whether this instance is payment account transaction.
        /// </summary>
        /// <value><c>true</c> if this instance is payment account transaction; otherwise, <c>false</c>.</value>
        public bool IsPaymentAccountTransaction => !string.IsNullOrWhiteSpace(PaymentAccount?.PaymentAccountId);
        
        /// <summary>
        /// Gets or sets the store card.
        /// </summary>
        /// <value>The store card.</value>
        public StoreCardDto StoreCard { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance is store card transaction.
        /// </summary>
        /// <value><c>true</c> if this instance is store card transaction; otherwise, <c>false</c>.</value>
        public bool IsStoreCardTransaction => PaymentType == PaymentType.StoreCard &&
                                               StoreCard?.Id != null &&
                                               StoreCard.Password != null;

        /// <summary>
        /// Gets or sets the BIN attributes of the card, each with whether it applies.
        /// </summary>
        public Dictionary<string, bool> BinAttributes { get; set; } = new Dictionary<string, bool>();
        /// <summary>
        /// Gets or sets the dynamic currency conversion request status.
        /// </summary>
        public string DCCRequested { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this is a deferred (stored and forwarded) authorization.
        /// </summary>
        public bool DeferredAuthIndicator { get; set; }
        /// <summary>
        /// Gets or sets the Express EBT type index.
        /// </summary>
        public int EbtTypeIndex { get; set; }
        /// <summary>
        /// Gets or sets the raw request sent to the host.
        /// </summary>
        public string RawRequest { get; set; }
        /// <summary>
        /// Gets or sets the conversion rate.
        /// </summary>
        public string ConversionRate { get; set; }
        /// <summary>
        /// Gets or sets the currency code.
        /// </summary>
        public CurrencyCodeDto CurrencyCode { get; set; }
        /// <summary>
        /// Gets or sets the current environment.
        /// </summary>
        public TestModeDto CurrentEnvironment { get; set; }
        /// <summary>
        /// Gets or sets the debit account type.
        /// </summary>
        public DebitAccountType DebitAccountType { get; set; }
        /// <summary>
        /// Gets or sets the EBT voucher number.
        /// </summary>
        public string EbtVoucherNumber { get; set; }
        /// <summary>
        /// Gets or sets the estimated amount indicator.
        /// </summary>
        public string EstimatedAmountIndicator { get; set; }
        /// <summary>
        /// Gets or sets the fleet data.
        /// </summary>
        public FleetDto Fleet { get; set; }
        /// <summary>
        /// Gets or sets the foreign currency code.
        /// </summary>
        public string ForeignCurrencyCode { get; set; }
        /// <summary>
        /// Gets or sets the foreign transaction amount.
        /// </summary>
        public string ForeignTransactionAmount { get; set; }
        /// <summary>
        /// Gets or sets the gift card.
        /// </summary>
        public GiftCardDto GiftCard { get; set; }
        /// <summary>
        /// Gets or sets the gift card program.
        /// </summary>
        public string GiftCardProgram { get; set; }
        /// <summary>
        /// Gets or sets the gift program type.
        /// </summary>
        public GiftProgramTypes GiftProgramType { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether manual entry was invoked.
        /// </summary>
        public bool InvokeManualEntry { get; set; }
        /// <summary>
        /// Gets or sets the network transaction identifier.
        /// </summary>
        public string NetworkTransactionID { get; set; }
        /// <summary>
        /// Gets or sets the pinless POS conversion indicator.
        /// </summary>
        public string PinlessPosConversionIndicator { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether quick chip is enabled.
        /// </summary>
        public bool QuickChip { get; set; }
        /// <summary>
        /// Gets or sets the recurring payment type.
        /// </summary>
        public RecurringPaymentType? RecurringPaymentType { get; set; }
        /// <summary>
        /// Gets or sets the submission type.
        /// </summary>
        public SubmissionType? SubmissionType { get; set; }
        /// <summary>
        /// Gets or sets the credit surcharge amount.
        /// </summary>
        public decimal SurchargeAmount { get; set; }
        /// <summary>
        /// Gets or sets the terminal application version.
        /// </summary>
        public string TerminalApplicationVersion { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the terminal can take a PIN.
        /// </summary>
        public bool TerminalPinCapability { get; set; }

        /// <summary>
        /// Identifier required by IRequestId, so host data can be correlated with the request that
        /// produced it. Nothing in this class sets or checks it, so it stays null unless the caller
        /// assigns it.
        /// </summary>
        public string RequestId { get; set; }
    }
}
