/*
 * Receipt kinds; Sale is 0, so an unset value means Sale.
 */
using System;

namespace TriPos.Shared.Common
{
    public enum ReceiptType
    {
        Sale,
        Refund,
        Void
    }
}
