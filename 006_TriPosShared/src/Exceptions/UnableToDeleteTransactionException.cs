/*
 * Exception subtype that can be created with or without a message and carries nothing else.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class UnableToDeleteTransactionException : Exception
    {
        public UnableToDeleteTransactionException()
        {
        }
 
        public UnableToDeleteTransactionException(string message)
            : base(message)
        {
        }
    }
}
