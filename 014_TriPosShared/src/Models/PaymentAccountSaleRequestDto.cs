/*
 * Sale request against a stored payment account. It carries the amounts, an optional address, lane
 * bookkeeping identifiers, healthcare data and per-request configuration. The authorization
 * request inherits all of it.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    public class PaymentAccountSaleRequestDto : RequestBaseDto
    {
        public string PaymentAccountId { get; set; }

        public AddressDto Address { get; set; }

        public decimal ConvenienceFeeAmount { get; set; }

        public decimal TipAmount { get; set; }

        public decimal TransactionAmount { get; set; }

        public RequestConfigurationDto Configuration { get; set; }

        public string ClerkNumber { get; set; }

        public string ReferenceNumber { get; set; }

        public string ShiftId { get; set; }

        public string TicketNumber { get; set; }

        public HealthcareDto Healthcare { get; set; }

        /// <summary>
        /// Adds transaction, convenience fee and tip on every read, so 20.00 plus 1.00 plus 3.00
        /// gives 24.00. No field stores the total.
        /// </summary>
        public decimal TotalAmount
        {
            get { return TransactionAmount + ConvenienceFeeAmount + TipAmount; }
        }
    }
}
