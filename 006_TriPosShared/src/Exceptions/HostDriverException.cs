/*
 * TriPosException subtype carrying a message, with protected parameterless and SerializationInfo
 * constructors so serialization can recreate it.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class HostDriverException : TriPosException
    {
        public HostDriverException(string message)
            : base(message)
        {
        }

        protected HostDriverException()
        {
        }

        protected HostDriverException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
