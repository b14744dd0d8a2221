/*
 * Result of one request to a payment processor: reference number, approval and failure flags,
 * response codes and messages at both the express and host levels, raw request and response text,
 * and an offline flag.
 */
using System.Collections.Generic;

namespace TriPos.Shared.Models
{
    public class ProcessorDto
    {

        /// <summary>
        /// Gives Logs a starting value, so it is not null on a new instance.
        /// </summary>
        public ProcessorDto()
        {
            Logs = new Logs();
        }

        public string ProcessorReferenceNumber { get; set; }
        public bool ProcessorRequestFailed { get; set; }
        public bool ProcessorRequestWasApproved { get; set; }
        public ProcessorResponseCodeDto ProcessorResponseCode { get; set; }
        public string ExpressResponseCode { get; set; }
        public string ExpressResponseMessage { get; set; }
        public string HostResponseCode { get; set; }
        public string HostResponseMessage { get; set; }
        public List<string> Logs { get; set; }
        public string RawResponse { get; set; }
        public string RawRequest { get; set; }
        public bool IsProcessorOffline { get; set; }
        public Common.ProcessorName ProcessorName { get; set; }
    }
}
