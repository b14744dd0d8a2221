/*
 * Message-only TriPosException subtype; its protected constructors exist for parameterless
 * creation and for rebuilding from serialized state.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class PinPadDriverException : TriPosException
    {
        public PinPadDriverException(string message)
            : base(message)
        {
        }

        protected PinPadDriverException()
        {
        }

        protected PinPadDriverException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
