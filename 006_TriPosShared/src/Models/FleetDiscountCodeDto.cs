/*
 * Says whether a fleet item amount is discounted, with NotSupported as 0. Each value from 0 to 2
 * matches its one-digit code string.
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum FleetDiscountCodeDto
    {
        [TriPosValue("0", Description = "Not supported")]
        NotSupported,

        [TriPosValue("1", Description = "Amount is discounted")]
        AmountIsDiscounted,

        [TriPosValue("2", Description = "Amount is not discounted")]
        AmountIsNotDiscounted
    }
}
