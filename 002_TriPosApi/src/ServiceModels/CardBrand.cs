/*
 * Card brands numbered 1 to 11; no member is 0, so default(CardBrand) has no name.
 */
namespace TriPos.Api.ServiceModels
{
    public enum CardBrand
    {
        Visa = 1,
        MasterCard = 2,
        Amex = 3,
        Discover = 4,
        Diners = 5,
        StoredValue = 6,
        Other = 7,
        JCB = 8,
        CarteBlanche = 9,
        Interac = 10,
        WEX = 11,        
    }
}
