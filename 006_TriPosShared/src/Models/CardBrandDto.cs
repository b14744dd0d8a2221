namespace TriPos.Shared.Models
{
    /// <summary>
    /// The card brand (logo), numbered as the API's CardBrand. Names are the host's logo text in
    /// upper case.
    /// </summary>
    public enum CardBrandDto
    {
        VISA = 1,
        MASTERCARD = 2,
        AMEX = 3,
        DISCOVER = 4,
        DINERS = 5,
        STOREDVALUE = 6,
        OTHER = 7,
        JCB = 8,
        CARTEBLANCHE = 9,
        INTERAC = 10,
        WEX = 11
    }
}
