/*
 * Exception for deserialization failures that keeps a Messages list next to the base message. The
 * caller-attribute constructors store the given text and then append one location entry through
 * AddCallerInfo. Blank or empty input leaves the list empty and adds no location entry. The other
 * constructors only forward to Exception.
 */
using Welsavo.TriPos.Validation.Contracts.Logic;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TriPos.Shared.Logging;

namespace TriPos.Api.Exceptions
{
    public class DeserializationException : Exception
    {
        /// <summary>
        /// This initializer makes it a List&lt;string&gt;, which the cast in the list constructor
        /// relies on.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();

        public DeserializationException()
        {
        }

        public DeserializationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public DeserializationException(string message) : base(message)
        {
        }

        [ExcludeFromCodeCoverage]
        protected DeserializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Plain one-string calls resolve to the string constructor above, since it needs no
        /// optional arguments, so this overload runs only when caller details are supplied. A null
        /// or whitespace message returns before anything is recorded. message is never passed to
        /// base.
        /// </summary>
        public DeserializationException(string message,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            Messages.Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public DeserializationException(IList<string> messages,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0
        )
        {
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
                        nameof(DeserializationException),
                        callerFilePath,
                        callerName,
                        lineNumber));
        }
    }
}
