/*
 * Base exception for many types in this namespace. Its format constructors run string.Format,
 * which throws FormatException if the placeholders don't fit the arguments. A call with only a
 * string binds to the message constructor instead, so plain text with braces passes through.
 * Inner-exception overloads put the inner exception first, and the protected serialization
 * constructor is what subclasses chain to when deserialized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace TriPos.Shared.Exceptions
{
    /// <summary>
    /// Base TriPosException
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "After building this code, there are CA rules that won't let us build if we do what you ask :/")]
    [SuppressMessage("Microsoft.Usage", "CA2237:MarkISerializableTypesWithSerializable", Justification = "Added serilization method after CA Errors")]
    public class TriPosException : Exception
    {
        #region Constructors

        public TriPosException(string message)
            : base(message)
        { }

        public TriPosException(Exception innerException, string message)
            : base(message, innerException) { }

        public TriPosException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }

        public TriPosException(Exception innerException, string format, params object[] stringValues)
            : base(string.Format(format, stringValues), innerException)
        {
        }

        protected TriPosException()
        { }

        protected TriPosException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion


    }
}
