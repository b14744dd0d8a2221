/*
 * Same shape as the other lane exceptions: a public message constructor plus protected
 * parameterless and deserialization constructors over TriPosException.
 */
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [System.Serializable]
    public class LaneConfigurationNotFoundException : TriPosException
    {
        public LaneConfigurationNotFoundException(string message) : base(message)
        {
        }

        protected LaneConfigurationNotFoundException()
        {
        }

        protected LaneConfigurationNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
