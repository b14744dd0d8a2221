/*
 * Formats its message from a format string and arguments via the TriPosException base.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class PaymetricTokenCreateException : TriPosException
    {
        public PaymetricTokenCreateException(string format, params object[] args)
            : base(format, args)
        {

        }
    }
}
