/*
 * Abstract base for the card-data shapes passed between components. It declares the derived types
 * to data contract serialization and gives each one a shared entry mode, PIN data and an
 * encryption check based on runtime type.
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
        public TransactionDataEntryModeDto EntryMode;
        
        /// <summary>
        /// For swiped cards returns if the card uses non EMV track 2 to calculate the PAN. False in all other cases.
        /// </summary>
        public virtual bool HasNonEmvTrack2Data()
        {
            return false;
        }
        public bool IsEncrypted
        {
            get
            {
                // Tests the runtime type, so subclasses of these four also report true, such as
                // EncryptedContactlessMagneticStripeCardData. The single | evaluates every test
                // but gives the same result as ||.
                return this is EncryptedSwipedCardData
                    | this is EncryptedKeyedCardData
                    | this is EncryptedContactIccCardData
                    | this is EncryptedContactlessIccCardData;
            }
        }
        public bool IsCardCreditCapable { get; set; }
        public string CardLogo { get; set; }
        public PinData CardPinData { get; set; }
    }
}
