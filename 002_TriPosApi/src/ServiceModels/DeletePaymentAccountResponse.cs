/*
 * Response for a payment account deletion, named deletePaymentAccountResponse. It echoes the
 * merchant, the deleted account ID, the terminal and the transaction time, with processor details
 * nested under the _processor key.
 */
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using System.Runtime.Serialization;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "deletePaymentAccountResponse")]
    public class DeletePaymentAccountResponse : ApiResponse
    {
        public DeletePaymentAccountResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "deletePaymentAccountResponse";
        }

        [DataMember(Name = "merchantId")]
        [Description("The merchant ID.")]
        [SelfHostService.swagger.Parameters(Max = "50", DefaultParam = "")]
        public string MerchantId { get; set; }
        
        [DataMember(Name = "paymentAccountId")]
        [Description("The payment account ID that was deleted.")]
        [SelfHostService.swagger.Parameters(Max = "50", DefaultParam = "")]
        public string PaymentAccountId { get; set; }

        /// <summary>
        /// Serialized under "_processor" rather than "processor", so clients must read that exact
        /// key.
        /// </summary>
        [DataMember(Name = "_processor")]
        [Description("Response information from the processor.")]
        public Processor Processor { get; set; }

        [DataMember(Name = "terminalId")]
        [Description("The ID of the terminal used during the transaction")]
        [SelfHostService.swagger.Parameters(Max = "40", DefaultParam = "")]
        public string TerminalId { get; set; }

        /// <summary>
        /// Kept as a string rather than a DateTime, so its text is serialized exactly as assigned;
        /// the description expects ISO 8601.
        /// </summary>
        [DataMember(Name = "transactionDateTime")]
        [Description("Transaction date/time in ISO8601 format")]
        [SelfHostService.swagger.Parameters(Max = "35", DefaultParam = "")]
        public string TransactionDateTime { get; set; }
    }
}
