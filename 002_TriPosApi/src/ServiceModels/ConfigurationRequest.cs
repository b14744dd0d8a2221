/*
 * Request for GET /v1/configuration. It adds no fields to ApiRequest and is answered with a
 * ConfigurationResponse that lists the links to each configuration area.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/configuration", "GET", "configuration", Summary = "Retrieve the HATEOAS links for accessing and modifying the triPOS configuration")]
    [DataContract(Name = "configurationRequest")]
    public class ConfigurationRequest : ApiRequest, IReturn<ConfigurationResponse>

    {
        public ConfigurationRequest()
        {
        }
    }
}
