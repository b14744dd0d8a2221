using Newtonsoft.Json;
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// This class contains encrypted track data captured from a swiped payment card.
    /// </summary>
    public class EncryptedSwipedCardData : SwipedCardData
    {
        /// <summary>
        /// Gets the flag that determines if there is non-EMV track2 data available. 
        /// Non-EMV encrypted track2 data will require different processing.
        /// </summary>
        /// <returns></returns>
        public override bool HasNonEmvTrack2Data() => !string.IsNullOrWhiteSpace(EncryptedTrack2);

        /// <summary>
		/// Gets or sets the encrypted track 1 data.
		/// </summary>
		public string EncryptedTrack1 { get; set; }
        /// <summary>
        /// Gets or sets the key serial number of the track 1 <see cref="EncryptedTrack1"/> data.
        /// </summary>
        public string EncryptedTrack1Ksn { get; set; }
        /// <summary>
		/// Gets or sets the encrypted track 2 data.
		/// </summary>
		public string EncryptedTrack2 { get; set; }
        /// <summary>
        /// Gets or sets the key serial number of the track 2 <see cref="EncryptedTrack2"/> data.
        /// </summary>
        public string EncryptedTrack2Ksn { get; set; }
        /// <summary>
        /// Gets or sets the encryption used on the track data.
        /// </summary>
        public CardDataEncryption Encryption { get; set; }
        /// <summary>
        /// Gets or sets the masked version of <see cref="SwipedCardData.Track1">Track1</see>.
        /// </summary>
        /// <remarks>
        /// The masked <b>Track1</b> reveals only the first six and last four digits of the account number, while
        /// the masked <b>Track2</b> reveals only the first six digits of the account number. Clients should only display
        /// these nonsensitive reveals.
        /// </remarks>
        public string MaskedTrack1 { get; set; }
        /// <summary>
        /// Gets or sets the masked version of <see cref="SwipedCardData.Track2">Track2</see>.
        /// </summary>
        /// <remarks>
        /// The masked <b>Track1</b> reveals only the first six and last four digits of the account number, while
        /// the masked <b>Track2</b> reveals only the first six digits of the account number. Clients should only display
        /// these nonsensitive reveals.
        /// </remarks>
        public string MaskedTrack2 { get; set; }
        /// <summary>
        /// Gets or sets the masked version of <see cref="SwipedCardData.Track3">Track3</see>.
        /// </summary>
        /// <remarks>
        /// The masked <b>Track1</b> reveals only the first six and last four digits of the account number, while
        /// the masked <b>Track2</b> reveals only the first six digits of the account number. Clients should only display
        /// these nonsensitive reveals.
        /// </remarks>
        public string MaskedTrack3 { get; set; }
    }
}
