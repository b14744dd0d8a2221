/*
 * Message-only TriPosException subtype, with protected constructors for parameterless creation and
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class LaneException : TriPosException
    {
        public LaneException(string message) : base(message) { }

        protected LaneException()
        { }

        protected LaneException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
