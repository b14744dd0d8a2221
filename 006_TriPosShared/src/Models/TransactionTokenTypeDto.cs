/*
 * Transaction token types: None is 0 and OmniToken is 2.
 */
using System;

namespace TriPos.Shared.Models
{
    [Flags]
    public enum TransactionTokenTypeDto
    {
        OmniToken = 2,

        None = 0,
    }
}
