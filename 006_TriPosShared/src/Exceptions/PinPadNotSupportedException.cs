/*
 * Exception subtype, outside the TriPosException hierarchy, holding only a message.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class PinPadNotSupportedException : Exception
    {
        public PinPadNotSupportedException(string message) : base(message)
        {
        }
    }
}
