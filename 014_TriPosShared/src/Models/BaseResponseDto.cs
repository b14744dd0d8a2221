/*
 * Common base for host response DTOs: it records approval, request id, flow status and processor
 * details.
 */
using System;

using AutoMapper;

using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Shared.Models
{
    public class BaseResponseDto : IHostTransactionProcessorResponse
    {
        /// <summary>
        /// Processor starts as a new instance, so derived responses never begin with it null.
        /// </summary>
        public BaseResponseDto()
        {
            Processor = new ProcessorDto();
        }

        /// <summary>
        /// Members tagged IgnoreMap are excluded from AutoMapper mapping and must be filled some
        /// other way. Only IsApproved, RequestId and StatusCode take part in mapping.
        /// </summary>
        [IgnoreMap]
        public string ApprovalNumber { get; set; }
        public bool IsApproved { get; set; }
        [IgnoreMap]
        public string MerchantId { get; set; }
        [IgnoreMap]
        public ProcessorDto Processor { get; set; }
        public Guid RequestId { get; set; }
        public TransactionFlowStatus StatusCode { get; set; }
        [IgnoreMap]
        public string TransactionDateTime { get; set; }
        [IgnoreMap]
        public string TransactionId { get; set; }
    }
}
