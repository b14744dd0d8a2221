/*
 * Unit for auto rental distance; zero is Unused, the enum's default.
 */
namespace TriPos.Api.ServiceModels
{
    public enum AutoRentalDistanceUnit
    {
        Unused = 0,
        Miles = 1,
        Kilometers = 2
    }
}
