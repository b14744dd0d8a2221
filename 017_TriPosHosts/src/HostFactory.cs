using TriPos.Hosts.Express;
using TriPos.Hosts.Test;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Messaging;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts
{
    /// <summary>
    /// Describes the Host Factory object
    /// </summary>
    public class HostFactory : IHostFactory
    {
        /// <summary>
        /// The configuration factory
        /// </summary>
        private readonly IConfigFactory configFactory;

        /// <summary>
        /// The host connection status
        /// </summary>
        private readonly HostConnectionStatus hostConnectionStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostFactory"/> class
        /// </summary>
        /// <param name="configFactory">The configuration factory</param>
        /// <param name="hostConnectionStatus">The host connection status object</param>
        public HostFactory(IConfigFactory configFactory, HostConnectionStatus hostConnectionStatus)
        {
            this.configFactory = configFactory;
            this.hostConnectionStatus = hostConnectionStatus;
        }

        /// <summary>
        /// Gets the host.
        /// </summary>
        /// <param name="requestId">The request id, from the web service.</param>
        /// <returns>IHost.</returns>
        /// <exception cref="HostDriverException">The triPOS configuration does not define a host driver</exception>
        /// <exception cref="HostDriverException">The triPOS configuration defines a host driver that is not currently implemented</exception>
        public virtual IHost GetHost(string requestId = null)
        {
            IHost host;
            // The master config is read on every call, so a driver change in configuration takes
            // effect for the next host created.
            var master = configFactory.GetMasterConfig();
            var hostConfig = master.Host;

            // A missing Host section and a blank Driver are treated the same way and raise the
            // same exception.
            if (string.IsNullOrWhiteSpace(hostConfig?.Driver))
            {
                throw new HostDriverException("The triPOS configuration does not define a host driver");
            }

            // Driver names are matched without regard to case, so "express" and "EXPRESS" both
            // select ExpressHost.
            if (hostConfig.Driver.Equals("Express", System.StringComparison.OrdinalIgnoreCase))
            {
                // Only the Express host receives the request id and the auto-reversal retry limit
                // from the host config.
                host = new ExpressHost(hostConfig.AutoReversalRetryLimit, master, hostConnectionStatus, requestId);
            }
            else if (hostConfig.Driver.Equals("Null", System.StringComparison.OrdinalIgnoreCase))
            {
                // The Null driver takes the master config and the shared connection status, but
                // not the request id.
                host = new NullHost(master, hostConnectionStatus);
            }
            else
            {
                // Any other driver name fails fast and names the configured value in the message.
                throw new HostDriverException("The triPOS configuration defines a host driver that is not currently implemented: " + hostConfig.Driver);
            }

            // Each call builds a new host instance, while all instances share one connection
            // status object.
            return host;
        }

        /// <summary>
        /// Releases the configuration factory; the hosts handed out hold nothing else.
        /// </summary>
        public void Dispose()
        {
            configFactory?.Dispose();
        }
    }
}
