using TriPos.Shared.Common;

namespace TriPos.Shared.Utilities
{
    /// <summary>
    /// Static class providing utility methods for working with market codes.
    /// </summary>
    public static class MarketCodeUtility
    {
        /// <summary>
        /// The terminal cat code is sent in the Terminal AB record for debit processing and should be
        /// sent according to the market code fo the merchant: 
        /// A = Auto Rental
        /// F = Food Restaurant
        /// H = Hotel / lodging
        /// T = Direct Marketing
        /// R = All Others (default)
        /// </summary>
        /// <param name="marketCode">Market code to convert to Terminal Cat Code.</param>
        /// <returns>String terminal cat code</returns>
        public static string GetTerminalCatCode(MarketCodeDto marketCode)
        {
            // Unlisted market codes, including any added later, fall back to "R".
            switch (marketCode)
            {
                case MarketCodeDto.HotelLodging:
                    return "H";
                case MarketCodeDto.AutoRental:
                    return "A";
                case MarketCodeDto.FoodRestaurant:
                    return "F";
                case MarketCodeDto.DirectMarketing:
                    return "T";
                default:
                    return "R";
            }
        }
    }
}
