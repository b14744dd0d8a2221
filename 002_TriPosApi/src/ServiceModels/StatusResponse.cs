/*
 * Builds the status endpoint links: one host link, a link per configured lane when not running in
 * the cloud, and a final triPOS link.
 */
using System.Runtime.Serialization;
using ServiceStack.Web;
using System.Collections.Generic;
using TriPos.Shared.Configuration;
using TriPos.Shared.Utilities;
using System.Linq;
using System.Globalization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name="statusResponse")]
    public class StatusResponse : ApiResponse
    {
        private readonly MasterConfig masterConfig;

        public StatusResponse(MasterConfig masterConfig, IRequest webRequest) : base(webRequest)
        {
            this.masterConfig = masterConfig;
            Type = "statusResponse";
        }

        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var links = new List<ApiLink>();

            links.Add(ApiLink.Create(ApiLink.StatusHost.Link, WebRequest));

            // Lane links are skipped in the cloud, or when the config or its lanes are null,
            // leaving only the host and triPOS links.
            if (!EnvironmentUtility.IsCloud() && masterConfig != null && masterConfig.Lanes != null)
            {
                links.AddRange(masterConfig.Lanes.AllLanes.Select(lane => ApiLink.Create(ApiLink.StatusLane.Link, lane.LaneId.ToString(CultureInfo.InvariantCulture), WebRequest)));
            }
            // Passes "hello" as the link's argument value.
            links.Add(ApiLink.Create(ApiLink.StatusTripos.Link, "hello", WebRequest));

            return links;
        }
    }
}
