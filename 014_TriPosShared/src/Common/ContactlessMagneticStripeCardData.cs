/*
 * A swiped card data type for contactless stripe reads. After the base constructor runs, EntryMode
 * is set to ContactlessMsd, and Tags carries any EMV tags.
 */
using TriPos.Shared.Models;
namespace TriPos.Shared.Common
{
    public class ContactlessMagneticStripeCardData : SwipedCardData
    {
        public ContactlessMagneticStripeCardData()
        {
            EntryMode = TransactionDataEntryModeDto.ContactlessMsd;
        }

        public TlvCollection Tags { get; set; }
    }
}
