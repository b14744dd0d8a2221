/*
 * Bundles auto-rental, healthcare, lodging, payment-account and scheduled-task detail objects as
 * independent settable properties of one container class.
 */
namespace TriPos.Hosts.Express
{
    #pragma warning disable 1591
    public class ExtendedParameters
    {
        public AutoRental AutoRental { get; set; }

        public Healthcare Healthcare { get; set; }

        public Lodging Lodging { get; set; }

        public PaymentAccount PaymentAccount { get; set; }

        public ScheduledTask ScheduledTask { get; set; }
    }
    #pragma warning restore 1591
}
