/*
 * Merchant market segments; Default is 0, the value of an unset field.
 */
namespace TriPos.Api.ServiceModels
{
    public enum MarketCode
    {
        Default,
        AutoRental,
        DirectMarketing,
        ECommerce,
        FoodRestaurant,
        HotelLodging,
        Petroleum,
        Retail,
        Qsr
    }
}
