namespace TriPos.Shared.Common
{
    /// <summary>
    /// Currency Codes
    /// </summary>
    public enum CurrencyCodeDto
    {
        /// <summary>
        /// No currency code
        /// </summary>
        None = 0,

        /// <summary>
        /// USD currency code
        /// </summary>
        Usd = 840,

        /// <summary>
        /// CAD currency code
        /// </summary>
        Cad = 124,

        /// <summary>
        /// EUR currency code
        /// </summary>
        Eur = 978
    }
}
