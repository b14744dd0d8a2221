/*
 * Response for a transaction query: sets its Type to transactionQueryResponse and carries the
 * matching records under the reportingData name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack.Web;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "transactionQueryResponse")]
    public class TransactionQueryResponse : ApiResponse
    {
        // Constructor
        public TransactionQueryResponse(IRequest webRequest):base(webRequest)
        {
            Type = "transactionQueryResponse";
        }

        [DataMember(Name = "reportingData")]
        [Description("Transaction information. A maximum of 1000 records can be returned.")]
        public List<ReportingDataItemDto> ReportingDataItems { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so under the data contract it is not serialized to the
        /// client.
        /// </summary>
        public string ReportingId { get; set; }
    }
}
