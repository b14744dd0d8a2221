/*
 * Internal exception type with only the four standard constructors, each passing straight to
 * Exception. Unlike its sibling exceptions, it keeps no Messages list or caller location.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Api.Exceptions
{
    [Serializable]
    class MethodNotAllowedException : Exception
    {
        public MethodNotAllowedException()
        {
        }

        public MethodNotAllowedException(string message) : base(message)
        {
        }

        public MethodNotAllowedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected MethodNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
