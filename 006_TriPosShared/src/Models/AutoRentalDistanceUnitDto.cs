/*
 * Distance unit for an auto rental, each member tied to a one-digit code string. Unused is 0, the
 * enum's default value.
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum AutoRentalDistanceUnitDto
    {
        [TriPosValue("0", Description = "Unused")]
        Unused = 0,

        [TriPosValue("1", Description = "Miles")]
        Miles = 1,

        [TriPosValue("2", Description = "Kilometers")]
        Kilometers = 2
    }
}
