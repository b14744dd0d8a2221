/*
 * Exception subtype created with or without a message, separate from the TriPosException hierarchy
 * and holding no other data.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    /// <summary>
    /// Class for StoredTransactions ExceedLimit Exception
    /// </summary>
    [Serializable]
    public class StoredTransactionsExceedLimitException : Exception
    {
        public StoredTransactionsExceedLimitException()
        {
        }

        public StoredTransactionsExceedLimitException(string message)
            : base(message)
        {
        }
    }
}
