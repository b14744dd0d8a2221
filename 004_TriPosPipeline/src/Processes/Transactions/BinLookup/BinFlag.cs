/*
 * Bit flags for BIN entries. Each member is a distinct power of two, so members combine with | and
 * are tested with &; for example, DebitCard | CheckCard gives 0x3.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TriPos.Pipeline.Processes.Transactions.BinLookup
{
    [Flags]
    public enum BinFlag
    {
        None = 0x0000000, // 0
        DebitCard = 0x00000001,
        CheckCard = 0x00000002,
        CreditCard = 0x00000004,
        CommercialCard = 0x00000008,
        GiftCard = 0x00000010,
        FleetCard = 0x00000020,
        PrepaidCard = 0x00000040,
        HsaFsaAccount = 0x00000080,
        PinlessBillPay = 0x00000100,
        Ebt = 0x00000200,
        WicBin = 0x00000400,
        /// <summary>
        /// This is the highest bit in use, so a new member needs 0x1000 or above to stay distinct.
        /// </summary>
        InternationalBin = 0x00000800,
    }
}
