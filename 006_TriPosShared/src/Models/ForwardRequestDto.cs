using System;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// RequestIdToForward is a Guid, whereas RequestId on the card and idle requests is a string.
    /// </summary>
    public class ForwardRequestDto : RequestBaseDto
    {
        /// <summary>
        /// Id of the request that failed, and we want to request in response from failover
        /// </summary>
        public Guid RequestIdToForward { get; set; }

        /// <summary>
        /// Type of the transaction that failed, so we want this to get in response from failover
        /// </summary>
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// Indicates if it is Auto forwarding or not
        /// </summary>
        public bool IsAutoForwarding { get; set; }
        /// <summary>
        /// Transaction details to forward to the TriPOs server for any given reason
        /// </summary>
        public LocalStorage.Models.StoredTransaction Transaction { get; set; }

        /// <summary>
        /// IsUnattended is false unless it is set.
        /// </summary>
        public bool IsUnattended { get; set; }
    }
}
