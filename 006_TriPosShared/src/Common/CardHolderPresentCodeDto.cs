using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TriPos.Shared.Common
{
    /// <summary>
    /// Cardholder present code.
    /// </summary>
    public enum CardHolderPresentCodeDto
    {
        //     Not specified
        Default = 0,
        //     Unknown
        Unknown = 1,
        //     Present - ICH was present during transaction
        Present = 2,
        //     Not Present - ICH not present during transaction - General/unspecified
        NotPresent = 3,
        //     Mail Order - Mail/facsimile transaction
        MailOrder = 4,
        //     Phone Order - Telephone/Electronic Ordering from home using a personal computer
        PhoneOrder = 5,
        //     Standing Auth - Standing Order/recurring transaction
        StandingAuth = 6,
        // ECommerce
        ECommerce = 7
    }
}
