/*
 * Plain Exception subtype that can be created with or without a message.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class InvalidCardTypeForStoredTransaction : Exception
    {
        public InvalidCardTypeForStoredTransaction() { }
        public InvalidCardTypeForStoredTransaction(string message) : base(message) { }
    }
}
