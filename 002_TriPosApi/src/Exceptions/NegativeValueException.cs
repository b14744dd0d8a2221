/*
 * Exception for a negative value that collects detail lines in a Messages list. The
 * caller-attribute constructors store the given text and append a location entry, but return early
 * on blank or empty input. Ordinary one-string calls bind to the plain string constructor, which
 * only sets the base message.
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
    public class NegativeValueException:TriPosException
    {
        /// <summary>
        /// A List&lt;string&gt; from this initializer, which is what the AddRange cast requires.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();


        public NegativeValueException()
        {
        }

        public NegativeValueException(string message) : base(message)
        {
        }


        public NegativeValueException(string message, Exception innerException) : base(message, innerException)
        {
        }

        [ExcludeFromCodeCoverage]
        protected NegativeValueException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }

        /// <summary>
        /// Used only when caller details are supplied explicitly, and it does not set the base
        /// Message.
        /// </summary>
        public NegativeValueException(string message,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Null or whitespace text records nothing.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            Messages.Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public NegativeValueException(IList<string> messages,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0
        )
        {
            // A null or empty list leaves Messages empty and adds no location.
            if (messages == null || !messages.Any())
            {
                return;
            }

            ((List<string>)Messages).AddRange(messages);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            Messages.Add(string.Format("{0}:at {1}:{2}:{3}",
                            nameof(NegativeValueException),
                            callerFilePath,
                            callerName,
                            lineNumber));
        }
    }
}
