using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Request for giving money to the card/mobile device holder (or an account tied to the card) 
    /// </summary>
    public class ReturnRequestDto : RequestBaseDto
    {
        /// <summary>
        /// Indicates whether the card holder was present while processing the transaction
        /// </summary>
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        /// <summary>
        /// Unique identifier assigned the person who is operating the device.
        /// </summary>
        public string ClerkNumber { get; set; }
        /// <summary>
        /// A series of properties which are designed to control the flow and process of the data
        /// </summary>
        public TransactionIdRequestConfigurationDto Configuration { get; set; }
        /// <summary>
        /// The fee associated with the use of a convenience services
        /// </summary>
        public decimal ConvenienceFeeAmount { get; set; }
        /// <summary>
        /// The method by which the request will be paid
        /// </summary>
        public PaymentType PaymentType { get; set; }
        /// <summary>
        /// A text string, up to 20 alphanumeric chars, indicating an ID for the transaction
        /// </summary>
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// A unique value assigned by a customer/merchant which distinguishes the shift on the merchant host.
        /// </summary>
        public string ShiftId { get; set; }
        /// <summary>
        /// A text string, up to 20 alphanumeric chars, indicating an ID for the transaction
        /// </summary>
        public string TicketNumber { get; set; }
        /// <summary>
        /// The monetary amount of the request made against a pre-stored amount 
        /// </summary>
        public decimal TransactionAmount { get; set; }
        /// <summary>
        /// Global Payments unique identifier supplied by the system for a specific transaction with the Global Payments Express service
        /// </summary>
        public string TransactionId { get; set; }
        /// <summary>
        /// A value provided by Global Payments Express, required only for tokenized transactions.
        /// </summary>
        public string NetworkTransactionID { get; set; }
        /// <summary>
        /// The unique designation of currency code of a particular country
        /// </summary>
        public CurrencyCodeDto CurrencyCode { get; set; }
        /// <summary>
        /// A series of properties allowing the partial approval of a request by the Global Payments Express service
        /// </summary>
        public bool IsPartial { get; set; }
        /// <summary>
        /// A series of properties pertaining to data associated with the card/payment used to complete the transaction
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
        /// Gets or sets the Lodging
        /// </summary>
        public LodgingDto Lodging { get; set; }
        /// <summary>
        /// Kept as text, not a bool; its values are decided by whatever reads it.
        /// </summary>
        public string DCCRequested { get; set; }
        /// <summary>
        /// Gets or sets the AutoRental <see cref="AutoRentalDto"/>
        /// </summary>
        public IAutoRentalDto AutoRental { get; set; } = new AutoRentalDto();
        /// <summary>
        /// Gets or sets the Fleet object
        /// </summary>
        public FleetDto Fleet { get; set; } = new FleetDto();

    }
}
