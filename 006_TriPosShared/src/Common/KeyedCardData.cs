using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// A class for keyed card data.
    /// </summary>
    public class KeyedCardData : CardData
    {
        /// <summary />
        public KeyedCardData()
        {
            // Entry mode is preset to Keyed so every instance reports keyed entry without the
            // caller setting it.
            this.EntryMode = TransactionDataEntryModeDto.Keyed;
        }

        /// <summary>
        /// The account number.
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// The card expiration date.
        /// </summary>
        public string ExpirationDate { get; set; }

        /// <summary>
        /// The security code of the magnetic stripe if present.
        /// </summary>
        public string SecurityCode { get; set; }

        /// <summary>
        /// The reason the security code can't be obtained if <see cref="SecurityCode"/> is <see
        /// langword="null" />.
        /// </summary>
        public SecurityCodeNotPresentReason SecurityCodeNotPresentReason { get; set; }
    }
}
