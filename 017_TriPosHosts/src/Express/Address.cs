/*
 * Holds billing and shipping contact details as sixteen independent string properties, eight for
 * each address with matching field names; nothing here validates, copies or links the two sets.
 */
namespace TriPos.Hosts.Express
{
    /// <summary>
    /// Every property starts null and stays null until set, so readers must allow for either
    /// address being partly or wholly missing.
    /// </summary>
    public class Address
    {
        public string BillingAddress1 { get; set; }
        public string BillingAddress2 { get; set; }
        public string BillingCity { get; set; }
        public string BillingEmail { get; set; }
        public string BillingName { get; set; }
        public string BillingPhone { get; set; }
        public string BillingState { get; set; }
        public string BillingZipcode { get; set; }
        public string ShippingAddress1 { get; set; }
        public string ShippingAddress2 { get; set; }
        public string ShippingCity { get; set; }
        public string ShippingEmail { get; set; }
        public string ShippingName { get; set; }
        public string ShippingPhone { get; set; }
        public string ShippingState { get; set; }
        public string ShippingZipcode { get; set; }
    }
}
