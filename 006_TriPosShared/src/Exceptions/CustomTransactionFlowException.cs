/*
 * TriPosException subtype with a message constructor and a message-plus-inner constructor that
 * reorders its arguments into the base's inner-first form. Protected parameterless and
 * serialization constructors complete it; the latter lets it be rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    /// <summary>
    /// Indicates an exception during custom tranaction flow communcation
    /// </summary>
    [Serializable]
    public class CustomTransactionFlowException : TriPosException 
    {
        public CustomTransactionFlowException(string message)
            : base(message)
        {
        }

        public CustomTransactionFlowException(string message, Exception innerException)
            : base(innerException, message)
        {
        }

        protected CustomTransactionFlowException()
        {
        }

        protected CustomTransactionFlowException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
