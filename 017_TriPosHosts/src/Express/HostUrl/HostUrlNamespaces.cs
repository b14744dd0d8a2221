/*
 * Holds the string keys for the per-service tables in DirectHostUrlFactory, each equal to that
 * service's production address.
 */
namespace TriPos.Hosts.Express.HostUrl
{
    public static class HostUrlNamespaces
    {
        public const string TransactionNamespace = "https://transaction.elementexpress.com";
        public const string ServicesNamespace = "https://services.elementexpress.com";
        public const string ReportingNamespace = "https://reporting.elementexpress.com";
    }
}
