using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using ServiceStack;
using ServiceStack.Web;
using ServiceStack.DataAnnotations;
using TriPos.Pipeline.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Requests;
using TriPos.Shared.Common;
using TriPos.Shared.Utilities;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Response DTO for non-financial endpoints.
    /// </summary>
    [DataContract(Name = "nonFinancialCardResponse")]
    public class NonFinancialCardResponse : ApiResponse
    {
        /// <summary>
        /// Held only so that GetApiLinks can list lanes. The service configuration is used when
        /// running locally, and the lane context provider is used in the cloud.
        /// </summary>
        private readonly MasterConfig masterConfig;
        private readonly ILaneContextProvider laneContextProvider;
        private readonly ILaneIdentifier laneIdentifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="NonFinancialCardResponse"/> class.
        /// </summary>
        /// <param name="masterConfig">The system configuration.</param>
        /// <param name="webRequest">The web request.</param>
        /// <param name="laneContextProvider">The lane context provider.</param>
        /// <param name="laneIdentifier">The lane identifier.</param>
        public NonFinancialCardResponse(MasterConfig masterConfig, IRequest webRequest, ILaneContextProvider laneContextProvider, ILaneIdentifier laneIdentifier) : base(webRequest)
        {
            this.masterConfig = masterConfig;
            this.laneContextProvider = laneContextProvider;
            this.laneIdentifier = laneIdentifier;

            // Serialized as the response type discriminator, so it has to match the DataContract
            // name.
            Type = "nonFinancialCardResponse";
        }

        /// <summary>
        /// Track 1 of the non-financial (e.g. loyalty, gift) card.
        /// </summary>
        [DataMember(Name = "track1")]
        [Description("Track 1 of the non-financial card")]
        [Parameters(Max = "79")]
        public string Track1 { get; set; }

        /// <summary>
        /// Track 2 of the non-financial (e.g. loyalty, gift) card.
        /// </summary>
        [DataMember(Name = "track2")]
        [Description("Track 2 of the non-financial card")]
        [Parameters(Max = "40")]
        public string Track2 { get; set; }

        /// <summary>
        /// Track 3 of the non-financial (e.g. loyalty, gift) card.
        /// </summary>
        [DataMember(Name = "track3")]
        [Description("Track 3 of the non-financial card")]
        [Parameters(Max = "128")]
        public string Track3 { get; set; }

        /// <summary>
        /// Card entry mode
        /// ManualEntry = Manually entered, 
        /// TapEntry = Tap entry, 
        /// SecureTransmissionEntry = Secure transmission entry, 
        /// ContactEntry = Entry via card insertion, 
        /// SwipeEntry = Entry via card swipe
        /// </summary>
        [DataMember(Name = "cardEntryMode")]
        [Description("Card entry mode")]
        [Parameters(Max = "32")]
        public TransactionDataEntryMode? CardEntryMode { get; set; }

        ///<summary>
        /// Building the links for endpoints accessible from this response
        ///</summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // The discovery link comes first and is always present. One card-read link per lane
            // follows it.
            List<ApiLink> apiLinks = new List<ApiLink>();
            apiLinks.Add(ApiLink.Create(ApiLink.NonFinancialCardDiscoveryGet.Link, string.Empty, WebRequest));

            // Outside the cloud, lanes come from the local config. A null config or Lanes section
            // adds no lane links and causes no failure.
            if (!EnvironmentUtility.IsCloud())
            {
                if (this.masterConfig != null && this.masterConfig.Lanes != null)
                {
                    // Lane IDs are formatted with the invariant culture so that link paths do not
                    // depend on the server locale.
                    apiLinks.AddRange(this.masterConfig.Lanes.AllLanes.Select(lane => ApiLink.Create(ApiLink.NonFinancialCardGet.Link, lane.LaneId.ToString(System.Globalization.CultureInfo.InvariantCulture), WebRequest)));
                }
            }
            else
            {
                // Blocks synchronously on the async lane lookup, because GetApiLinks is not async.
                // Any exception from the provider surfaces here.
                IEnumerable<int> laneIds = this.laneContextProvider.GetLaneIds(this.laneIdentifier).GetAwaiter().GetResult();
                apiLinks.AddRange(laneIds.Select(lane => ApiLink.Create(ApiLink.NonFinancialCardGet.Link, lane.ToString(System.Globalization.CultureInfo.InvariantCulture), WebRequest)));
            }

            return apiLinks;
        }
    }
}
