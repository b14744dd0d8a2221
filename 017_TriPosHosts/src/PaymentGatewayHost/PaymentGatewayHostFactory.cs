/*
 * Builds the IHost handed out by GetHost. Each call wraps a new PaymentGatewayHost and a host from
 * a single internal LegacyHostFactory in a StranglerHost. The two constructors differ in whether a
 * verbosity flag and a host URL factory are passed on to the legacy factory. Disposing this
 * factory disposes the config factory it was given.
 */
using System;
using TriPos.Hosts.Express.HostUrl;
using TriPos.Hosts.Interfaces;
using TriPos.Hosts.LegacyHost;
using TriPos.Shared.Configuration;
using TriPos.Shared.Messaging;

namespace TriPos.Hosts.PaymentGatewayHost
{
    public class PaymentGatewayHostFactory : IHostFactory, IDisposable
    {
        private readonly IConfigFactory _configFactory;
        private readonly HostConnectionStatus _hostConnectionStatus;
        private readonly bool _IsVerbose;
        private readonly IHostUrlFactory _hostUrlFactory;
        /// <summary>
        /// Created once per factory instance, so every GetHost call shares it, along with its
        /// config factory and connection status.
        /// </summary>
        private readonly LegacyHostFactory legacyHostFactory;
        private bool _disposed;

        public PaymentGatewayHostFactory(IConfigFactory configFactory, HostConnectionStatus hostConnectionStatus)
        {
            _configFactory = configFactory;
            _hostConnectionStatus = hostConnectionStatus;
            // This constructor sets verbosity to false, leaves _hostUrlFactory null and uses the
            // two-argument LegacyHostFactory constructor.
            _IsVerbose = false;
            legacyHostFactory = new LegacyHostFactory(configFactory, hostConnectionStatus);
        }

        public PaymentGatewayHostFactory(IConfigFactory configFactory, HostConnectionStatus hostConnectionStatus, bool isVerbose, IHostUrlFactory hostUrlFactory)
        {
            _configFactory = configFactory;
            _hostConnectionStatus = hostConnectionStatus;
            _IsVerbose = isVerbose;
            _hostUrlFactory = hostUrlFactory;
            legacyHostFactory = new LegacyHostFactory(configFactory, hostConnectionStatus, isVerbose, hostUrlFactory);
        }

        /// <summary>
        /// Only the legacy factory receives requestId, which defaults to null. Each call returns a
        /// new wrapper around a new PaymentGatewayHost.
        /// </summary>
        public IHost GetHost(string requestId = null)
        {
            return new StranglerHost(new PaymentGatewayHost(), legacyHostFactory.GetHost(requestId));
        }

        /// <summary>
        /// Dispose(false) returns at once, so finalization never touches _configFactory.
        /// </summary>
        ~PaymentGatewayHostFactory()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second Dispose call returns at the _disposed check. _disposed is set only after
        /// _configFactory.Dispose returns, so if that call throws, a later Dispose tries again. A
        /// null config factory is skipped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed || !disposing)
            {
                return;
            }

            _configFactory?.Dispose();

            _disposed = true;
        }
    }
}
