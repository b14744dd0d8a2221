/*
 * Shapes the response for a credit card force. Construction stamps the response type name.
 * UpdateResult runs the base update first, then adds a QuickChip message for two transaction
 * statuses. GetApiLinks offers return, reversal and void follow-up links only when the force was
 * approved and has both an id and a payment type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using ServiceStack.Web;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Credit card force response
    /// </summary>
    [DataContract(Name = "creditCardForceResponse")]
    public class CreditCardForceResponse : BaseCardResponse
    {
        public CreditCardForceResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "creditCardForceResponse";
        }

        /// <summary>
        /// Message unique to QuickChip pre-read transactions only
        /// </summary>
        [DataMember(Name = "quickChipMessage")]
        [Description("The message unique to QuickChip pre-read functionality only.")]
        [Parameters(Max = "500", DefaultParam = "")]
        public string QuickChipMessage { get; set; }

        /// <inheritdoc/> 
        public override void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            base.UpdateResult(transactionResponse, hostConfig);

            // Any status other than the two below leaves QuickChipMessage as it was.
            switch (transactionResponse.StatusCode)
            {
                case Shared.Common.TransactionFlowStatus.CardDataCollectedPendingApproval:
                    QuickChipMessage = "Card Data collected: Waiting for final Amount";
                    break;
                case Shared.Common.TransactionFlowStatus.CancelledByCardholder:
                    QuickChipMessage = "Cancelled by Card Holder...";
                    break;
            }
        }

        /// <inheritdoc/>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var links = new List<ApiLink>();

            // All three checks must pass. For example, an approved force with PaymentType still
            // NotSet gets no links.
            if (IsApproved && !string.IsNullOrEmpty(TransactionId) && PaymentType != PaymentType.NotSet)
            {
                links.Add(ApiLink.Create(ApiLink.Return.Link, TransactionId, PaymentType, WebRequest));
                links.Add(ApiLink.Create(ApiLink.Reversal.Link, TransactionId, PaymentType, WebRequest));
                // The void link is built from the transaction id alone, without the payment type
                // that return and reversal take.
                links.Add(ApiLink.Create(ApiLink.Void.Link, TransactionId, WebRequest));
            }

            // When no links apply, this returns an empty list rather than null.
            return links;
        }
    }
}
