/*
 * Carries a message up to TriPosException and passes serialized state through its protected
 * SerializationInfo constructor unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class LaneConfigurationException : TriPosException
    {
        public LaneConfigurationException(string message) : base(message)
        {
        }

        protected LaneConfigurationException()
        {
        }

        protected LaneConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
