/*
 * Turns a market code into the one-letter terminal category code.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Utilities
{
    public static class MarketCodeUtility
    {
        public static string GetTerminalCatCode(MarketCodeDto marketCode)
        {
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
                // Any value not listed above, including enum members added later, is treated as
                // "R".
                default:
                    return "R";
            }
        }
    }
}
