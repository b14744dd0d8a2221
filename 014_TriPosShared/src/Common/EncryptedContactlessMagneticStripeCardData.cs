/*
 * Encrypted track data from a contactless magnetic-stripe read. The constructor fixes EntryMode to
 * ContactlessMsd, and the inherited type makes IsEncrypted true.
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public class EncryptedContactlessMagneticStripeCardData : EncryptedSwipedCardData
    {
        /// <summary>
        /// Supplemental transaction data from the reader.
        /// </summary>
        public TlvCollection Tags { get; set; }

        public EncryptedContactlessMagneticStripeCardData()
        {
            this.EntryMode = TransactionDataEntryModeDto.ContactlessMsd;
        }
    }
}
