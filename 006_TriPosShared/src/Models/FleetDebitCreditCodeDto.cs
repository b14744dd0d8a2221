/*
 * Says whether a fleet line item's extended amount is credit or debit, with NotSupported as 0. The
 * values 0 to 2 match their code strings.
 */
using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum FleetDebitCreditCodeDto
    {
        [TriPosValue("0", Description = "Not supported")]
        NotSupported,

        [TriPosValue("1", Description = "Extended item amount is credit")]
        ExtendedItemAmountIsCredit,

        [TriPosValue("2", Description = "Extended item amount is debit")]
        ExtendedItemAmountIsDebit
    }
}
