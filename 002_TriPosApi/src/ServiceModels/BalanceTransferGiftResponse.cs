namespace TriPos.Api.ServiceModels
{
    using System.Runtime.Serialization;
    using ServiceStack.DataAnnotations;
    using ServiceStack.Web;
    using TriPos.Shared.Configuration;
    using TriPos.Shared.Models;
    using TriPos.SelfHostService.swagger;

    /// <summary>
    /// Provides the gift balance transfer response object.
    /// </summary>
    [DataContract(Name = "balanceTransferGiftResponse")]
    public class BalanceTransferGiftResponse : GiftTransactionResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BalanceTransferGiftResponse" /> class.
        /// </summary>
        /// <param name="webRequest">The web request.</param>
        public BalanceTransferGiftResponse(IRequest webRequest)
            : base(webRequest)
        {
            // The type string is set in the constructor so every response of this class reports
            // the same type name to the client.
            this.Type = "balanceTransferGiftResponse";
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
            // The base result is applied first, so the total amount set afterwards is not
            // overwritten by the base update.
            base.UpdateResult(transactionResponse, hostConfig);

            // The total comes straight from the pipeline response; with the transfer, this is the
            // amount the response reports.
            this.TotalAmount = transactionResponse.TotalAmount;
        }
    }
}
