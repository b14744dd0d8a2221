/*
 * Request model for POST /v1/transactionQuery, which looks up transaction details by approval
 * number, terminal, date-time range, ids and amounts. Implementing
 * IReturn<TransactionQueryResponse> ties the request to its response type for typed clients. Every
 * search field is a string or amount held as sent; nothing here parses the date or time text or
 * enforces the required markers.
 */
using System.ComponentModel;
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.Logging;
using ServiceStack.Text;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "transactionQueryRequest")]
    [TriPosRoute("/v1/transactionQuery", "POST", "transactionQuery", ExpressMethods = "TransactionQuery", Summary = "Gets a transaction details based on the passed in parameters", Notes = "Gets a transaction details based on the passed in parameters")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class TransactionQueryRequest : ApiRequest, IReturn<TransactionQueryResponse>
    {
        /// <summary>
        /// Creates ParametersConfiguartion up front so it is non-null on every new request; it
        /// carries no DataMember attribute, so under the data contract it is neither read from nor
        /// written to the wire.
        /// </summary>
        public TransactionQueryRequest()
        {
            this.ParametersConfiguartion = new TransactionQueryParametersDto(); ;
        }
        public TransactionQueryParametersDto ParametersConfiguartion { get; set; }

        [DataMember(Name = "approvalNumber", IsRequired=true)]
        [Description("Approval number")]
        public string ApprovalNumber { get; set; }

        /// <summary>
        /// ApprovedAmount and TransactionAmount are non-nullable decimals, so an omitted amount
        /// reads as 0 and cannot be told apart from an explicit zero.
        /// </summary>
        [DataMember(Name = "approvedAmount", IsRequired = false)]
        [Description("Amount approved by the transaction.")]
        public decimal ApprovedAmount { get; set; }

        
        /// <summary>
        /// Date and time are separate compact strings here, unlike the begin and end bounds below,
        /// which combine both with separators.
        /// </summary>
        [DataMember(Name = "expressTransactionDate", IsRequired = false)]
        [Description("Express transaction date formatted YYYMMDD")]
        public string ExpressTransactionDate { get; set; }

        [DataMember(Name = "expressTransactionTime", IsRequired = false)]
        [Description("Express transaction time formatted HHMMSS")]
        public string ExpressTransactionTime { get; set; }

        [DataMember(Name = "hostBatchId", IsRequired = false)]
        [Description("Unique host batch identifier")]
        public string HostBatchId { get; set; }

        [DataMember(Name = "hostItemId", IsRequired = false)]
        [Description("Unique host batch reference number")]
        public string HostItemId { get; set; }

        /// <summary>
        /// Nullable, so leaving it out is distinct from sending either value of BooleanTypeDto.
        /// </summary>
        [DataMember(Name = "reverseOrder", IsRequired = false)]
        [Description("Flag to query records in descending order")]
        public BooleanTypeDto? ReverseOrder { get; set; }

        [DataMember(Name = "terminalId", IsRequired = true)]
        [Description("Terminal identifier")]
        public string TerminalId { get; set; }

        [DataMember(Name = "trackingId", IsRequired = false)]
        [Description("Internal transaction tracking identifier")]
        public string TrackingId { get; set; }

        [DataMember(Name = "transactionAmount", IsRequired = false)]
        [Description("Transaction amount")]
        public decimal TransactionAmount { get; set; }


        /// <summary>
        /// Range bounds are kept as text; no parsing and no check that begin precedes end happens
        /// in this class.
        /// </summary>
        [DataMember(Name = "transactionDateTimeBegin", IsRequired = true)]
        [Description("Begin date/time of transaction range. Required if TransactionID or TransactionSetupID is not included. Format \"YYYY-MM-DD HH:MM:SS\"")]
        public string TransactionDateTimeBegin { get; set; }

        [DataMember(Name = "transactionDateTimeEnd", IsRequired = true)]
        [Description("End date/time of transaction range. Required if TransactionID or TransactionSetupID is not included. Format \"YYYY-MM-DD HH:MM:SS\"")]
        public string TransactionDateTimeEnd { get; set; }

        [DataMember(Name = "transactionId", IsRequired = true)]
        [Description("TransactionID returned in original transaction.")]
        public string TransactionId { get; set; }

        [DataMember(Name = "transactionSetupId", IsRequired = false)]
        [Description("Transaction setup ID")]
        public string TransactionSetupId { get; set; }

        /// <summary>
        /// The wire name is transactionStatusCode while the property is TransactionStatus, so
        /// clients must send the longer name.
        /// </summary>
        [DataMember(Name = "transactionStatusCode", IsRequired = false)]
        [Description("Transaction status code")]
        public string TransactionStatus { get; set; }

        [DataMember(Name = "transactionType", IsRequired = false)]
        [Description("Transaction type")]
        public string TransactionType { get; set; }

        [DataMember(Name = "referenceNumber", IsRequired = true)]
        [Description("A user defined reference number.")]
        [Parameters(Max = "50")]
        public string ReferenceNumber { get; set; }

        [DataMember(Name = "shiftId", IsRequired = false)]
        [Description("An optional shift id for reference.")]
        [Parameters(Max = "10")]
        public string ShiftId { get; set; }

    }
}
