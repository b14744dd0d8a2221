/*
 * Holds card details as plain strings and derives the BIN and the expiration year and month from
 * them by fixed character positions.
 */
using ModelsSvcDTO = TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Contains specific card data.
    /// </summary>
    public class CardInfo
    {
        /// <summary>
        /// Cardholder's account number
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// Bank Identification Number - First 6 digits of the account number.
        /// </summary>
        public string BinValue
        {
            get
            {
                if (!string.IsNullOrEmpty(this.AccountNumber))
                {
                    // Takes the first six characters. An account number shorter than six
                    // characters makes Substring throw ArgumentOutOfRangeException rather than
                    // return a partial BIN.
                    return this.AccountNumber.Substring(0, 6);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Cardholder's name
        /// </summary>
        public string CardHolderName { get; set; }

        /// <summary>
        /// Card's expiration date
        /// </summary>
        public string ExpirationDate { get; set; }

        public string ExpirationMonth
        {
            get
            {
                if (!string.IsNullOrEmpty(this.ExpirationDate))
                {
                    // Reads characters 2 and 3, so ExpirationDate is read as year then month:
                    // "ABCD" gives month "CD". Fewer than four characters throws.
                    return this.ExpirationDate.Substring(2, 2);
                }
                else
                {
                    return string.Empty;
                }

            }
        }

        public string ExpirationYear
        {
            get
            {
                if (!string.IsNullOrEmpty(this.ExpirationDate))
                {
                    // Reads the first two characters, so "ABCD" gives year "AB"; a one-character
                    // value throws.
                    return this.ExpirationDate.Substring(0, 2);
                }
                else
                {
                    return string.Empty;
                }

            }
        }

        public CardInfo()
        {
            // Only the name starts non-null; AccountNumber and ExpirationDate start null, which
            // the getters above treat as empty.
            CardHolderName = string.Empty;
        }
    }
}
