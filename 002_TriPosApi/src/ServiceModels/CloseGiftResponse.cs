namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using ServiceStack.DataAnnotations;
    using ServiceStack.Web;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Models;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Provides the close gift response object
    /// </summary>
    [DataContract(Name = "CloseGiftResponse")]
    public class CloseGiftResponse : GiftTransactionResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloseGiftResponse" /> class.
        /// </summary>
        /// <param name="webRequest">The web request.</param>
        public CloseGiftResponse(IRequest webRequest)
            : base(webRequest)
        {
            // This type name starts with a capital letter, matching the data contract name above
            // rather than the lower-case style of the other responses.
            this.Type = "CloseGiftResponse";
        }

        /// <summary>
        /// Gets or sets the total amount of the transaction.
        /// </summary>
        /// <value>The total amount.</value>
        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [Parameters(DefaultParam = "", Max = "12")]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Updates the result.
        /// </summary>
        /// <param name="transactionResponse">The transaction response.</param>
        /// <param name="hostConfig">The host configuration.</param>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            // The base update runs before the total is copied, so the total set here is the final
            // value in the response.
            base.UpdateResult(transactionResponse, hostConfig);

            // The total comes from the pipeline response after the close; when the card balance is
            // reduced to zero this reports the amount involved.
            this.TotalAmount = transactionResponse.TotalAmount;
        }
    }
}
