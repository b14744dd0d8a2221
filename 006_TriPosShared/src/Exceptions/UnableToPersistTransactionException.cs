/*
 * Plain Exception subtype that may be created bare or with a message.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class UnableToPersistTransactionException : Exception
    {
        public UnableToPersistTransactionException()
        {
        }
 
        public UnableToPersistTransactionException(string message)
            : base(message)
        {
        }
    }
}
