/*
 * Authorization result that reuses every field of the sale response and changes only its type tag
 * and its follow-up links.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using ServiceStack;
using ServiceStack.Web;
using ServiceStack.DataAnnotations;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Response DTO for credit authorization.
    /// </summary>
    [DataContract(Name = "paymentAccountAuthorizationResponse")]
    public class PaymentAccountAuthorizationResponse : PaymentAccountSaleResponse
    {
        public PaymentAccountAuthorizationResponse(IRequest webRequest)
            : base(webRequest)
        {
            // Replaces the type tag set by the base constructor, so clients can tell an
            // authorization from a sale.
            this.Type = "paymentAccountAuthorizationResponse";
        }

        ///<summary>
        /// Building the links for endpoints accessible from this response
        ///</summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            List<ApiLink> apiLinks = new List<ApiLink>();
            // A declined response, or one with a null or empty TransactionId, gets no links,
            // because both follow-up links are keyed on that ID.
            if (IsApproved && !string.IsNullOrEmpty(this.TransactionId))
            {
                apiLinks.Add(ApiLink.Create(ApiLink.AuthorizationCompletion.Link, this.TransactionId, WebRequest));
                // Unlike the completion link, the reversal link is also given PaymentType.Credit.
                apiLinks.Add(ApiLink.Create(ApiLink.Reversal.Link, this.TransactionId, PaymentType.Credit, WebRequest));
            }

            return apiLinks;
        }
    }
}
