using TriPos.Shared.Common;
 
namespace TriPos.Shared.Models
{
    /// <summary>
    /// Flow options for sale and authorization requests. The nullable flags let a request leave an
    /// option unset, which is not the same as false.
    /// </summary>
    public class RequestConfigurationDto
    {
        /// <summary>
        /// Set to TRUE to allow Global Payments Express to partially approve a request.
        /// </summary>
        public bool? AllowPartialApprovals { get; set; }
        /// <summary>
        /// Set to true so the system can check for duplicate transaction attempts
        /// </summary>
        public bool? CheckForDuplicateTransactions { get; set; }
        /// <summary>
        /// Gets or sets the Market Code
        /// </summary>
        public MarketCodeDto MarketCode { get; set; }
    }
}
