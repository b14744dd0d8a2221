/*
 * Answers the selection discovery call with one selection link per lane. Outside the cloud it
 * walks every lane in the master configuration. In the cloud it asks the lane context provider
 * which lane IDs belong to the given lane identifier. The constructor only captures the
 * collaborators, which are read when links are requested.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "selectionDiscoveryResponse")]
    public class SelectionDiscoveryResponse : ApiResponse
    {
        private readonly ILaneContextProvider laneContextProvider;
        private readonly ILaneIdentifier laneIdentifier;
        private readonly MasterConfig masterConfig;

        public SelectionDiscoveryResponse(MasterConfig masterConfig, ServiceStack.Web.IRequest webRequest, ILaneContextProvider laneContextProvider, ILaneIdentifier laneIdentifier)
            : base(webRequest)
        {
            this.masterConfig = masterConfig;
            this.laneContextProvider = laneContextProvider;
            Type = "selectionDiscoveryResponse";
            this.laneIdentifier = laneIdentifier;
        }

        protected override System.Collections.Generic.IEnumerable<ApiLink> GetApiLinks()
        {
            var links = new System.Collections.Generic.List<ApiLink>();
            
            if (!EnvironmentUtility.IsCloud())
            {
                // With no lanes in the configuration or no provider, the local branch returns no
                // links at all.
                if (masterConfig?.Lanes != null && laneContextProvider != null)
                {
                    foreach (var lane in masterConfig.Lanes.AllLanes)
                    {
                        links.Add(ApiLink.Create(ApiLink.Selection.Link, lane.LaneId.ToString(CultureInfo.InvariantCulture), WebRequest));
                    }
                }
            }
            else
            {
                // Blocks on the asynchronous lookup because GetApiLinks is synchronous;
                // GetAwaiter().GetResult() rethrows a failure as its original exception rather
                // than wrapped in an AggregateException.
                var lanes = laneContextProvider.GetLaneIds(laneIdentifier).GetAwaiter().GetResult();
                links.AddRange(lanes.Select(lane => ApiLink.Create(ApiLink.Selection.Link, lane.ToString(CultureInfo.InvariantCulture), WebRequest)));
            }

            return links;
        }
    }
}
