/*
 * Defines the GET /versions request and its response. The response sets its own type name and
 * lists a single link, to the v1 API, built from the incoming web request.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [Route("/versions", "GET", Summary = "Returns the available versions of the triPOS API")]
    [DataContract(Name = "apiVersionsRequest")]
    public class ApiVersionsRequest : ApiRequest, IReturn<ApiVersionsResponse>
    {
    }

    [DataContract(Name = "apiVersionsResponse")]
    public class ApiVersionsResponse : ApiResponse
    {
        public ApiVersionsResponse(ServiceStack.Web.IRequest webRequest) : base(webRequest)
        {
            this.Type = "apiVersionsResponse";
        }

        /// <summary>
        /// Replaces the base link list, so v1 is the only version the response advertises.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.ApiV1.Link, WebRequest)
            };
        }
    }
}
