/*
 * Card data typed in by hand: account number, expiration date, and a security code or the reason
 * it is absent. The constructor sets the entry mode to Keyed, and no field is validated.
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public class KeyedCardData : CardData
    {
        public string AccountNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string SecurityCode { get; set; }
        public SecurityCodeNotPresentReason SecurityCodeNotPresentReason { get; set; }

        public KeyedCardData()
        {
            EntryMode = TransactionDataEntryModeDto.Keyed;
        }
    }
}
