/*
 * Data shape for one stored transaction as returned by the API: its request id, type, creation
 * time, total, state, and the host transaction id and raw response tied to forwarding it. It has
 * no behaviour of its own; values are set by whoever builds it.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "storedTransaction")]
    public class StoredTransaction
    {
        /// <summary>
        /// Serialized under the name tpRequestId, not requestId.
        /// </summary>
        [DataMember(Name = "tpRequestId")]
        [Description("The request Id.")]
        [Parameters(Max = "32")]
        public Guid RequestId { get; set; }

        [DataMember(Name = "transactionType")]
        [Description("The transaction type.")]
        [Parameters(Max = "32")]
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an unset value serializes as DateTime.MinValue instead of
        /// being left out.
        /// </summary>
        [DataMember(Name = "createdDate")]
        [Description("The date the transaction was stored.")]
        [Parameters(Max = "27")]
        public DateTime CreatedDate { get; set; }

        [DataMember(Name = "totalAmount")]
        [Description("The total amount of the transaction.")]
        [Parameters(Max = "12")]
        public decimal TotalAmount { get; set; }

        [DataMember(Name = "state")]
        [Description("The state of the transaction.")]
        [Parameters(Max = "16")]
        public StoredTransactionState State { get; set; }

        [DataMember(Name = "transactionId")]
        [Description("transaction Id from the host after forwarding the transaction.")]
        [Parameters(Max = "19")]
        public string TransactionId { get; set; }

        [DataMember(Name = "response")]
        [Description("The response from the host after forwarding the transaction.")]
        [Parameters(Max = "")]
        public string Response { get; set; }
    }
}
