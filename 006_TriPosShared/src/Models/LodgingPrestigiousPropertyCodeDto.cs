/*
 * Prestigious property limits. The implicit values run from 0 to 3, but the code strings jump from
 * "1" to "210" and "211". So the value and the code agree only for the first two members.
 */
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    public enum LodgingPrestigiousPropertyCodeDto
    {
        [TriPosValue("0", Description = "Non-participant")]
        NonParticipant,

        [TriPosValue("1", Description = "500 dollars limit")]
        FiveHundredDollarLimit,

        [TriPosValue("210", Description = "1000 dollars limit")]
        OneThousandDollarLimit,

        [TriPosValue("211", Description = "1500 dollars limit")]
        OneThousandFiveHundredDollarLimit
    }
}
