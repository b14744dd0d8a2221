/*
 * Request type for GET /v1, the route that returns links to the version 1 API, answered with a
 * GetServicesResponse.
 */
using System.Runtime.Serialization;
using ServiceStack;
using TriPos.Api.Common;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "getServicesRequest")]
    [Route("/v1", "GET", Summary = "Returns an array of links for accessing version 1.0 of the triPOS API")]
    public class GetServicesRequest : ApiRequest, IReturn<GetServicesResponse>
    {
    }
}
