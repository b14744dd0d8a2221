/*
 * Describes a GET request for the transactions kept in the stored-transaction database, answered
 * with GetStoredTransactionsResponse. The lane ID is its only input.
 */
using System.Linq;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The route has a laneId segment, bound to the LaneId property.
    /// </summary>
    [TriPosRoute("/v1/storedtransactions/{laneId}", "GET", "storedtransactions", Summary = "Retrieve all the stored transactions from the database.")]
    [DataContract(Name = "getStoredTransactionsRequest")]
    public class GetStoredTransactionsRequest : ApiRequest, IReturn<GetStoredTransactionsResponse>
    {
        /// <summary>
        /// No ApiMember or swagger attributes describe this lane ID, unlike the lane IDs of the
        /// other requests.
        /// </summary>
        [DataMember(Name = "laneId")]
        public int LaneId { get; set; }
    }
}
