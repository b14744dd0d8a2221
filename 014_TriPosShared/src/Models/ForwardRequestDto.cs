using ServiceStack;
using ServiceStack.DataAnnotations;
using System;
using TriPos.Shared.Common;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Asks to forward an earlier request, named by its request id, together with the stored
    /// transaction.
    /// </summary>
    public class ForwardRequestDto : RequestBaseDto
    {
        public Guid RequestIdToForward { get; set; }

        public TransactionType TransactionType { get; set; }

        /// <param name="isAutoForwarding">If the request is an AutoForwarding request (NOTE: It can only be used internally by a web service)</param>
        public bool IsAutoForwarding { get; set; }

        public StoredTransaction Transaction { get; set; }
    }
}
