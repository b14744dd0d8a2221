using System.Runtime.Serialization;
using ServiceStack;
using TriPos.Api.Common;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get serial lanes configuration request.
    /// </summary>
    [TriPosRoute("/v1/configuration/lanes/serial", "GET",
        "serialLanesConfiguration", Summary = "Retrieve all serial lane settings")]
    [DataContract(Name = "getSerialLanesConfigurationRequest")]
    public class GetSerialLanesConfigurationRequest : ApiRequest, IReturn<GetSerialLanesConfigurationResponse>
    {
       
    }
}
