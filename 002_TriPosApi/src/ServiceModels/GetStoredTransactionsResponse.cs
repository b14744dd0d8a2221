/*
 * Carries the stored transactions back to the caller as a list of StoredTransaction entries,
 * tagged with the type name "getStoredTransactionsResponse".
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Data structure to use for the hold response to request transactions API.
    /// </summary>
    [DataContract(Name = "getStoredTransactionsResponse")]
    public class GetStoredTransactionsResponse : ApiResponse
    {
        public GetStoredTransactionsResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "getStoredTransactionsResponse";
            // Starting with an empty list means a response with no stored transactions serializes
            // an empty array rather than null, unless the list is replaced.
            StoredTransactions = new List<StoredTransaction>();
        }

        [DataMember(Name = "storedTransactions")]
        [Description("List of transactions stored in the database")]
        public List<StoredTransaction> StoredTransactions { get; set; }

    }
}
