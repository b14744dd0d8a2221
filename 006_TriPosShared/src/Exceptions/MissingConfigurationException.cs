/*
 * Adds no data of its own, so deserialization through the protected constructor restores only what
 * TriPosException and Exception stored.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class MissingConfigurationException : TriPosException
    {
        public MissingConfigurationException(string message)
            : base(message)
        { }

        protected MissingConfigurationException()
        {
        }

        protected MissingConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
