/*
 * Exception for an invalid form type that collects detail text in a Messages sequence. The
 * caller-attribute constructors record the supplied message or messages and then a location entry
 * built by AddCallerInfo. A plain one-string call resolves to the simple string constructor and
 * leaves the sequence empty. The serialization and inner-exception constructors only forward to
 * the base.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TriPos.Shared.Exceptions;

namespace TriPos.Api.Exceptions
{
    [Serializable]
    public class InvalidFormTypeException : TriPosException
    {
        /// <summary>
        /// Every write casts to List&lt;string&gt;, so the value must stay the List&lt;string&gt;
        /// from this initializer.
        /// </summary>
        public IEnumerable<string> Messages { get; set; } = new List<string>();

        public InvalidFormTypeException(string message)
            : base(message)
        {
        }

        public InvalidFormTypeException()
        {
        }

        public InvalidFormTypeException(
            string message,
            Exception innerException
        ) : base(message, innerException)
        {
        }

        [ExcludeFromCodeCoverage]
        protected InvalidFormTypeException(SerializationInfo info,
                                       StreamingContext context)
        : base(info, context)
        { }

        /// <summary>
        /// Reached only when caller arguments are given explicitly. It stores message without a
        /// blank check and does not pass it to base.
        /// </summary>
        public InvalidFormTypeException(string message,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            ((List<string>)Messages).Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public InvalidFormTypeException(IEnumerable<string> messages,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            // Nothing is recorded, including the location, for a null or empty sequence.
            if (messages == null || !messages.Any())
            {
                return;
            }

            ((List<string>)Messages).AddRange(messages);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            ((List<string>)Messages).Add(string.Format("{0}:at {1}:{2}:{3}",
                            nameof(InvalidFormTypeException),
                            callerFilePath,
                            callerName,
                            lineNumber));
        }
    }
}
