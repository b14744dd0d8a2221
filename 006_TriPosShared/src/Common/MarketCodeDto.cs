namespace TriPos.Shared.Common
{
    /// <summary>
    /// The market the merchant works in. The first members share names and numbers with the API's
    /// MarketCode (converted by name); the number is sent to the host.
    /// </summary>
    public enum MarketCodeDto
    {
        Default,
        AutoRental,
        DirectMarketing,
        ECommerce,
        FoodRestaurant,
        HotelLodging,
        Petroleum,
        Retail,
        Qsr,
        Grocery,
        Healthcare,
        Lodging,
        Recurring,
        Restaurant
    }
}
