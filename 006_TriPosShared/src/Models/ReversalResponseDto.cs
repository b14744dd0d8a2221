 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Result of a reversal; same fields as ReturnResponseDto.
    /// </summary>
    public class ReversalResponseDto : BaseResponseDto
    {
        /// <summary>
        /// A card brand supplied by the pin pad
        /// </summary>
        public string CardLogo { get; set; }
        /// <summary>
        /// The amount of fee associated with the use of a convenience services
        /// </summary>
        public decimal ConvenienceFeeAmount { get; set; }
        /// <summary>
        /// The payment type.
        /// </summary>
        public string PaymentType { get; set; }
        /// <summary>
        /// The unique string representing a unique merchant device assigned by Global Payments Express Services at production setup
        /// </summary>
        public string TerminalId { get; set; }
        /// <summary>
        /// The monetary amount of a transaction or amoount of money in a monetary value transaction category
        /// </summary>
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// (derivative) The last 4 digits (only) of the credit card for display in UI or to store as reference only
        /// Accepted Card brands : Visa, MC, Amex, Discover, PayPal, Apple Pay, Android Pay, Samsung Pay, pLCC, Credit, Debit, Gift, EBT, and GIFT
        /// </summary>
        public string AccountNumber { get; set; }
        /// <summary>
        /// Balance amount.
        /// <remarks>Needed for certain financial accounts</remarks>
        /// </summary>
        public decimal? BalanceAmount { get; set; }
        /// <summary>
        /// A value provided by Global Payments Express.
        /// </summary>
        public string TokenId { get; set; }
        /// <summary>
        /// Value to identify the kind of the token
        /// </summary>
        public string TokenProvider { get; set; }
        /// <summary>
        /// The Balance of the points on the gift card
        /// </summary>
        public string GiftPointsBalance { get; set; }
        /// <summary>
        /// The rewards level of the gift card
        /// </summary>
        public string GiftRewardLevel { get; set; }
    }
}
