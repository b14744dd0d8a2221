using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// The Logs list starts out empty, so log lines can be added without a null check.
    /// </summary>
    public class ProcessorDto
    {
        public ProcessorDto()
        {
            Logs = new Logs();
        }

        /// <summary>
        /// processorReferenceNumber is used for third party platform transaction processing.
        /// Currently used for Gallaria transaction processing. This returns the Gallaria
        /// cnpTxnId as a string value
        /// </summary>
        public string ProcessorReferenceNumber { get; set; }
        /// <summary>
        /// Failed marks a request that did not complete, while WasApproved holds the processor's
        /// decision; the two are kept separate.
        /// </summary>
        public bool ProcessorRequestFailed { get; set; }
        public bool ProcessorRequestWasApproved { get; set; }
        public ProcessorResponseCodeDto ProcessorResponseCode { get; set; }
        public string ExpressResponseCode { get; set; }
        public string ExpressResponseMessage { get; set; }
        public string HostResponseCode { get; set; }
        public string HostResponseMessage { get; set; }
        public List<string> Logs { get; set; }
        public string RawResponse { get; set; }
        /// <summary>
        /// Set when the processor could not be reached.
        /// </summary>
        public bool IsProcessorOffline { get; set; }
    }
}
