using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Token refund request. TotalAmount adds only the convenience fee, because refunds carry no
    /// tip or surcharge field.
    /// </summary>
    public class TokenRefundRequestDto : RequestBaseDto
    {
        /// <summary>
        /// The fee associated with the use of a convenience services
        /// </summary>
        public decimal ConvenienceFeeAmount { get; set; }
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
        /// Returned amount for the return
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
        /// Get the total of Transaction Amount and Convenience Fee
        /// </summary>
        public decimal TotalAmount { get { return TransactionAmount + ConvenienceFeeAmount; } }
        /// <summary>
        /// Kept as text, not a bool; its values are decided by whatever reads it.
        /// </summary>
        public string DCCRequested { get; set; }
    }
}
