/*
 * Holds the server's listening ports and HTTPS switch as strings, which are converted on each
 * read.
 */
using System;
using System.Xml.Serialization;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Configuration
{
    [Serializable]
    public class ServerConfig : CloneShallowBase<ServerConfig>, IConfigSection
    {
        [XmlElement("listeningPort")]
        public string ListeningPortBacking { get; set; }

        /// <summary>
        /// Falls back to 8080 through ToIntWithDefault, while the client PIN pad port and UseHttps
        /// use the extension's own defaults.
        /// </summary>
        public int ListeningPort => ListeningPortBacking.ToIntWithDefault(8080);

        [XmlElement("clientPinPadListeningPort")]
        public string ClientPinPadListeningPortBacking { get; set; }

        public int ClientPinPadListeningPort => ClientPinPadListeningPortBacking.ToIntWithDefault();

        [XmlElement("useHttps")]
        public string UseHttpsBacking { get; set; }

        public bool UseHttps => UseHttpsBacking.ToBoolWithDefault();
    }
}
