/*
 * Declares the GET /v1/configuration/lanes route for listing all lanes; the request carries no
 * fields, and IReturn names GetLanesConfigurationResponse as the typed result.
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
    [DataContract(Name = "getLanesConfigurationRequest")]
    [TriPosRoute("/v1/configuration/lanes", "GET", "lanesConfiguration", Summary = "Retrieve all lanes settings")]
    public class GetLanesConfigurationRequest : ApiRequest, IReturn<GetLanesConfigurationResponse>
    {
    }

}
