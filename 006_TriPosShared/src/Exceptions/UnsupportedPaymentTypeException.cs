/*
 * Exception subtype offering a parameterless and a message constructor and no other state.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class UnsupportedPaymentTypeException : Exception
    {
        public UnsupportedPaymentTypeException()
        {
        }

        public UnsupportedPaymentTypeException(string message)
            : base(message)
        {
        }
    }
}
