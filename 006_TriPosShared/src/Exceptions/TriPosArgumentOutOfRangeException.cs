/*
 * TriPosException subtype, not a System.ArgumentOutOfRangeException, taking a message with an
 * optional inner exception, plus protected parameterless and deserialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class TriPosArgumentOutOfRangeException : TriPosException
    {
        public TriPosArgumentOutOfRangeException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Swaps the argument order to match the base's inner-first constructor.
        /// </summary>
        public TriPosArgumentOutOfRangeException(string message, Exception innerException)
            : base(innerException, message)
        {
        }

        protected TriPosArgumentOutOfRangeException()
        {
        }

        protected TriPosArgumentOutOfRangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
