/*
 * Request to change a stored payment account's address or expiry without card data. The account is
 * named by its id and reference number.
 */
using TriPos.Shared.Requests;

namespace TriPos.Shared.Models
{
    public class UpdatePaymentAccountNoCardDataRequestDto : RequestBaseDto
    {
        public AddressDto Address { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public string PaymentAccountId { get; set; }
        public string PaymentAccountReferenceNumber { get; set; }
    }
}
