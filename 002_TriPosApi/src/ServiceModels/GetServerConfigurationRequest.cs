using System.Runtime.Serialization;
using ServiceStack;
using TriPos.Api.Common;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get server configuration request.
    /// </summary>
    [TriPosRoute("/v1/configuration/server", "GET",
        "serverConfiguration", Summary = "Retrieve server settings")]
    [DataContract(Name = "getServerConfigurationRequest")]
    public class GetServerConfigurationRequest : ApiRequest, IReturn<GetServerConfigurationResponse>
    {
    }
}
