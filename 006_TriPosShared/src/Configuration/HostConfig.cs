using System.Configuration;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Utilities;

namespace TriPos.Shared.Configuration
{
    public class HostConfig : CloneShallowBase<HostConfig>, IConfigSection, IHostConfig
    {
        private bool GetEnableWorldpayCanadaFeatureFromAppConfig()
        {
            // A missing or unreadable setting counts as false.
            return ConfigurationManager.AppSettings["EnableWorldpayCanadaFeature"].ToBoolWithDefault(false);
        }

        [System.Xml.Serialization.XmlElement("acceptorId")]
        public string AcceptorId { get; set; }

        [System.Xml.Serialization.XmlElement("accountId")]
        public string AccountId { get; set; }

        [System.Xml.Serialization.XmlElement("accountToken")]
        public string AccountToken { get; set; }

        [System.Xml.Serialization.XmlElement("terminalId")]
        public string TerminalId { get; set; }

        [System.Xml.Serialization.XmlElement("driver")]
        public string Driver { get; set; }

        /// <summary>
        /// An int element absent from the file leaves 0.
        /// </summary>
        [System.Xml.Serialization.XmlElement("autoReversalRetryLimit")]
        public int AutoReversalRetryLimit { get; set; }

        [System.Xml.Serialization.XmlElement("processor")]
        public string ProcessorBacking { get; set; }

        public ProcessorName Processor
        {
            get
            {
                // While the feature flag is off the processor is always Gallaria, whatever is
                // stored; when it is on, an unknown or empty name also falls back to Gallaria, and
                // case is ignored.
                return GetEnableWorldpayCanadaFeatureFromAppConfig() ? ProcessorBacking.ToEnumOrDefault<ProcessorName>(ProcessorName.Gallaria, ignoreCase: true) : ProcessorName.Gallaria;
            }
        }
    }
}
