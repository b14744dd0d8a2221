/*
 * Card entry methods with explicit numbers 0 to 5; Unknown is the unset value.
 */
namespace TriPos.Api.ServiceModels
{
    public enum TransactionDataEntryMode
    {
        Unknown = 0,
        Swiped = 1,
        Keyed = 2,
        ContactIcc = 3,
        ContactlessIcc = 4,
        ContactlessMsd = 5
    }
}
