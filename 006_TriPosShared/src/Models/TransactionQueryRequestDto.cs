/*
 * Request for a transaction query that carries the filter values twice: directly as its own
 * properties and inside a nested TransactionQueryParametersDto. The direct properties repeat that
 * type's fields except TerminalId and TerminalType, which exist only on the nested object. Nothing
 * here copies between the two, so setting one does not set the other.
 */
namespace TriPos.Shared.Models
{
    public class TransactionQueryRequestDto: RequestBaseDto
    {
        public TransactionQueryParametersDto ParametersConfiguartion { get; set; }

        public string ApprovalNumber { get; set; }

        public decimal ApprovedAmount { get; set; }

        public string ExpressTransactionDate { get; set; }

        public string ExpressTransactionTime { get; set; }

        public string HostBatchId { get; set; }

        public string HostItemId { get; set; }

        public string ReferenceNumber { get; set; }

        public BooleanTypeDto? ReverseOrder { get; set; }

        public string ShiftId { get; set; }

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
