using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace TriPos.PinPads.BeginningEvents
{
    /// <summary>
    /// Card input kinds for the null pin pad. Members have no explicit values, so their order fixes
    /// the numbers; insert new ones only at the end.
    /// </summary>
    public enum NullPinPadCardInputType
    {
        /// <summary>
        /// The card was swiped through an NSP.
        /// </summary>
        Swiped,

        /// <summary>
        /// The card was swiped through a VAS.
        /// </summary>
        SwipedEncrypted,

        /// <summary>
        /// The card number was keyed on an NSP.
        /// </summary>
        Keyed,

        /// <summary>
        /// The card number was keyed on a VAS.
        /// </summary>
        KeyedEncrypted,

        /// <summary>
        /// Contactless MSD card data, encrypted.
        /// </summary>
        EncryptedContactlessMagneticStripeCardData,

        /// <summary>
        /// Contactless MSD card data.
        /// </summary>
        ContactlessMagneticStripeCardData,

        /// <summary>
        /// The card was inserted into the NSP.
        /// </summary>
        ContactIccCardData,

        /// <summary>
        /// The card was inserted into the VAS.
        /// </summary>
        EncryptedContactIccCardData,

        /// <summary>
        /// The card was read (swiped) through a VAS, as for a financial card read.
        /// </summary>
        Read,

        /// <summary>
        /// The card was inserted (contact chip).
        /// </summary>
        ContactIccCardEntry,

        /// <summary>
        /// The card was tapped (contactless chip).
        /// </summary>
        ContactlessIccCardEntry,

        /// <summary>
        /// The card was inserted (contact chip), with encrypted chip data.
        /// </summary>
        EncryptedContactIccCardEntry,
    }
}
