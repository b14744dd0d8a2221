/*
 * Marks an auto rental as a no show, code "1", or as not applicable, code "0", which is also the
 * default value.
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum AutoRentalNoShowIndicatorDto
    {
        [TriPosValue("0", Description = "Not Applicable")]
        NotApplicable = 0,

        [TriPosValue("1", Description = "No Show")]
        NoShow = 1
    }
}
