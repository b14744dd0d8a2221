/*
 * Defines the GET /v1/status/host check, mapped to the HealthCheck express method. Its response
 * carries the host connection status, the merchant ID, processor details and the transaction time.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "hostStatusRequest")]
    [TriPosRoute("/v1/status/host", "GET", "hostStatus", ExpressMethods = "HealthCheck", Summary = "Get host status", Notes = null)]
    public class HostStatusRequest : ApiRequest, IReturn<HostStatusResponse>
    {
    }

    [DataContract(Name = "hostStatusResponse")]
    public class HostStatusResponse : ApiResponse
    {
        public HostStatusResponse(IRequest webRequest)
            : base(webRequest)
        {
            this.Type = "hostStatusResponse";
            // Processor starts as an empty object, so the _processor section exists and can be
            // filled in without a null check.
            this.Processor = new Processor();
        }

        /// <summary>
        /// Kept as a string, although its documented values come from the HostStatus enum.
        /// </summary>
        [DataMember(Name = "hostStatus")]
        [ApiAllowableValues("HostStatus", typeof(HostStatus))]
        [TriPos.SelfHostService.swagger.Parameters(Max = "32", DefaultParam = "")]
        [Description("The status of the connection between triPOS and the host.")]
        public string HostStatus { get; set; }

        [DataMember(Name = "merchantId")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "50", DefaultParam = "")]
        [Description("The merchant ID.")]
        public string MerchantId { get; set; }

        [DataMember(Name = "_processor")]
        [Description("Response information from the processor.")]
        public Processor Processor { get; set; }

        /// <summary>
        /// Carried as preformatted ISO 8601 text rather than a DateTime, so no conversion happens
        /// here.
        /// </summary>
        [DataMember(Name = "transactionDateTime")]
        [TriPos.SelfHostService.swagger.Parameters(Max = "35", DefaultParam = "")]
        [Description("Transaction date/time in ISO8601 format")]
        public string TransactionDateTime { get; set; }
    }
}
