/*
 * Carries the host account identifiers, terminal ID, driver name and an auto-reversal retry limit
 * as XML elements. AutoReversalRetryLimit is an int, so a missing element leaves it at 0.
 */
using System.Xml.Serialization;
using TriPos.Shared.Common;

namespace TriPos.Shared.Configuration
{
    public class HostConfig : CloneShallowBase<HostConfig>, IConfigSection, IHostConfig
    {
        [XmlElement("acceptorId")]
        public string AcceptorId { get; set; }

        [XmlElement("accountId")]
        public string AccountId { get; set; }

        [XmlElement("accountToken")]
        public string AccountToken { get; set; }

        [XmlElement("terminalId")]
        public string TerminalId { get; set; }

        [XmlElement("driver")]
        public string Driver { get; set; }

        [XmlElement("autoReversalRetryLimit")]
        public int AutoReversalRetryLimit { get; set; }
    }
}
