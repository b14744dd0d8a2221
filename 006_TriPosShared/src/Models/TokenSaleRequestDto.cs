using TriPos.Shared.Common;
using TriPos.Shared.Requests;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Token sale request; fields match TokenAuthorizationRequestDto. TotalAmount adds the four
    /// parts, for example 10.00 + 1.50 + 2.00 + 0.30 = 13.80.
    /// </summary>
    public class TokenSaleRequestDto : RequestBaseDto, IAutoRentalCapableDto
    {
        /// <summary>
        /// A system-generated unique identifier returned in a previous recurring payment transaction response.
        /// </summary>
        public string TokenId { get; set; }
        /// <summary>
        /// Token type of the transaction.
        /// </summary>
        public TransactionTokenTypeDto TokenProvider { get; set; }
        /// <summary>
        /// A value representing a previously stored card.
        /// </summary>
        public string VaultId { get; set; }
        /// <summary>
        /// Gets or sets the card logo (brand)
        /// </summary>
        public CardBrandDto CardLogo { get; set; }
        /// <summary>
        /// Gets or sets ExpirationMonth
        /// </summary>
        public string ExpirationMonth { get; set; }
        /// <summary>
        /// Gets or sets ExpirationYear
        /// </summary>
        public string ExpirationYear { get; set; }
        /// <summary>
        /// Gets or sets the AVS/Card Holder Address
        /// </summary>
        public TriPos.Shared.Requests.AddressDto Address { get; set; }
        /// <summary>
        /// The amount of the convenience fee (added to Transaction)
        /// </summary>
        public decimal ConvenienceFeeAmount { get; set; }
        /// <summary>
        /// The amount of the credit surcharge (added to Transaction)
        /// </summary>
        public decimal CreditSurchargeAmount { get; set; }
        /// <summary>
        /// The monetary amount of the tip (added to Transaction)
        /// </summary>
        public decimal TipAmount { get; set; }
        /// <summary>
        /// The monetary amount of the transaction before adding taxes for various fees (amounts are added to this)
        /// </summary>
        public decimal TransactionAmount { get; set; }
        /// <summary>
        /// A series of properties which are designed to control the flow and process of the data
        /// </summary>
        public RequestConfigurationDto Configuration { get; set; }
        /// <summary>
        /// A unique value assigned by a customer/merchant which indicates an identifier for the person who is operating the device.
        /// </summary>
        public string ClerkNumber { get; set; }
        /// <summary>
        /// A text string, up to 20 alphanumeric chars, indicating an ID for the transaction
        /// </summary>
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// A unique value assigned by a customer/merchant which distinguishes the shift on the merchant host.
        /// </summary>
        public string ShiftId { get; set; }
        /// <summary>
        /// A value accepted on input, and included on Host system output for merchant reference.
        /// <remarks>The value can be printed on the receipt, to assist in identifying the transaction in the merchant system.</remarks>
        /// </summary>
        public string TicketNumber { get; set; }
        /// <summary>
        /// Gets or sets the Health Care data for the request
        /// </summary>
        public HealthcareDto Healthcare { get; set; }
        /// <summary>
        /// Gets or sets the AutoRentalDto
        /// </summary>
        public IAutoRentalDto AutoRental { get; set; }
        /// <summary>
        /// Get the total of Transaction Amount, Convenience Fee, and Tip
        /// </summary>
        public decimal TotalAmount { get { return TransactionAmount + ConvenienceFeeAmount + TipAmount + CreditSurchargeAmount; } }
        /// <summary>
        /// Kept as text, not a bool; its values are decided by whatever reads it.
        /// </summary>
        public string DCCRequested { get; set; }
        /// <summary>
        /// A value that describes the type of use for this Token Sale, which is used to indicate the type of transaction that will be processed.
        /// </summary>
        public string EstimatedAmountIndicator { get; set; }
    }
}
