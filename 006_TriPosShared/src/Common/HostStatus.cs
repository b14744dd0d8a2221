using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Host status
    /// </summary>
    public enum HostStatus
    {
        /// <summary>
        /// Host is online
        /// </summary>
        Online,

        /// <summary>
        /// Host unreachable (Endpoint is failing in network)
        /// </summary>
        HostUnreachable,

        /// <summary>
        /// Host is offline
        /// </summary>
        Offline,

        Unknown,
    }
}
