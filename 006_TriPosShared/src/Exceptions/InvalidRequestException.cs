/*
 * TriPosException subtype built from a message; its protected constructors cover parameterless
 * creation and rebuilding from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class InvalidRequestException : TriPosException
    {
        public InvalidRequestException(string message)
            : base(message)
        {
        }

        protected InvalidRequestException()
        {
        }

        protected InvalidRequestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
