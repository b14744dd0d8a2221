using System;
using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Request to Reboot the system
    /// </summary>
    public class RebootRequestDto : ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// The unique identifier provided by merchant to identify the nature of this transaction
        /// </summary>
        /// <remarks>Use the same ApplicationId for all transactions of the same type;
        /// for example: DEF123.</remarks>
        /// <remarks>Your ApplicationId must match the ApplicationId configured
        /// for you by Global Payments. If you have not been assigned an ApplicationId,
        /// contact Global Payments for more information.</remarks>
        public string AccountId { get; set; }
        /// <summary>
        /// Gets or sets the Acceptor Id. Inherited from the ILaneIdentifier implementation
        /// <remarks>
        /// The unique identifier for a registered Merchant (provided by Global Payments)
        /// that directly or indirectly accept Cards on behalf of the Card network.
        /// </remarks>
        /// </summary>
        /// <value>The Acceptor Id.</value>
        public string AcceptorId { get; set; }
        /// <summary>
        /// A unique number for a particular Pin pad terminal which has been associated with a Lane Number
        /// </summary>
        public int LaneId { get; set; }
        /// <summary>
        /// Unique identifier for this request and subsequent transactions assigned.
        /// </summary>
        /// <remarks>To generate the ID, an API client can either encode its own
        /// unique ID, or it can use GetTimeStamp() method in order to approximate
        /// that a particular request was submitted at a certain time.</remarks>
        public string RequestId { get; set; }

    }

}
