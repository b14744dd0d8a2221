/*
 * Format constructors run string.Format here and hand the finished text to TriPosException's
 * message constructors, so the text is formatted once. The plain message constructors take text
 * with braces untouched. Either form can be given an inner exception.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class StringFormatException : TriPosException
    {
        public StringFormatException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }

        public StringFormatException(Exception innerException, string format, params object[] stringValues)
            : base(innerException, string.Format(format, stringValues))
        {
        }

        public StringFormatException(string message)
            : base(message)
        {
        }

        public StringFormatException(string message, Exception innerException)
            : base(innerException, message)
        {
        }
    }
}
