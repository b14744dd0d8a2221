/*
 * Builds its message by formatting the given arguments into the format string through
 * TriPosException.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class PaymentAccountNotFoundException : TriPosException
    {
        public PaymentAccountNotFoundException(string format, params object[] args)
            : base(format, args)
        {

        }
    }
}
