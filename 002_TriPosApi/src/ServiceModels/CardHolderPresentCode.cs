/*
 * Whether and how a cardholder was present; 0 is Default.
 */
namespace TriPos.Api.ServiceModels
{
    public enum CardHolderPresentCode
    {
        Default = 0,
        Unknown = 1,
        Present = 2,
        NotPresent = 3,
        MailOrder = 4,
        PhoneOrder = 5,
        StandingAuth = 6,
        ECommerce = 7        
    }
}
