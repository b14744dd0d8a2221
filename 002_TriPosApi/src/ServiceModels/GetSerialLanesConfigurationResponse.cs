/*
 * Response that lists serial lane configuration. It extends the shared lane-configuration
 * response, names itself getSerialLanesConfigurationResponse and replaces the links with a single
 * link, built from the current WebRequest, for creating a serial lane.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "getSerialLanesConfigurationResponse")]
    public class GetSerialLanesConfigurationResponse : GetLanesConfigurationResponse
    {
        public GetSerialLanesConfigurationResponse(IRequest webRequest)
            : base(webRequest)
        {
            Type = "getSerialLanesConfigurationResponse";
        }

        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.ConfigurationLanesSerialPost.Link, WebRequest)
            };
        }
    }
}
