/*
 * Lodging charge type, with Default as 0 and code "00". Restaurant and GiftShop carry two-digit
 * codes equal to their values.
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum LodgingChargeTypeDto
    {
        [TriPosValue("00", Description = "Default")]
        Default = 0,

        [TriPosValue("01", Description = "Restaurant")]
        Restaurant = 1,

        [TriPosValue("02", Description = "Gift shop")]
        GiftShop = 2
    }
}
