/*
 * Exception for an invalid application id, carrying a Messages sequence of details. Its
 * caller-attribute constructor is the only single-string overload, so a plain new call sets the
 * base Message, stores the text, and appends a location line. The list constructor copies the
 * given messages before adding the location. The remaining constructors just forward to the base
 * type.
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
    public class InvalidApplicationIdException : TriPosException
    {
        /// <summary>
        /// Writes cast this to List&lt;string&gt;, so it must remain the List&lt;string&gt; created
        /// here.
        /// </summary>
        public IEnumerable<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// No blank check: a null or empty message is stored as is, followed by the location line.
        /// </summary>
        public InvalidApplicationIdException(string message,
                [CallerFilePath] string callerFilePath = "",
                [CallerMemberName] string callerName = "",
                [CallerLineNumber] int lineNumber = 0)
            : base(message)
        {
            ((List<string>)Messages).Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public InvalidApplicationIdException()
        {
        }

        public InvalidApplicationIdException(
            string message,
            Exception innerException
        ) : base(message, innerException)
        {
        }

        [ExcludeFromCodeCoverage]
        protected InvalidApplicationIdException(SerializationInfo info,
                                       StreamingContext context)
        : base(info, context)
        {
        }
        /// <summary>
        /// A sequence constructor that leaves the base Message at its default.
        /// </summary>
        public InvalidApplicationIdException(IEnumerable<string> messages,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            // A null or empty sequence returns with nothing recorded.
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
                            nameof(InvalidApplicationIdException),
                            callerFilePath,
                            callerName,
                            lineNumber));
        }
    }
}
