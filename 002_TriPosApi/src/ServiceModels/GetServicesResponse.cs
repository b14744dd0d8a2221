/*
 * The response to GET /v1, holding the links a client can use to reach each version 1 endpoint.
 * Each link is built from a fixed link definition together with the current web request.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.Web;
using TriPos.Shared.Utilities;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "getServicesResponse")]
    public class GetServicesResponse : ApiResponse
    {
        public GetServicesResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "getServicesResponse";
        }

        /// <summary>
        /// Gets the API links.
        /// </summary>
        /// <returns>
        /// The API links.
        /// </returns>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // These links always appear, in this order, whatever the environment.
            var links = new List<ApiLink>
            {
                  ApiLink.Create(ApiLink.Authorization.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Balance.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.CardDiscoveryGet.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Display.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Force.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Gift.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Idle.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Input.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.PaymentAccountPost.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Refund.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.PaymentAccountRefund.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Sale.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.SelectionDiscovery.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Signature.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Status.Link, this.WebRequest),
                  ApiLink.Create(ApiLink.Cancel.Link, this.WebRequest)
            };

            // The configuration link is added last, and only when EnvironmentUtility.IsCloud()
            // returns false. Cloud deployments therefore never list it.
            if (!EnvironmentUtility.IsCloud())
            {
                links.Add(ApiLink.Create(ApiLink.Configuration.Link, this.WebRequest));
            }

            return links;
        }
    }
}
