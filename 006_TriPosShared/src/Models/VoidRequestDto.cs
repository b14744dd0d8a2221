/*
 * Request to void the transaction named by TransactionId. It also carries clerk, shift, ticket and
 * reference fields, an optional cardholder-present code, and currency fields. TerminalType here is
 * a plain string, unlike the TerminalType enum used in TransactionQueryParametersDto.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class VoidRequestDto : RequestBaseDto
    {
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        public string ClerkNumber { get; set; }
        public TransactionIdRequestConfigurationDto Configuration { get; set; }
        public string ReferenceNumber { get; set; }
        public string ShiftId { get; set; }
        public string TicketNumber { get; set; }
        public string TransactionId { get; set; }
        public string TerminalType { get; set; }
        public CurrencyCodeDto CurrencyCode { get; set; }
        public string DCCRequested { get; set; }
    }
}
