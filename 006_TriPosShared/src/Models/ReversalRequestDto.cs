using System.Linq;
using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Request to reverse a prior transaction. It carries the same card and terminal data as
    /// ReturnRequestDto but has no Lodging, AutoRental or Fleet members.
    /// </summary>
    public class ReversalRequestDto : RequestBaseDto
    {
        /// <summary>
        /// Indicates whether or not the card holder was present while an EPS transaction was processed.
        /// </summary>
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        /// <summary>
        /// Unique clerk identifier.
        /// </summary>
        public string ClerkNumber { get; set; }
        /// <summary>
        /// A value provided by Global Payments Express; required only for reversal, adjust and capture transactions.
        /// </summary>
        public TransactionIdRequestConfigurationDto Configuration { get; set; }
        /// <summary>
        /// A value added to the transaction amount – the fee can be separate from or included in the transaction amount.
        /// </summary>
        public decimal ConvenienceFeeAmount { get; set; }
        /// <summary>
        /// Indicates the method by which the request will be paid.
        /// </summary>
        public PaymentType PaymentType { get; set; }
        /// <summary>
        /// Provides a location for the merchant to add specific dynamic information about the transaction.
        /// <remarks>The value of this property appears on statements accessible via the Merchant Link application.</remarks>
        /// </summary>
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// Credit Shift Identification Number (SIN)
        /// </summary>
        public string ShiftId { get; set; }
        /// <summary>
        /// Value printed on customer’s copy of receipt; if none is provided, epsTransaction Id will be printed.
        /// </summary>
        public string TicketNumber { get; set; }
        /// <summary>
        /// The amount received or returned during a monetary transaction.
        /// </summary>
        public decimal TransactionAmount { get; set; }
        /// <summary>
        /// A value provided by Global Payments Express; required only for reversal, adjust and capture transactions.
        /// </summary>
        public string TransactionId { get; set; }
        /// <summary>
        /// A value provided by Global Payments Express, required only for tokenized transactions.
        /// </summary>
        public string NetworkTransactionID { get; set; }
        /// <summary>
        /// Indicates the currency code of the transaction.
        /// </summary>
        public CurrencyCodeDto CurrencyCode { get; set; }
        /// <summary>
        /// Indicates the whether a transaction can be processed as partial.
        /// </summary>
        public bool IsPartial { get; set; }
        /// <summary>
        /// The card data.
        /// </summary>
        public CardData CardData { get; set; }
        /// <summary>
        /// A version number identifying the payment application.
        /// </summary>
        public string TerminalEMVKernelVersion { get; set; }
        /// <summary>
        /// A value that identifies the model number of the payment application.
        /// </summary>
        public string TerminalModel { get; set; }
        /// <summary>
        /// A unique value identifying a particular instance of an application and version.
        /// </summary>
        public string TerminalSerialNumber { get; set; }
        /// <summary>
        /// A series of properties defining the specific capability of the entry device
        /// </summary>
        public PinPadCapability PinPadCapability { get; set; }
        /// <summary>
        /// A 4-digit value identifying the payment application environment.
        /// </summary>
        public string TerminalEnvironmentCode { get; set; }
        /// <summary>
        /// A value identifying the composition of the POS host system or integrated POS solution
        /// </summary>
        public string TerminalType { get; set; }
        /// <summary>
        /// true if EMV processing is allowed, false if not
        /// </summary>
        public bool EmvEnabled { get; set; }
        /// <summary>
        /// If set to TRUE then Auth Response might indicate Approved but for an amount less than
        /// the Transaction amount. The recommended approach is to always set this to TRUE
        /// </summary>
        public bool AllowPartialApprovals { get; set; }
        /// <summary>
        /// If set to false the system is NOT to check for a previous request with the same RequestId
        /// If this is set to true and the RequestID has been used previous, it should return a response with an error that the RequestID is not unique
        /// </summary>
        public bool DuplicateCheckDisable { get; set; }
        /// <summary>
        /// Gets or sets the stored card
        /// </summary>
        public StoreCardDto StoreCard { get; set; }
        /// <summary>
        /// Value from 0 to 5, standing for EBT card type. 0 = EBT Not sent, Food Stamps = 1, Cash Benefits = 2
        /// </summary>
        public int EbtTypeIndex { get; set; }
        /// <summary>
        /// Token type of the transaction
        /// </summary>
        public TransactionTokenTypeDto GetTokentype { get; set; }
        /// <summary>
        /// The type of gift card program being used. <see cref="GiftProgramTypes" />
        /// </summary>
        public GiftProgramTypes GiftProgramType { get; set; }
        /// <summary>
        /// The name of the Gift Card Program being used (if any)
        /// </summary>
        public string GiftCardProgram { get; set; }
        /// <summary>
        /// Kept as text, not a bool; its values are decided by whatever reads it.
        /// </summary>
        public string DCCRequested { get; set; }
    }
}
