namespace TriPos.Shared.Common
{
    /// <summary>
    /// Encapsulates the PIN block associated with a card.
    /// </summary>
    public class PinData : CloneShallowBase<PinData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PinData" /> class.
        /// </summary>
        /// <param name="pinBlock">The PIN block.</param>
        /// <param name="keySerialNumber">The key serial number.</param>
        public PinData(string pinBlock, string keySerialNumber)
        {
            // Both values are stored as given with no validation, and they are read-only after
            // construction.
            PinBlock = pinBlock;
            KeySerialNumber = keySerialNumber;
        }

        /// <summary>
        /// Gets the PIN key serial number.
        /// </summary>
        public string KeySerialNumber { get; private set; }

        /// <summary>
        /// Gets the PIN block.
        /// </summary>
        public string PinBlock { get; private set; }
    }
}
