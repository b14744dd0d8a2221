using System.ComponentModel.DataAnnotations;
using ModelsSvcDTO = TriPos.Shared.Models;
namespace TriPos.Shared.Common
{
    /// <summary>
    /// This is also the base of EncryptedContactlessMagneticStripeCardData, which inherits these
    /// tracks and the override below.
    /// </summary>
    public class EncryptedSwipedCardData : SwipedCardData
    {
        /// <summary>
        /// Track 1 data is encrypted using either 3 DES-DUKPT or AES-DUKPT.
        /// </summary>
        public string EncryptedTrack1 { get; set; }
        /// <summary>
        /// The Key serial number for the 3DES-DUKPT or AES-DUKPT encryption key used to encrypt track 1.
        /// </summary>
        public string EncryptedTrack1Ksn { get; set; }
        /// <summary>
        /// Track 2 data is encrypted using either 3 DES-DUKPT or AES-DUKPT.
        /// </summary>
        public string EncryptedTrack2 { get; set; }
        /// <summary>
        /// The Key serial number for the 3DES-DUKPT or AES-DUKPT encryption key used to encrypt track 2.
        /// </summary>
        public string EncryptedTrack2Ksn { get; set; }
        public CardDataEncryption Encryption { get; set; }
        public string MaskedTrack1 { get; set; }
        public string MaskedTrack2 { get; set; }
        public string MaskedTrack3 { get; set; }

        /// <summary>
        /// Indicates if the card is using non EMV track 2, which is the case whenever encrypted track 2 data is present.
        /// </summary>
        public override bool HasNonEmvTrack2Data()
        {
            // A whitespace-only EncryptedTrack2 counts as absent; the other tracks play no part.
            return (string.IsNullOrWhiteSpace(this.EncryptedTrack2) == false);
        }
    }
}
