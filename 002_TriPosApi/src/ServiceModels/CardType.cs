/*
 * Card category; the default zero is Unknown.
 */
namespace TriPos.Api.ServiceModels
{
    public enum CardType
    {
        Unknown = 0,
        Financial = 1,
        NonFinancial = 2
    }
}
