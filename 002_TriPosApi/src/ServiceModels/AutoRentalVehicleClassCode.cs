/*
 * Vehicle classes for auto rental, numbered 0 to 33 with no gaps; 0 is Unused and is the default.
 */
namespace TriPos.Api.ServiceModels
{
    public enum AutoRentalVehicleClassCode
    {
        Unused = 0,
        Mini = 1,
        Subcompact = 2,
        Economy = 3,
        Compact = 4,
        Midsize = 5,
        Intermediate = 6,
        Standard = 7,
        Fullsize = 8,
        Luxury = 9,
        Premium = 10,
        Minivan = 11,
        Van12Passenger = 12,
        MovingVan = 13,
        Van15Passenger = 14,
        CargoVan = 15,
        /// <summary>
        /// Every value is explicit, so adding a member in the middle of the list doesn't shift the
        /// numbers of the others.
        /// </summary>
        Truck12Foot = 16,
        Truck20Foot = 17,
        Truck24Foot = 18,
        Truck26Foot = 19,
        Moped = 20,
        Stretch = 21,
        Regular = 22,
        Unique = 23,
        Exotic = 24,
        TruckSmallMedium = 25,
        TruckLarge = 26,
        SUVSmall = 27,
        SUVMedium = 28,
        SUVLarge = 29,
        SUVExotic = 30,
        FourWheelDrive = 31,
        Special = 32,
        Miscellaneous = 33
    }
}
