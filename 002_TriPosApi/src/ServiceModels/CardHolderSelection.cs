/*
 * A cardholder's yes or no answer, with Unknown as the default zero.
 */
namespace TriPos.Api.ServiceModels
{
    public enum CardHolderSelection
    {
        Unknown = 0,
        No = 1,
        Yes = 2
    }
}
