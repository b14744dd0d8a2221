/*
 * Derives straight from Exception and holds only a message.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    public class SocketNotIdentifiedException : Exception
    {
        public SocketNotIdentifiedException(string message) : base(message)
        {
        }
    }
}
