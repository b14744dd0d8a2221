/*
 * Empty request type that routes GET /v1/status to the status response; it carries no inputs of
 * its own.
 */
using System.Net;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/status", "GET", "status", Summary = "Return a list of the triPOS status endpoints", Notes = null)]
    [ServiceStack.ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken are not provided in the HTTP request header or in the config file.")]
    [DataContract(Name = "statusRequest")]
    public class StatusRequest : ApiRequest, ServiceStack.IReturn<StatusResponse>
    {
    }
}
