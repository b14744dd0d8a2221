/*
 * Exception-derived type whose format constructors run string.Format before passing the text on,
 * optionally with an inner exception. A lone string binds to the message constructor, so braces in
 * plain text are left alone. The protected serialization constructor supports rebuilding from
 * serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class EmvConfigurationException : Exception
    {
        public EmvConfigurationException(string message)
            : base(message)
        {

        }
        public EmvConfigurationException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }

        public EmvConfigurationException(Exception innerException, string format, params object[] stringValues)
            : base(string.Format(format, stringValues), innerException)
        {
        }
        protected EmvConfigurationException()
        {
        }

        protected EmvConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


    }
}
