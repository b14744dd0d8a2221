/*
 * Says whether a fleet item amount includes tax, with NotSupported as 0. The implicit values 0, 1
 * and 2 match the code strings "0", "1" and "2".
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum FleetNetGrossCodeDto
    {
        [TriPosValue("0", Description = "Not supported")]
        NotSupported,

        [TriPosValue("1", Description = "Item amount includes tax amount")]
        ItemAmountIncludesTaxAmount,

        [TriPosValue("2", Description = "Item amount does not include tax amount")]
        ItemAmountDoesNotIncludeTaxAmount
    }
}
