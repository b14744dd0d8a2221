/*
 * Lodging extra charge kinds, from NotUsed at 0 to Laundry at 7. Each has a two-digit code string
 * equal to its value, so MiniBar = 4 carries "04".
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum LodgingExtraChargesDetailDto
    {
        [TriPosValue("00", Description = "Not used")]
        NotUsed = 0,

        /// <summary>
        /// Reserved holds "01", which puts Restaurant and GiftShop at 2 and 3 here. In
        /// LodgingChargeTypeDto they are at 1 and 2.
        /// </summary>
        [TriPosValue("01", Description = "Reserved")]
        Reserved = 1,

        [TriPosValue("02", Description = "Restaurant")]
        Restaurant = 2,

        [TriPosValue("03", Description = "Gift shop")]
        GiftShop = 3,

        [TriPosValue("04", Description = "Mini bar")]
        MiniBar = 4,

        [TriPosValue("05", Description = "Telephone")]
        Telephone = 5,

        [TriPosValue("06", Description = "Other")]
        Other = 6,

        [TriPosValue("07", Description = "Laundry")]
        Laundry = 7
    }
}
