/*
 * Vehicle class codes for auto rental data, running from Unused at 0 to Miscellaneous at 33. Each
 * member carries a description and a two-digit, zero-padded code string equal to its numeric
 * value. So Mini = 1 maps to "01" and Premium = 10 maps to "10".
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum AutoRentalVehicleClassCodeDto
    {
        /// <summary>
        /// Unused, at 0, is the enum's default value. The nullable VehicleClassCode in
        /// IAutoRentalDto can also hold no class at all.
        /// </summary>
        [TriPosValue("00", Description = "Unused")]
        Unused = 0,

        [TriPosValue("01", Description = "Mini")]
        Mini = 1,

        [TriPosValue("02", Description = "Subcompact")]
        Subcompact = 2,

        [TriPosValue("03", Description = "Economy")]
        Economy = 3,

        [TriPosValue("04", Description = "Compact")]
        Compact = 4,

        [TriPosValue("05", Description = "Midsize")]
        Midsize = 5,

        [TriPosValue("06", Description = "Intermediate")]
        Intermediate = 6,

        [TriPosValue("07", Description = "Standard")]
        Standard = 7,

        [TriPosValue("08", Description = "Fullsize")]
        Fullsize = 8,

        [TriPosValue("09", Description = "Luxury")]
        Luxury = 9,

        [TriPosValue("10", Description = "Premium")]
        Premium = 10,

        [TriPosValue("11", Description = "Minivan")]
        Minivan = 11,

        /// <summary>
        /// Member names put the size after the kind, so Van12Passenger carries the description "12
        /// Passenger Van" and the code "12". The code follows the numeric order, not the name.
        /// </summary>
        [TriPosValue("12", Description = "12 Passenger Van")]
        Van12Passenger = 12,

        [TriPosValue("13", Description = "Moving Van")]
        MovingVan = 13,

        [TriPosValue("14", Description = "15 Passenger Van")]
        Van15Passenger = 14,

        [TriPosValue("15", Description = "Cargo Van")]
        CargoVan = 15,

        [TriPosValue("16", Description = "12 Foot Truck")]
        Truck12Foot = 16,

        [TriPosValue("17", Description = "20 Foot Truck")]
        Truck20Foot = 17,

        [TriPosValue("18", Description = "24 Foot Truck")]
        Truck24Foot = 18,

        [TriPosValue("19", Description = "26 Foot Truck")]
        Truck26Foot = 19,

        [TriPosValue("20", Description = "Moped")]
        Moped = 20,

        [TriPosValue("21", Description = "Stretch")]
        Stretch = 21,

        [TriPosValue("22", Description = "Regular")]
        Regular = 22,

        [TriPosValue("23", Description = "Unique")]
        Unique = 23,

        [TriPosValue("24", Description = "Exotic")]
        Exotic = 24,

        /// <summary>
        /// The doubled backslash in the literal gives a single backslash in the description text:
        /// "Small\medium".
        /// </summary>
        [TriPosValue("25", Description = "2 or 4 Door Small\\medium Truck")]
        TruckSmallMedium = 25,

        [TriPosValue("26", Description = "2 or 4 Door Large Truck")]
        TruckLarge = 26,

        [TriPosValue("27", Description = "Small SUV")]
        SUVSmall = 27,

        [TriPosValue("28", Description = "Medium SUV")]
        SUVMedium = 28,

        [TriPosValue("29", Description = "Large SUV")]
        SUVLarge = 29,

        [TriPosValue("30", Description = "Exotic SUV")]
        SUVExotic = 30,

        [TriPosValue("31", Description = "Four Wheel Drive")]
        FourWheelDrive = 31,

        [TriPosValue("32", Description = "Special")]
        Special = 32,

        /// <summary>
        /// Miscellaneous, at 33, is the highest value and the highest code in the set.
        /// </summary>
        [TriPosValue("33", Description = "Miscellaneous")]
        Miscellaneous = 33
    }
}
