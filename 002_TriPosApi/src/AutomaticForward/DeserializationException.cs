/*
 * Defines an internal Exception subclass whose only constructor passes the message to the base
 * Exception.
 */
using System;

namespace TriPos.Api.AutomaticForward
{
    class DeserializationException : Exception
    {
        public DeserializationException(string s) : base(s)
        {}

    }
}
