/*
 * Holds a PIN block with its key serial number, both fixed at construction. CloneShallow copies
 * both string references into a new instance.
 */
namespace TriPos.Shared.Common
{
    public class PinData : CloneShallowBase<PinData>
    {
        public PinData(string pinBlock, string keySerialNumber)
        {
            PinBlock = pinBlock;
            KeySerialNumber = keySerialNumber;
        }

        public string KeySerialNumber { get; private set; }

        public string PinBlock { get; private set; }
    }
}
