/*
 * The values follow ISO 4217 numeric currency codes. None is zero and is the default.
 */
namespace TriPos.Shared.Common
{
    public enum CurrencyCodeDto
    {
        None = 0,
        Usd = 840,
        Cad = 124,
        Eur = 978,
    }
}
