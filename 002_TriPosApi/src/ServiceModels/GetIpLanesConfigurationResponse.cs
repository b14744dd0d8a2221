/*
 * Response that lists IP lane configuration. It extends the shared lane-configuration response,
 * names itself getIpLanesConfigurationResponse and replaces the links with a single link, built
 * from the current WebRequest, for creating an IP lane.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "getIpLanesConfigurationResponse")]
    public class GetIpLanesConfigurationResponse : GetLanesConfigurationResponse
    {
        public GetIpLanesConfigurationResponse(IRequest webRequest)
            : base(webRequest)
        {
            Type = "getIpLanesConfigurationResponse";
        }

        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            return new List<ApiLink>
            {
                ApiLink.Create(ApiLink.ConfigurationLanesIpPost.Link, WebRequest)
            };
        }
    }
}
