/*
 * Lets a device expose its contactless chip reader through a settable property.
 */
namespace TriPos.PinPads.PaymentDevices
{
    public interface IContactlessChipReaderCapable
    {
        IContactlessChipReader ContactlessChipReader { get; set; }
    }
}
