/*
 * Subscribes to the NewPinPadConnectionManager channel and asks the connection pool to manage its
 * lanes on every message. The message content is ignored, so the pool's own checks decide whether
 * a sweep actually runs.
 */
using TriPos.PinPads.Common;
using TriPos.Shared.Common;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline
{
    [DistributedOnly]
    [SubscribeHandlerToChannels(Channel.NewPinPadConnectionManager)]
    public class PinPadConnectivityWatcher : ChannelSubscriber
    {
        private readonly IPinPadConnectionPool _pinPadConnectionPool;

        public PinPadConnectivityWatcher(IPinPadConnectionPool pinPadConnectionPool) =>
            _pinPadConnectionPool = pinPadConnectionPool;

        public override void HandleMessage(ChannelMessage message) => _pinPadConnectionPool.ManageLanes();
    }
}
