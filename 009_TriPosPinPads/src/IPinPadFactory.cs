using TriPos.Shared.Common;

namespace TriPos.PinPads
{
    /// <summary>
    /// Interface for creating pinpads.
    /// </summary>
    public interface IPinPadFactory
    {
        /// <summary>
        /// Create a pinpad given the lane identifier.
        /// </summary>
        /// <param name="laneIdentifier"></param>
        /// <returns>A pinpad.</returns>
        Common.IPinPad Create(ILaneIdentifier laneIdentifier);
    }
}
