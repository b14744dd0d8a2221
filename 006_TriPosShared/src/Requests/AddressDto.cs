/*
 * Holds a cardholder's billing and shipping contact details as plain strings with no checks or
 * formatting, so any of them may be null or empty. It inherits from CloneShallowBase<AddressDto>.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Requests
{
    /// <summary>
    /// The cardholder's billing and shipping address.
    /// </summary>
    public class AddressDto : CloneShallowBase<AddressDto>
    {
        public string BillingAddress1 { get; set; }

        public string BillingAddress2 { get; set; }

        public string BillingCity { get; set; }

        public string BillingEmail { get; set; }

        public string BillingName { get; set; }

        public string BillingPhone { get; set; }

        public string BillingPostalCode { get; set; }

        public string BillingState { get; set; }

        /// <summary>
        /// The eight shipping properties mirror the eight billing ones above, name for name.
        /// </summary>
        public string ShippingAddress1 { get; set; }

        public string ShippingAddress2 { get; set; }

        public string ShippingCity { get; set; }

        public string ShippingEmail { get; set; }

        public string ShippingName { get; set; }

        public string ShippingPhone { get; set; }

        public string ShippingPostalCode { get; set; }

        public string ShippingState { get; set; }
    }
}
