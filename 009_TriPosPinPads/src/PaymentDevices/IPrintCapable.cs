/*
 * Lets a payment device expose its printer through a settable property.
 */
namespace TriPos.PinPads.PaymentDevices
{
    public interface IPrintCapable
    {
        IPrinter Printer { get; set; }
    }
}
