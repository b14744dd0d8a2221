/*
 * Looks up a lane's PIN pad in a shared connection pool by lane id instead of building one, so
 * both the success flag and the returned instance come straight from that pool lookup.
 */
using TriPos.PinPads.Common;
using TriPos.Shared.Common;

namespace TriPos.PinPads
{
    public class DistributedPinPadProvider : IPinPadProvider
    {
        private readonly IPinPadConnectionPool pinPadConnectionPool;

        public DistributedPinPadProvider(IPinPadConnectionPool pinPadConnectionPool)
        {
            this.pinPadConnectionPool = pinPadConnectionPool;
        }

        public bool TryGetPinPad(ILaneIdentifier laneIdentifier, out IPinPad pinPad)
        {
            var success = pinPadConnectionPool.TryGetPinPad(laneIdentifier.LaneId, out pinPad);

            return success;
        }
    }
}
