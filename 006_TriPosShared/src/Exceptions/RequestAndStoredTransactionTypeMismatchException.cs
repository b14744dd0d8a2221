/*
 * Plain Exception subtype created with or without a message; it holds no other data.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class RequestAndStoredTransactionTypeMismatchException : Exception
    {
        public RequestAndStoredTransactionTypeMismatchException()
        {
        }

        public RequestAndStoredTransactionTypeMismatchException(string message)
            : base(message)
        {
        }
    }
}
