/*
 * Lets a device expose its contactless reader through a settable property.
 */
namespace TriPos.PinPads.PaymentDevices
{
    public interface IContactlessReaderEquipped
    {
        IContactlessReader ContactlessReader { get; set; }
    }
}
