/*
 * Holds the processor-side outcome of a transaction as a serializable data contract, together with
 * deprecated properties kept under their older JSON names. Three of the deprecated properties
 * (processorLogs, processorRawResponse and processorResponseMessage) read through to logs,
 * rawResponse and expressResponseMessage, so each pair always serializes the same value. Errors
 * are collected through AddProcessorLog, which appends exception messages to Logs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "_processor")]
    public class Processor
    {
        /// <summary>
        /// Creates the Logs list up front so AddProcessorLog can append to it as soon as the object
        /// exists.
        /// </summary>
        public Processor()
        {
            Logs = new Logs();
        }

        [DataMember(Name = "processorLogs")]
        [Description("[DEPRECATED] Use logs.")]
        public List<string> ProcessorLogs
        {
            // Returns the same list object as Logs, so entries added through AddProcessorLog show
            // up under both processorLogs and logs.
            get
            {
                return Logs;
            }
            // The empty private setter throws away any assigned value, so this property only ever
            // reflects Logs.
            private set { }
        }

        [DataMember(Name = "processorRawResponse")]
        [Description("[DEPRECATED] Use rawResponse.")]
        [Parameters(Max = "4096")]
        public string ProcessorRawResponse
        {
            get
            {
                // Mirrors RawResponse, and the empty setter below discards any value assigned
                // here.
                return RawResponse;
            }
            private set { }
        }

        [DataMember(Name = "processorReferenceNumber")]
        [Description("[DEPRECATED] Use the same reference number passed in the request.")]
        [Parameters(Max = "50")]
        public string ProcessorReferenceNumber { get; set; }

        /// <summary>
        /// Set on its own, because nothing in this class derives it from the response codes or
        /// messages.
        /// </summary>
        [DataMember(Name = "processorRequestFailed")]
        [Description("[DEPRECATED] Use top level properties (e.g. hasErrors).")]
        [Parameters(Max = "5")]
        public bool ProcessorRequestFailed { get; set; }

        [DataMember(Name = "processorRequestWasApproved")]
        [Description("[DEPRECATED] Use top level properties (e.g isApproved).")]
        [Parameters(Max = "5")]
        public bool ProcessorRequestWasApproved { get; set; }

        [DataMember(Name = "processorResponseCode")]
        [Description("[DEPRECATED] Use expressResponseCode.")]
        [ApiAllowableValues("ProcessorResponseCode", typeof(ProcessorResponseCode))]
        [Parameters(Max = "32")]
        public ProcessorResponseCode ProcessorResponseCode { get; set; }

        [DataMember(Name = "processorResponseMessage")]
        [Description("[DEPRECATED] Use expressResponseMessage.")]
        [Parameters(Max = "16")]
        public string ProcessorResponseMessage
        {
            get
            {
                // Mirrors ExpressResponseMessage, so a value can only be changed by setting that
                // property.
                return ExpressResponseMessage;
            }
            private set { }
        }

        [DataMember(Name = "expressResponseCode")]
        [Description("The response code received from Express.")]
        [Parameters(Max = "10")]
        public string ExpressResponseCode { get; set; }

        [DataMember(Name = "expressResponseMessage")]
        [Description("The response message received from Express.")]
        [Parameters(Max = "100")]
        public string ExpressResponseMessage { get; set; }

        [DataMember(Name = "hostResponseCode")]
        [Description(
            "The response code received from the host via Express. NOTE: This value is only populated if Express send the request to the host.")]
        [Parameters(Max = "3")]
        public string HostResponseCode { get; set; }

        [DataMember(Name = "hostResponseMessage")]
        [Description(
            "The response message received from the host via Express. NOTE: This value is only populated if Express send the request to the host.")]
        [Parameters(Max = "150")]
        public string HostResponseMessage { get; set; }

        [DataMember(Name = "logs")]
        [Description("A list of messages pertaining processing the transaction.")]
        public List<string> Logs { get; set; }

        [DataMember(Name = "rawResponse")]
        [Description("The raw processor response. In the case of Express, this is the raw XML returned by the Express platform.")]
        [Parameters(Max = "4096")]
        public string RawResponse { get; set; }
        
        [DataMember(Name = "rawRequest")]
        public string RawRequest { get; set; }

        [DataMember(Name = "processorName")]
        public ProcessorName ProcessorName { get; set; }

        //Build a list of all of the exceptions
        public void AddProcessorLog(Exception exception)
        {
            // An AggregateException is unwrapped one level, and each inner exception's message is
            // logged instead of the aggregate's own message. For example, an aggregate holding two
            // failures adds two entries. An inner exception that is itself an aggregate adds only
            // its own message.
            if (exception is AggregateException)
            {
                var exceptions = (AggregateException)exception;

                foreach (Exception innerException in exceptions.InnerExceptions)
                {
                    Logs.Add(innerException.Message);
                }
            }
            else
            {
                // Any other exception adds just its top-level Message and its InnerException is
                // not walked, while a null argument throws NullReferenceException here.
                Logs.Add(exception.Message);
            }
        }        
    }
}
