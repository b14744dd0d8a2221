/*
 * Kinds of transaction, numbered by position from Unknown at 0 to EbtVoucher at 30, so Sale is 5
 * and Refund is 7. Inserting a member shifts every later number.
 */
using System;

namespace TriPos.Shared.Common
{
    public enum TransactionType
    {
        Unknown,
        CardRead,
        Authorization,
        Capture,
        IncrementalAuthorization,
        Sale,
        ForcePost,
        Refund,
        SaleAdjustment,
        RefundAdjustment,
        Reversal,
        PartialReversal,
        SystemReversal,
        CreateToken,
        CreatePaymetricTokenByTransId,
        CreatePaymetricToken,
        UpdateToken,
        DeleteToken,
        BinQuery,
        Echo,
        Activate,
        BalanceInquiry,
        Reload,
        Unload,
        BalanceTransfer,
        Close,
        AuthorizationCompletion,
        Report,
        Void,
        TransactionUpdate,
        EbtVoucher
    }
}
