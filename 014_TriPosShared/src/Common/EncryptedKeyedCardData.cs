using ModelsSvcDTO = TriPos.Shared.Models;
namespace TriPos.Shared.Common
{
    /// <summary>
    /// Derives from KeyedCardData, so type checks for KeyedCardData match it too, and
    /// CardData.IsEncrypted reports true.
    /// </summary>
    public class EncryptedKeyedCardData : KeyedCardData
    {
        /// <summary>
        /// Card data encrypted using either 3DES-DUKPT or AES-DUKPT.
        /// </summary>
        public string EncryptedData { get; set; }
        /// <summary>
        /// Key serial number for the 3DES-DUKPT or AES-DUKPT encryption key.
        /// </summary>
        public string EncryptedDataKsn { get; set; }
        /// <summary>
        /// Indicates what encryption was used to encrypt the card data.
        /// </summary>
        public CardDataEncryption Encryption { get; set; }
        /// <summary>
        /// User displayable account number for the card.
        /// </summary>
        public string MaskedAccountNumber { get; set; }
    }
}
