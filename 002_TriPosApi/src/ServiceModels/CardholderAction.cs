/*
 * Cardholder response; Cancel and Timeout take the implicit values 1 and 2.
 */
namespace TriPos.Api.ServiceModels
{
    public enum CardholderAction
    {
        OK = 0,
        Cancel,
        Timeout
    }
}
