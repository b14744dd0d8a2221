/*
 * Response returned for a gift card activation: it inherits the common gift transaction fields and
 * adds the transaction's total amount. When the processor's result arrives, UpdateResult lets the
 * base class fill the shared fields first and then copies the total across, so the serialized
 * response carries both.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "activateGiftResponse")]
    public class ActivateGiftResponse : GiftTransactionResponse
    {
        public ActivateGiftResponse(IRequest webRequest) : base(webRequest)
        {
            // Type is set to the same string as the data contract name, so the response identifies
            // its own kind in its body.
            Type = "activateGiftResponse";
        }

        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [Parameters(Max = "12", DefaultParam = "")]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Updates the Activate Response result.
        /// </summary>
        /// <param name="transactionResponse">The transaction response.</param>
        /// <param name="hostConfig">The host configuration.</param>
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);
            this.TotalAmount = transactionResponse.TotalAmount;
        }
    }
}
