using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Common
{
    /// <summary>
    /// Implements by classes that create <see cref="PinPadType">PinPad Transports</see>.
    /// </summary>
    public interface IPinPadTransportCreate
    {
        /// <summary>
        /// Gets the types of pin pad transports this class is capable of handling.
        /// </summary>
        /// <returns>List of supported pin pads.</returns>
        PinPadType[] GetPinPadTypes();

        /// <summary>
        /// Creates a <see cref="PinPadTransport"/> of the given <see cref="PinPadType"/>.
        /// </summary>
        /// <param name="type"></param>
        /// <returns>The <see cref="PinPadTransport"/> instance.</returns>
        PinPadTransport Create(PinPadType type);
    }
}
