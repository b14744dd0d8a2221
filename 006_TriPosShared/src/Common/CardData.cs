/*
 * Abstract base for card data of all entry kinds. It holds the entry mode, PIN data, language and
 * fleet indicators that every card read shares. The KnownType attributes let the data contract
 * serializer handle the six listed subclasses wherever the declared type is CardData.
 */
using TriPos.Shared.Models;
using System.Runtime.Serialization;

namespace TriPos.Shared.Common
{
    [KnownType(typeof(EncryptedKeyedCardData))]
    [KnownType(typeof(EncryptedContactlessIccCardData))]
    [KnownType(typeof(EncryptedContactIccCardData))]
    [KnownType(typeof(EncryptedSwipedCardData))]
    [KnownType(typeof(SwipedCardData))]
    [KnownType(typeof(KeyedCardData))]
    public abstract class CardData : CloneShallowBase<CardData>
    {
        /// <summary>
        /// A public field, not a property. Subclasses set it in their constructors;
        /// ContactIccCardData, for example, sets ContactIcc.
        /// </summary>
        public TransactionDataEntryModeDto EntryMode;

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool HasNonEmvTrack2Data()
        {
            return false;
        }

        /// <summary>
        /// Decided purely by runtime type against the four encrypted classes, so a subclass of any
        /// of them also counts. A new encrypted card type must be added to this list to be reported
        /// as encrypted.
        /// </summary>
        public bool IsEncrypted
        {
            get
            {
                return this is EncryptedSwipedCardData ||
                       this is EncryptedKeyedCardData ||
                       this is EncryptedContactIccCardData ||
                       this is EncryptedContactlessIccCardData;
            }
        }

        public bool IsCardCreditCapable { get; set; }

        public string CardLogo { get; set; }

        public PinData CardPinData { get; set; }

        public LanguageCode Language { get; set; }

        public bool IsEmvAuthorizationConfirmationResponse { get; set; }

        public string FleetServiceIndicator { get; set; }

        public string FleetTechnologyIndicator { get; set; }
    }
}
