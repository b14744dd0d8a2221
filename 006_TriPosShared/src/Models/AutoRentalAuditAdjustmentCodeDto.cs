/*
 * Auto rental audit adjustment codes. Through TriPosValue, each member is paired with a one-digit
 * code string and a description.
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum AutoRentalAuditAdjustmentCodeDto
    {
        [TriPosValue("0", Description = "No Adjustments")]
        NoAdjustments = 0,

        [TriPosValue("1", Description = "Multiple Adjustments")]
        MultipleAdjustments = 1,

        [TriPosValue("2", Description = "One Adjustment, cardmember notified")]
        OneAdjustmentCardmemberNotified = 2,

        /// <summary>
        /// The numeric value 3 matches the code string "3"; the value and code also agree for every
        /// other member here.
        /// </summary>
        [TriPosValue("3", Description = "One Adjustment, cardmember not notified")]
        OneAdjustmentCardmemberNotNotified = 3
    }
}
