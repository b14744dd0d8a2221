/*
 * Query result holding a list of reporting data items and a ReportingId.
 */
using System.Collections.Generic;

namespace TriPos.Shared.Models
{
    public class TransactionQueryResponseDto : BaseResponseDto
    {
        public List<ReportingDataItemDto> ReportingDataItems { get; set; }
        public string ReportingId { get; set; }
    }
}
