using TriPos.PinPads.Common;
using TriPos.Shared.Common;

namespace TriPos.PinPads
{
    /// <summary>
    /// Looks up the pinpad for a lane; false means no device is available for that lane.
    /// </summary>
    public interface IPinPadProvider
    {
        /// <summary>
        /// Tries to get the pinpad for the given lane.
        /// </summary>
        /// <param name="laneIdentifier">The lane identifier.</param>
        /// <param name="pinPad">pinPad</param>
        bool TryGetPinPad(ILaneIdentifier laneIdentifier, out IPinPad pinPad);
    }
}
