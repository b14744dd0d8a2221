/*
 * Exception for an invalid transaction type that keeps detail lines in a Messages list. The
 * caller-attribute constructors store the given text and append a location line, but skip both
 * when the input is blank or empty. The location format here has spaces around its separators,
 * unlike the sibling exception types. The plain constructors only forward to Exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace TriPos.Api.Exceptions
{
    public class InvalidTransactionTypeException:Exception
    {
        /// <summary>
        /// Created as a List&lt;string&gt;, which the AddRange cast relies on.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();


        public InvalidTransactionTypeException()
        {
        }

        public InvalidTransactionTypeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public InvalidTransactionTypeException(string message) : base(message)
        {
        }

        [ExcludeFromCodeCoverage]
        protected InvalidTransactionTypeException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }

        /// <summary>
        /// Runs only when caller details are passed, because single-string calls prefer the plain
        /// string constructor. The base Message keeps its default here.
        /// </summary>
        public InvalidTransactionTypeException(string message,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Null or whitespace input returns with Messages empty.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            Messages.Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public InvalidTransactionTypeException(IList<string> messages,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0
        )
        {
            // An empty or null list returns before any entry or location is added.
            if (messages == null || !messages.Any())
            {
                return;
            }

            ((List<string>)Messages).AddRange(messages);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            Messages.Add(string.Format("{0}: at {1} : {2} : {3}",
                            nameof(InvalidTransactionTypeException),
                            callerFilePath,
                            callerName,
                            lineNumber));
        }
    }
}
