using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.Pipeline.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Utilities;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Card read result; at most one of FinancialCard and NonFinancialCard is expected to be set,
    /// matching CardType.
    /// </summary>
    [DataContract(Name = "cardResponse")]
    public class CardResponse : ApiResponse
    {
        /// <summary>
        /// Null when built through the single-argument constructor; GetApiLinks guards masterConfig
        /// for that case on the non-cloud path.
        /// </summary>
        private readonly MasterConfig masterConfig;
        private readonly ILaneContextProvider laneContextProvider;
        private readonly ILaneIdentifier laneIdentifier;

        /// <summary>
        /// Class constructor service model.
        /// </summary>
        public CardResponse(MasterConfig masterConfig, ServiceStack.Web.IRequest webRequest, ILaneContextProvider laneContextProvider, ILaneIdentifier laneIdentifier) : base(webRequest)
        {
            this.masterConfig = masterConfig;
            this.laneContextProvider = laneContextProvider;
            this.laneIdentifier = laneIdentifier;
            // Both constructors set the same Type so the serialized tag does not depend on which
            // one built the response.
            Type = "cardResponse";
        }

        ///<Inheritdoc />
        public CardResponse(ServiceStack.Web.IRequest webRequest) : base(webRequest)
        {
            // Leaves laneContextProvider and laneIdentifier null, so on a cloud environment
            // GetApiLinks would dereference a null provider; use the full constructor there.
            Type = "cardResponse";
        }

        /// <summary>
        /// Available binAttributes of card. <a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>
        /// </summary>
        [DataMember(Name = "binAttributes")]
        [Description("Available binAttributes of card. <a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>")]
        public Dictionary<string, bool> BinAttributes { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// The type of card read for this response.
        /// </summary>
        /// <value>
        /// The type of the card.
        /// </value>
        [DataMember(Name = "cardType")]
        [Description("Indidcates whether the card read was a financial or non-financial card.")]
        [Parameters(DefaultParam = "", Max = "32")]
        public CardType CardType { get; set; }

        ///<summary>
        ///Fields for a financial card response. These fields are populated if the card read was a financial card.
        /// </summary>
        /// <value>Returns null if the card read was a non-financial card.</value>
        [DataMember(Name = "financialCard")]
        [Description ("Fields for a financial card response. These fields are populated if the card read was a financial card.")]
        public FinancialCard FinancialCard { get; set; }

        ///<summary>
        ///Fields for a non-financial card response. These fields are populated if the card read was a non-financial card.
        /// </summary>
        /// <value>Returns null if the card read was a financial card.</value>
        [DataMember(Name = "nonFinancialCard")]
        [Description("Fields for a non-financial card response. These fields are populated if the card read was a non-financial card.")]
        public NonFinancialCard NonFinancialCard { get; set; }

        /// <summary>
        /// Returns the discovery link first, then one card link per lane, e.g. lanes 1 and 2 give
        /// three links.
        /// </summary>
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            var links = new List<ApiLink>
            {
                ApiLink.Create(ApiLink.CardDiscoveryGet.Link, string.Empty, WebRequest)
            };

            // Off cloud, lanes come from local configuration; in the cloud they are fetched
            // through the lane context provider.
            if (!EnvironmentUtility.IsCloud())
            {
                if (masterConfig != null && masterConfig.Lanes != null)
                {
                    // Invariant culture keeps lane ids as plain digits in the URL whatever the
                    // host locale.
                    links.AddRange(masterConfig.Lanes.AllLanes.Select(lane => ApiLink.Create(ApiLink.CardGet.Link, lane.LaneId.ToString(CultureInfo.InvariantCulture), WebRequest)));
                }
            }
            else
            {
                // Blocks on the async lookup because this override is synchronous; the call runs
                // on the request thread.
                var laneIds = laneContextProvider.GetLaneIds(laneIdentifier).GetAwaiter().GetResult();
                links.AddRange(laneIds.Select(lane => ApiLink.Create(ApiLink.CardGet.Link, lane.ToString(CultureInfo.InvariantCulture), WebRequest)));
            }

            return links;
        }
    }
}
