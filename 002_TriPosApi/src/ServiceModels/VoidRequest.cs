/*
 * Request model for voiding an earlier transaction through POST /v1/void/{transactionId}. The
 * transaction ID comes from the URL path, and an optional configuration block changes settings for
 * this call only.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Net;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "voidRequest")]
    [TriPosRoute("/v1/void/{transactionId}", "POST", "void", ExpressMethods = "CreditCardVoid", Summary = "Voids the previous transaction with the passed in transaction ID")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class VoidRequest : LaneRequest, IReturn<VoidResponse>
    {
        public VoidRequest()
        {
            // Configuration is created up front, so code reading it need not null-check it when
            // the body leaves it out, unless something later assigns null.
            this.Configuration = new TransactionIdRequestConfiguration();
        }

        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public TransactionIdRequestConfiguration Configuration { get; set; }

        /// <summary>
        /// The ApiMember attribute marks this as a path parameter, matching the {transactionId}
        /// segment of the route, so it is read from the URL rather than the body.
        /// </summary>
        [DataMember(Name = "transactionId", IsRequired = true)]
        [Description("The ID of a previous transaction.")]
        [Parameters(Max = "19", DefaultParam = "")]
        [ApiMember(Name = "transactionId", ParameterType = "path", Description = "The ID of a previous transaction.", DataType = "string", IsRequired = true)]
        public string TransactionId { get; set; }

    }
}
