using System.Configuration;
using TriPos.Shared;
using TriPos.Shared.Extensions;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Messaging
{
    /// <summary>
    /// This will monitor our host connection and report back any connectivity results to the subscribed
    /// HostConnectionStatus instance
    /// </summary>
    [SubscribeHandlerToChannels(Channel.HeartBeat)]
    public class HostConnectivityWatcher : ChannelSubscriber
    {
        private readonly IVerificationAgent<ExpressHostConnectivityVerificationResult> hostConnectionVerificationAgent;
        private readonly HostConnectionStatus hostConnectionStatus;
        private readonly MessageThrottlingPolicy messageThrottlingPolicy;
        private readonly IHostFactory hostFactory;

        /// <summary>
        /// The public constructor reads the check interval from app config. The internal one lets
        /// the throttling policy be passed in directly.
        /// </summary>
        public HostConnectivityWatcher(
             IVerificationAgent<ExpressHostConnectivityVerificationResult> hostConnectionVerificationAgent,
                                        HostConnectionStatus hostConnectionStatus, IHostFactory hostFactory
           ) : this(hostConnectionVerificationAgent, hostConnectionStatus, GetHostConnectivityThrottlingPolicy(), hostFactory)
        {
        }

        /// <param name="messageThrottlingPolicy">Throttle policy to control how frequently we do our checks</param>
        internal HostConnectivityWatcher(
             IVerificationAgent<ExpressHostConnectivityVerificationResult> hostConnectionVerificationAgent,
                                        HostConnectionStatus hostConnectionStatus,
                                        MessageThrottlingPolicy messageThrottlingPolicy, IHostFactory hostFactory)
        {
            // The throttling policy and host factory are not null-checked. A null policy fails on
            // the first message, not here.
            hostConnectionVerificationAgent.ThrowIfArgIsNull(nameof(hostConnectionVerificationAgent));
            hostConnectionStatus.ThrowIfArgIsNull(nameof(hostConnectionStatus));
            this.hostConnectionVerificationAgent = hostConnectionVerificationAgent;
            this.hostConnectionStatus = hostConnectionStatus;
            this.messageThrottlingPolicy = messageThrottlingPolicy;
            this.hostFactory = hostFactory;
        }

        public override void HandleMessage(ChannelMessage message)
        {
            message.ThrowIfArgIsNull(nameof(message));

            // Heartbeats arrive more often than the host should be contacted, so most of them
            // return without any check.
            if (!messageThrottlingPolicy.ReadyToRun())
            {
                return;
            }

            Log.Trace(
                $"HostConnectivityWatcher: Attempt to contact host at({hostConnectionVerificationAgent.ExpressHostUrl})");

            // The shared status object is overwritten on every check that runs, so readers always
            // see the result of the latest attempt.
            hostConnectionStatus.IsOnline = (bool)hostConnectionVerificationAgent.Verify();

            Log.Trace($"HostConnectivityWatcher: Able to contact host?:{hostConnectionStatus.IsOnline}");
        }

        /// <summary>
        /// This will try to load the appsetting from config that controls how frequently we are checking our connection
        /// </summary>
        private static MessageThrottlingPolicy GetHostConnectivityThrottlingPolicy()
        {
            // HostConnectivityInterval is an integer setting. A missing or non-numeric value falls
            // back to the 15 second policy. The value is passed with 1000 to
            // MessageThrottlingPolicy, which suggests it is in seconds.
            int throttlingPeriod;
            if (
                !int.TryParse(ConfigurationManager.AppSettings["HostConnectivityInterval"], out throttlingPeriod))
            {
                return
                    MessageThrottlingPolicy.Every15Seconds; //If we couldnt't find an app setting lets just default the the 15 second throttling policy
            }
            return new MessageThrottlingPolicy(throttlingPeriod, 1000);
        }
    }
}
