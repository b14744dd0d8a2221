/*
 * Whether an FSA card was used. NotApplicable carries the code "-1" but has the numeric value 0,
 * so for the first four members the code is one below the value.
 */
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    public enum FsaCardUsed
    {
        [TriPosValue("-1", Description = "N/A")]
        NotApplicable,

        [TriPosValue("0", Description = "No")]
        No,

        [TriPosValue("1", Description = "Yes")]
        Yes,

        [TriPosValue("2", Description = "Maybe")]
        Maybe,

        /// <summary>
        /// The remaining members carry no code string and continue from 4 up to 10.
        /// </summary>
        FsaCardNoBinEntry,
        FsaHealthcareCard,
        IndeterminateFsaCard,
        NoFsaCard,
        NonFsaHealthcareCard,
        NotUsed,
        Used,
    }
}
