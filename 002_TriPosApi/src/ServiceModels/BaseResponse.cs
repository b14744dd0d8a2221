/*
 * Carries the fields that every processed transaction reports: approval, status, identifiers,
 * merchant, offline flag and the processor's own response details. Its constructor creates an
 * empty Processor, and UpdateResult fills both the top-level fields and that Processor from a
 * TransactionProcessResponse and the host configuration. Derived responses such as
 * BaseCardResponse override UpdateResult and call it first. AddProcessorLog forwards exceptions
 * into the Processor's log.
 */
using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "baseResponse")]
    public class BaseResponse : ApiResponse, IHasOfflineResponse, IHasProcessorResponse
    {
        /// <summary>
        /// Creating Processor here lets UpdateResult assign its members directly without building
        /// it first.
        /// </summary>
        public BaseResponse(ServiceStack.Web.IRequest webRequest) : base(webRequest)
        {
            Type = "baseResponse";
            Processor = new Processor();
        }

        [DataMember(Name = "approvalNumber")]
        [Description("Approval number from the processor. Depending on card type and processor an approval number might not be returned.")]
        [Parameters(Max = "30")]
        public string ApprovalNumber { get; set; }

        [DataMember(Name = "isApproved")]
        [Description("Set to true if the host approved the transaction.")]
        [Parameters(Max = "5")]
        public bool IsApproved { get; set; }

        [DataMember(Name = "_processor")]
        [Description("Response information from the processor.")]
        [Parameters(Max = "")]
        public Processor Processor { get; set; }

        [DataMember(Name = "statusCode")]
        [Description("The status code for the transaction.")]
        [ApiAllowableValues(nameof(TransactionFlowStatus), typeof(TransactionFlowStatus))]
        [Parameters(Max = "40")]
        public TransactionFlowStatus StatusCode { get; set; }

        [DataMember(Name = "transactionDateTime")]
        [Description("Transaction date/time in ISO8601 format")]
        [Parameters(Max = "35")]
        public string TransactionDateTime { get; set; }

        [DataMember(Name = "transactionId")]
        [Description("The transaction ID from the processor")]
        [Parameters(Max = "19")]
        public string TransactionId { get; set; }

        [DataMember(Name = "merchantId")]
        [Description("The Merchant used to process the transaction.")]
        [Parameters(Max = "50")]
        public string MerchantId { get; set; }

        [DataMember(Name = "isOffline")]
        [Description("A boolean value indicating whether triPOS is disconnected from the host.")]
        [Parameters(Max = "5")]
        public bool IsOffline { get; set; }

        /// <summary>
        /// Both arguments are required. A null for either throws ArgumentNullException before any
        /// field is changed. MerchantId comes from the host configuration's AcceptorId, not from
        /// the transaction.
        /// </summary>
        public virtual void UpdateResult(TransactionProcessResponse transactionResponse, IHostConfig hostConfig)
        {
            if (transactionResponse == null)
            {
                throw new ArgumentNullException(nameof(transactionResponse));
            }

            if (hostConfig == null)
            {
                throw new ArgumentNullException(nameof(hostConfig));
            }

            ApprovalNumber = transactionResponse.ApprovalNumber;
            IsApproved = transactionResponse.IsApproved;
            StatusCode = transactionResponse.StatusCode.ParseToEnum<TransactionFlowStatus>();
            TransactionDateTime = transactionResponse.TransactionDateTime;
            TransactionId = transactionResponse.TransactionId;
            MerchantId = hostConfig.AcceptorId;
            // The processor code is converted only when it is a defined ProcessorResponseCodeDto
            // member. An undefined number leaves ProcessorResponseCode at its current value
            // instead of being converted.
            if (Enum.IsDefined(typeof(ProcessorResponseCodeDto), transactionResponse.ProcessorResponseCode))
            {
                Processor.ProcessorResponseCode = transactionResponse.ProcessorResponseCode.ParseToEnum<ProcessorResponseCode>();
            }

            Processor.ProcessorReferenceNumber = transactionResponse.Processor.ProcessorReferenceNumber;
            Processor.ProcessorRequestFailed = transactionResponse.Processor.ProcessorRequestFailed;
            Processor.ProcessorRequestWasApproved = transactionResponse.Processor.ProcessorRequestWasApproved;
            Processor.ExpressResponseCode = transactionResponse.Processor.ExpressResponseCode;
            Processor.ExpressResponseMessage = transactionResponse.Processor.ExpressResponseMessage;
            Processor.HostResponseCode = transactionResponse.Processor.HostResponseCode;
            Processor.HostResponseMessage = transactionResponse.Processor.HostResponseMessage;
            Processor.RawResponse = transactionResponse.Processor.RawResponse;
            Processor.RawRequest = transactionResponse.Processor.RawRequest;
            Processor.ProcessorName = transactionResponse.Processor.ProcessorName;

            // Logs are wrapped in a new Logs object only when the source has them. Otherwise
            // Processor.Logs keeps whatever it already held.
            if (transactionResponse.Processor.Logs != null)
            {
                Processor.Logs = new Logs(transactionResponse.Processor.Logs);
            }

            StatusCode = transactionResponse.StatusCode.ParseToEnum<TransactionFlowStatus>();
        }

        /// <summary>
        /// Adds the log.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public void AddProcessorLog(Exception exception)
        {
            // Does nothing when Processor has been set to null, because the property has a public
            // setter.
            if (Processor != null)
            {
                Processor.AddProcessorLog(exception);
            }
        }
    }
}
