using System;
using System.Xml.Serialization;

using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    ///     This class represents the server configuration for the Virtual PIN pad.
    /// </summary>
    [Serializable]
    public class ServerConfig : CloneShallowBase<ServerConfig>, IConfigSection
    {
        /// <summary>
        /// Defaults to 8080 when missing or unreadable.
        /// </summary>
        [XmlElement("listeningPort")]
        public string ListeningPortBacking { get; set; }

        /// <summary>
        ///     Gets the server listening port.
        /// </summary>
        public int ListeningPort => this.ListeningPortBacking.ToIntWithDefault(defaultValue: 8080);


        [XmlElement("clientPinPadListeningPort")]
        public string ClientPinPadListeningPortBacking { get; set; }

        /// <summary>
        ///     Gets the server listening port for Client PIN Pad requests
        ///     This value defaults to 0.
        /// </summary>
        public int ClientPinPadListeningPort => this.ClientPinPadListeningPortBacking.ToIntWithDefault(defaultValue: 0);

        [XmlElement("useHttps")]
        public string UseHttpsBacking { get; set; }

        /// <summary>
        ///     Gets a value indicating whether to use HTTPS.
        /// </summary>
        public bool UseHttps => this.UseHttpsBacking.ToBoolWithDefault(defaultValue: false);



    }
}
