/*
 * Derives straight from Exception and holds only its message.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    public class PinPadNotFoundException : Exception
    {
        public PinPadNotFoundException(string message) : base(message)
        {
        }
    }
}
