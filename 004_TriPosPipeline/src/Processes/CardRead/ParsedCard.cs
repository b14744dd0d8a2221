/*
 * Holds an account number and expiration date and derives masked display values from them. The
 * getters are virtual and both masked values go through them, so a subclass that overrides the
 * getters changes the masked output as well.
 */
namespace TriPos.Pipeline.Processes.CardRead
{
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Logging;

    public class ParsedCard
    {
        private readonly string accountNumber;
        private readonly string expirationDate;

        /// <summary>
        /// Leaves both fields null, so the getters return null unless overridden.
        /// </summary>
        public ParsedCard()
        {
        }

        public ParsedCard(string accountNumber, string expirationDate)
        {
            this.accountNumber = accountNumber;
            this.expirationDate = expirationDate;
        }

        public virtual string GetAccountNumber()
        {
            return this.accountNumber;
        }

        public virtual string GetExpiration()
        {
            return this.expirationDate;
        }

        public string GetMaskedAccountNumber()
        {
            return this.GetAccountNumber().Mask(0, 4);
        }

        /// <summary>
        /// Takes the first six characters, e.g. "4111111111111111" gives "411111"; a blank number
        /// gives an empty string, while a non-blank one shorter than six throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string GetMaskedBinNumber()
        {
            if (!string.IsNullOrWhiteSpace(this.GetAccountNumber()))
            {
                return this.GetAccountNumber().Substring(0, 6);
            }

            return string.Empty;
        }
    }
}
