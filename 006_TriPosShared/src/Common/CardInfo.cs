/*
 * Card details from which the BIN and expiry parts are cut at fixed positions.
 */
namespace TriPos.Shared.Common
{
    public class CardInfo
    {
        public CardInfo()
        {
            CardHolderName = string.Empty;
        }

        public string AccountNumber { get; set; }


        /// <summary>
        /// Takes the first six characters; for example, "4111111111111111" gives "411111". A
        /// non-empty AccountNumber shorter than six characters throws ArgumentOutOfRangeException.
        /// </summary>
        public string BinValue => string.IsNullOrEmpty(AccountNumber)
            ? string.Empty
            : AccountNumber.Substring(0, 6);

        public string CardHolderName { get; set; }

        public string ExpirationDate { get; set; }

        /// <summary>
        /// ExpirationDate is read as YYMM, so "2512" gives month "12" and year "25". A non-empty
        /// value needs at least four characters.
        /// </summary>
        public string ExpirationMonth => string.IsNullOrEmpty(ExpirationDate)
            ? string.Empty
            : ExpirationDate.Substring(2, 2);

        public string ExpirationYear => string.IsNullOrEmpty(ExpirationDate)
            ? string.Empty
            : ExpirationDate.Substring(0, 2);
    }
}
