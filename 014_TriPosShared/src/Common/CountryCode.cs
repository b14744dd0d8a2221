/*
 * The explicit values are the ISO 3166-1 numeric country codes, 124 and 840.
 */
namespace TriPos.Shared.Common
{
    public enum CountryCode
    {
        Can = 124,
        Usa = 840
    }
}
