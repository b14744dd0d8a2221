using System.Threading;
using System.Threading.Tasks;

namespace TriPos.PinPads.Common
{
    /// <summary>
    /// Maintains connections to pin pads by lane.
    /// </summary>
    public interface IPinPadConnectionPool
    {
        /// <summary>
        /// Refreshes the connections.
        /// </summary>
        void RefreshConnections();

        /// <summary>
        /// Try to get a pinpad for the given lane id.
        /// </summary>
        /// <param name="laneId">The lane id.</param>
        /// <param name="pinPad">The pin pad, or null.</param>
        /// <returns>true if successful.</returns>
        bool TryGetPinPad(int laneId, out IPinPad pinPad);

        /// <summary>
        /// Refreshes the lane's pinpad and returns it to idle; updateLaneRequest flags that the
        /// lane must be updated.
        /// </summary>
        Task UpdatePinPadAndGotoIdleAsync(int laneId, bool updateLaneRequest);

        /// <summary>
        /// Monitoring runs until the token is cancelled.
        /// </summary>
        void StartConnectionMonitor(CancellationToken cancellationToken);

        /// <summary>
        /// Reconciles the pool with the configured lanes.
        /// </summary>
        void ManageLanes();

        /// <summary>
        /// Closes every pooled connection.
        /// </summary>
        void DisconnectAll();
    }
}
