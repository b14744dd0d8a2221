using TriPos.Shared.Common;

namespace TriPos.PinPads.Common
{
    /// <summary>
    /// Implements by classes that create <see cref="PinPadType">PinPads</see>.
    /// </summary>
    internal interface IPinPadCreate
    {
        /// <summary>
        /// Gets the types of pin pads this class is capable of handling.
        /// </summary>
        /// <returns>List of supported pin pads.</returns>
        PinPadType[] GetPinPadTypes();

        /// <summary>
        /// Creates a <see cref="PinPad"/> of the given <see cref="PinPadType"/>.
        /// </summary>
        /// <param name="type"></param>
        /// <returns>The <see cref="PinPad"/> instance.</returns>
        PinPad Create(PinPadType type);
    }
}
