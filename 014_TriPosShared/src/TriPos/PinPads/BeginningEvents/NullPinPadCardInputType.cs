/*
 * Has eight card input kinds numbered 0 to 7. The order of plain and encrypted values is reversed
 * for the contactless stripe pair.
 */
namespace TriPos.PinPads.BeginningEvents
{
    public enum NullPinPadCardInputType
    {
        Swiped,
        SwipedEncrypted,

        Keyed,
        KeyedEncrypted,

        EncryptedContactlessMagneticStripeCardData,
        ContactlessMagneticStripeCardData,

        ContactIccCardData,
        EncryptedContactIccCardData,
    }
}
