using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Chip transaction where the magnetic stripe track 2 equivalent data is encrypted.
    /// </summary>
    public class EncryptedContactIccCardData : ContactIccCardData
    {
        /// <summary>
        /// Track 2 equivalent data encrypted.
        /// </summary>
        public string EncryptedData { get; set; }
        /// <summary>
        /// Key serial number for the TDES-DUKPT encryption key.
        /// </summary>
        public string EncryptedDataKsn { get; set; }
        /// <summary>
        /// Indicates what encryption was used to encrypt the card data. Leave empty, use TDES-DUKPT or AES-DUKPT.
        /// </summary>
        public EmvDataEncryption Encryption { get; set; }

        /// <summary>
        /// A masked value of the track 2 equivalent data. For ICC transactions these values are identical as the decrypted data is not displayed.
        /// </summary>
        public string MaskedTrack2Equivalent
        {
            // There is no setter; this always mirrors the base Track2Equivalent, so assign that
            // property instead.
            get
            {
                return Track2Equivalent;
            }
        }
    }
}
