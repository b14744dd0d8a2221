/*
 * Creates the card reader, chip reader, display and encrypted card data extractor for a device,
 * with one factory method per part.
 */
using TriPos.PinPads.Display;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.PaymentDevices
{
    public interface ISubdeviceFactory
    {
        ICardReader CreateCardReader();
        IChipReader CreateChipReader();
        IDisplay CreateDisplay();
        IEncryptedCardDataExtractor CreateEncryptedCardDataExtractor();
    }
}
