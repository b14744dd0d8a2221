/*
 * Common fields of a host processor response, such as approval number, ids, status and language.
 */
using System;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class BaseResponseDto : IHostTransactionProcessorResponse
    {
        /// <summary>
        /// Creating the ProcessorDto here means a new response never has a null Processor until
        /// something assigns one.
        /// </summary>
        public BaseResponseDto()
        {
            Processor = new ProcessorDto();
        }

        public string? ApprovalNumber { get; set; }

        public bool IsApproved { get; set; }

        public string? MerchantId { get; set; }

        public ProcessorDto Processor { get; set; }

        public Guid RequestId { get; set; }

        public TransactionFlowStatus StatusCode { get; set; }

        public string? TransactionDateTime { get; set; }

        public string? TransactionId { get; set; }
        
        public LanguageCode Language { get; set; }
    }
}
