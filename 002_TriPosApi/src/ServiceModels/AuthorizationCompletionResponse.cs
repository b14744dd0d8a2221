/*
 * Builds the response for an authorization completion, tags it with its type name and derives
 * follow-up HATEOAS links from the approval result inherited from AuthorizationResponse.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "authorizationCompletionResponse")]
    public class AuthorizationCompletionResponse : AuthorizationResponse
    {
        public AuthorizationCompletionResponse(IRequest webRequest) : base(webRequest)
        {
            this.Type = "authorizationCompletionResponse";
        }

        private string NetworkTransactionId { get; set; }

        /// <summary>
        /// Links are added only for an approved result with a non-empty transaction ID and a
        /// payment type other than NoAction. In that case a return link always follows, and a void
        /// link is added only for Credit. An approved debit completion gets only the return link,
        /// and a declined one gets an empty list.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var apiLinks = new List<ApiLink>();

            if (this.IsApproved)
            {
                if (!String.IsNullOrEmpty(this.TransactionId))
                {
                    if (this.PaymentType != PaymentType.NoAction)
                    {
                        apiLinks.Add(ApiLink.Create(ApiLink.Return.Link, this.TransactionId, this.PaymentType, this.WebRequest));
                        if (this.PaymentType == PaymentType.Credit)
                        {
                            apiLinks.Add(ApiLink.Create(ApiLink.Void.Link, this.TransactionId, this.WebRequest));
                        }
                    }
                }
            }
            return apiLinks;
        }
    }
}
