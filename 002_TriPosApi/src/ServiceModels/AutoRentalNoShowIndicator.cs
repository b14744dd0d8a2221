/*
 * No-show flag for an auto rental; zero means not applicable.
 */
namespace TriPos.Api.ServiceModels
{
    public enum AutoRentalNoShowIndicator
    {
        NotApplicable = 0,
        NoShow = 1
    }
}
