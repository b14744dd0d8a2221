/*
 * Lets a device expose its contactless MSD reader through a settable property.
 */
namespace TriPos.PinPads.PaymentDevices
{
    public interface IContactlessMSDReaderCapable
    {
        IContactlessMSDReader ContactlessMSDReader { get; set; }
    }
}
