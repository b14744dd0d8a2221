/*
 * Filter values for a transaction query: ids, amounts, batch and item, terminal, status, type and
 * a date-time range. Strings default to null and decimals to 0, while the nullable ReverseOrder
 * and TerminalType can be left unset. TransactionQueryRequestDto holds one of these as
 * ParametersConfiguartion. The date-time range is plain strings, and no format is checked here.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class TransactionQueryParametersDto
    {
        public string ApprovalNumber { get; set; }

        public decimal ApprovedAmount { get; set; }

        public string ExpressTransactionDate { get; set; }

        public string ExpressTransactionTime { get; set; }

        public string HostBatchId { get; set; }

        public string HostItemId { get; set; }

        public string ReferenceNumber { get; set; }

        public BooleanTypeDto? ReverseOrder { get; set; }

        public string ShiftId { get; set; }

        public string TerminalId { get; set; }

        public TerminalType? TerminalType { get; set; }

        public string TrackingId { get; set; }

        public decimal TransactionAmount { get; set; }

        public string TransactionDateTimeBegin { get; set; }

        public string TransactionDateTimeEnd { get; set; }

        public string TransactionId { get; set; }

        public string TransactionSetupId { get; set; }

        public string TransactionStatus { get; set; }

        public string TransactionType { get; set; }

        public string Xid { get; set; }
    }
}
