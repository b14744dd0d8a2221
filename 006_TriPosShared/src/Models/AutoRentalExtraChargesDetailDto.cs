/*
 * Kinds of extra charge on an auto rental. Each member is tied to a two-digit, zero-padded code
 * string whose number equals the member's value, so Gasoline = 1 carries "01".
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum AutoRentalExtraChargesDetailDto
    {
        /// <summary>
        /// NoExtraCharge is 0, so an unset field reads as no extra charge.
        /// </summary>
        [TriPosValue("00", Description = "No extra charge")]
        NoExtraCharge = 0,

        [TriPosValue("01", Description = "Gasoline")]
        Gasoline = 1,

        [TriPosValue("02", Description = "Extra mileage")]
        ExtraMileage = 2,

        [TriPosValue("03", Description = "Late return")]
        LateReturn = 3,

        [TriPosValue("04", Description = "One way service fee")]
        OneWayServiceFee = 4,

        [TriPosValue("05", Description = "Parking or moving violation")]
        ParkingOrMovingViolation = 5
    }
}
