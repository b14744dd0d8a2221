/*
 * Declares the GET /v1/configuration/lanes/ip route for listing every IP lane; the request carries
 * no fields, and IReturn names GetIpLanesConfigurationResponse as the typed result.
 */
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using ServiceStack;
using ServiceStack.Web;
using TriPos.Shared.Configuration;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Extensions;
using TriPos.Shared.Web;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "getIpLanesConfigurationRequest")]
    [TriPosRoute("/v1/configuration/lanes/ip", "GET", "ipLanesConfiguration", Summary = "Retrieve all IP lane settings")]
    public class GetIpLanesConfigurationRequest : ApiRequest, IReturn<GetIpLanesConfigurationResponse>
    {
    }

}
