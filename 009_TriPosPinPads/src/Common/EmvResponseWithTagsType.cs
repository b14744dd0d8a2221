/*
 * Bit flags describing an EMV response with tags; each member is a distinct power of two from 1 to
 * 16, so several can be combined in one value.
 */
using System;
using System.ComponentModel;

namespace TriPos.PinPads.Common
{
    [Flags]
    public enum EmvResponseWithTagsType
    {
        [Description("TId received")]
        TIdReceived = 1,

        [Description("Authorization transaction")]
        AuthTransaction = 1 << 1,

        [Description("Transaction for reversal")]
        TransactionForReversal = 1 << 2,

        [Description("Return card data only")]
        ReturnCardDataOnly = 1 << 3,

        [Description("Void transaction request")]
        VoidTransactionRequest = 1 << 4
    }
}
