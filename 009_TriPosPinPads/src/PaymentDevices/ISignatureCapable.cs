/*
 * Lets a device expose a settable Signature property.
 */
namespace TriPos.PinPads.PaymentDevices
{
    public interface ISignatureCapable
    {
        ISignatureCapable Signature { get; set; }
    }
}
