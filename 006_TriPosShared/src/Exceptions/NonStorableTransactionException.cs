/*
 * TriPosException subtype holding just a message; the protected SerializationInfo constructor
 * defers entirely to the base when the exception is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class NonStorableTransactionException : TriPosException
    {
        public NonStorableTransactionException(string message)
            : base(message)
        {
        }

        protected NonStorableTransactionException()
        {
        }

        protected NonStorableTransactionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
