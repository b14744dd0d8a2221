/*
 * AVS entry conditions; Never gets the implicit value 1, and Keyed is set to 2.
 */
namespace TriPos.Api.ServiceModels
{
    public enum CreditAvsEntryConditionTypes
    {
        Always = 0,
        Never,
        Keyed = 2,
    }
}
