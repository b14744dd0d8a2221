/*
 * Response for the force root, named forceResponse. Its only link points to the credit card force
 * endpoint and is built from the current request.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "forceResponse")]
    public class ForceResponse : ApiResponse
    {
        public ForceResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "forceResponse";
        }

        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.CreditCardForce.Link,WebRequest)
            };
        }
    }
}
