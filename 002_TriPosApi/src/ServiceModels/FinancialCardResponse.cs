/*
 * Response model for a financial card lookup. It holds the card details that are serialized under
 * their DataMember names, and it also builds hypermedia links to the financial card endpoints. The
 * constructor stores a master config, a lane context provider and a lane identifier. These are
 * private fields without DataMember, so they stay out of the serialized contract. GetApiLinks uses
 * them to add one link per known lane. It reads lanes from the master config when
 * EnvironmentUtility.IsCloud() is false, and asks the lane context provider when it is true.
 * BinAttributes starts as an empty dictionary, so a response with no attributes serializes an
 * empty map rather than null.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Utilities;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Utilities;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Financial card response.
    /// </summary>
    [DataContract(Name = "financialCardResponse")]
    public class FinancialCardResponse : ApiResponse
    {
        /// <summary>
        /// Read only on the non-cloud path of GetApiLinks. It may be null, and then that path adds
        /// no lane links.
        /// </summary>
        private readonly MasterConfig masterConfig;
        /// <summary>
        /// Queried only on the cloud path of GetApiLinks, together with laneIdentifier, to list
        /// lane ids.
        /// </summary>
        private readonly ILaneContextProvider laneContextProvider;
        /// <summary>
        /// Passed to the lane context provider to choose whose lane ids are returned. It is
        /// captured at construction and used later when links are built.
        /// </summary>
        private readonly ILaneIdentifier laneIdentifier;

        /// <summary>
        /// The card account number.
        /// </summary>
        [Description("The card account number.")]
        [DataMember(Name = "accountNumber")]
        [Parameters(Max = "19", DefaultParam = "")]
        public string AccountNumber { get; set; }

        /// <summary>
        /// The BIN entry that matched the account number.
        /// </summary>
        [Description("The BIN entry that matched the account number.")]
        [DataMember(Name = "binValue")]
        [Parameters(Max = "6", DefaultParam = "")]
        public string BinValue { get; set; }

        /// <summary>
        /// Available binAttributes of card
        /// </summary>
        [Description("Available binAttributes of card. " +
                     "<a href='../help/kb/cardBinAttributes.html'>more&raquo;</a>")]
        [DataMember(Name= "binAttributes")]
        public Dictionary<string, bool> BinAttributes { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// The card's expiration year
        /// </summary>
        [Description("The card's expiration year")]
        [DataMember(Name = "expirationYear")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationYear { get; set; }

        /// <summary>
        /// The card's expiration month
        /// </summary>
        [Description("The card's expiration month")]
        [DataMember(Name = "expirationMonth")]
        [Parameters(Max = "2", DefaultParam = "")]
        public string ExpirationMonth { get; set; }

        /// <summary>
        /// Brand of the card
        /// </summary>
        [Description("Brand of the card. Possible values include: Visa, Mastercard, Discover")]
        [DataMember(Name = "cardLogo")]
        [Parameters(Max = "20", DefaultParam = "")]
        public string CardLogo { get; set; }

        /// <summary>
        /// The name of the cardholder as printed on the front of the card
        /// </summary>
        [Description("The name of the cardholder as printed on the front of the card")]
        [DataMember(Name = "cardholderName")]
        [Parameters(Max = "80", DefaultParam = "")]
        public string CardholderName { get; set; }

        /// <summary>
        /// The encrypted card data
        /// </summary>
        [Description("The encrypted card data")]
        [DataMember(Name = "encryptedCardData")]
        [Parameters(Max = "", DefaultParam = "")]
        public EncryptedCardData EncryptedCardData { get; set; }

        /// <summary>
        /// Card entry mode
        /// </summary>
        [Description("Card entry mode")]
        [DataMember(Name = "cardEntryMode")]
        [Parameters(Max = "32", DefaultParam = "")]
        public TransactionDataEntryMode? CardEntryMode { get; set; }

        /// <summary>
        /// FinancialCardResponse constructor
        /// </summary>
        /// <param name="masterConfig">Master config</param>
        /// <param name="webRequest">Web request.</param>
        /// <param name="laneContextProvider">Lane context provider</param>
        /// <param name="laneIdentifier">Lane identifier</param>
        public FinancialCardResponse(MasterConfig masterConfig, IRequest webRequest,
            ILaneContextProvider laneContextProvider, ILaneIdentifier laneIdentifier) : base(webRequest)
        {
            // Stored as given, even if null. GetApiLinks guards with masterConfig?.Lanes rather
            // than checking here.
            this.masterConfig = masterConfig;
            this.laneContextProvider = laneContextProvider;
            this.laneIdentifier = laneIdentifier;
            // Sets Type to the same name as the DataContract.
            Type = "financialCardResponse";
        }

        /// <inheritdoc />
        protected override IEnumerable<ApiLink> GetApiLinks()
        {
            // The discovery link is added first, so it always leads the list, whatever the lanes
            // are.
            var apiLinks = new List<ApiLink>();

            // The discovery link is created with an empty string where the lane links pass a lane
            // id.
            apiLinks.Add(ApiLink.Create(ApiLink.FinancialCardDiscoveryGet.Link, string.Empty, WebRequest));

            // Chooses where lane ids come from: the local master config off-cloud, or the lane
            // context provider in the cloud.
            if (!EnvironmentUtility.IsCloud())
            {
                // If the config or its Lanes is null, the result holds only the discovery link.
                if (masterConfig?.Lanes != null)
                {
                    // One link is added per lane in AllLanes, in that order. The id is formatted
                    // with the invariant culture, so lane 12 becomes "12" on any server locale.
                    apiLinks.AddRange(masterConfig.Lanes.AllLanes.Select(lane =>
                        ApiLink.Create(
                            ApiLink.FinancialCardGet.Link, lane.LaneId.ToString(CultureInfo.InvariantCulture),
                            WebRequest)));
                }
            }
            else
            { 
                // GetApiLinks is synchronous, so the async lane lookup is waited on with
                // GetAwaiter().GetResult(), which blocks the calling thread until it finishes.
                var laneIds = laneContextProvider.GetLaneIds(laneIdentifier).GetAwaiter().GetResult();
                // Each returned lane id becomes one FinancialCardGet link, formatted with the
                // invariant culture just like the non-cloud path.
                apiLinks.AddRange(laneIds.Select(lane =>
                    ApiLink.Create(
                        ApiLink.FinancialCardGet.Link, lane.ToString(CultureInfo.InvariantCulture),
                        WebRequest)));
             }
            // The result is the discovery link followed by zero or more per-lane links.
            return apiLinks;
        }
    }
}
