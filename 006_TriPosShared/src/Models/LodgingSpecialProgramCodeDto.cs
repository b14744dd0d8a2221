/*
 * Lodging special program codes, from Default at 0 to AdvanceDeposit at 3. Each value equals its
 * one-digit code string.
 */
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    public enum LodgingSpecialProgramCodeDto
    {
        [TriPosValue("0", Description = "Default")]
        Default,

        [TriPosValue("1", Description = "Sale")]
        Sale,

        [TriPosValue("2", Description = "No show")]
        NoShow,

        [TriPosValue("3", Description ="Advance deposit")]
        AdvanceDeposit
    }
}
