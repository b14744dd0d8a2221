/*
 * Derives directly from Exception and carries only a message.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class UnableToObtainSignatureException : Exception
    {
        public UnableToObtainSignatureException(string message) : base(message)
        {
        }
    }
}
