/*
 * Holds one host's settings: an optional driver, account and acceptor strings, processor name and
 * reversal retry limit.
 */
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Settings.Models
{
    public class HostSetting
    {
        public HostDrivers? Driver { get; set; }

        public string AcceptorId { get; set; }

        public string AccountId { get; set; }

        public string AccountToken { get; set; }

        public int AutoReversalRetryLimit { get; set; }

        public string Processor { get; set; }
    }
}
