namespace TriPos.Api.Exceptions
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using TriPos.Shared.Exceptions;

    [Serializable]
    public class RequestValidationException : TriPosException
    {
        /// <summary>
        /// This constant is shadowed by the constructor parameters of the same name; only the
        /// parameterless constructor uses it.
        /// </summary>
        private const string message = "Request Validation failed!";

        public IEnumerable<string> Messages { get; set; } = new List<string>();

        public RequestValidationException() : base(message)
        {
        }

        public RequestValidationException(string message) : base(message)
        {

        }

        public RequestValidationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructor to handle serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [ExcludeFromCodeCoverage]
        protected RequestValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// This is the constructor that appends the caller information as part of the message
        /// </summary>
        /// <param name="message">Message that is to be bubbles up to the exception</param>
        /// <param name="callerFilePath">Automatically applied by the compiler</param>
        /// <param name="callerName">Automatically applied by the compiler</param>
        /// <param name="lineNumber">Automatically applied by the compiler</param>
        public RequestValidationException(string message, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            ((List<string>)Messages).Add(message);
            // Runs even for a null or blank message, unlike the CardReadException version.
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// An IEnumerable overload is required because Messages is typed as IEnumerable, but the
        /// casts assume it is still the default List.
        /// </summary>
        public RequestValidationException(IEnumerable<string> messages, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // A null or empty sequence leaves Messages empty and records no caller entry.
            if (messages == null || !messages.Any())
            {
                return;
            }

            ((List<string>)Messages).AddRange(messages);
            // The caller entry is appended after every supplied message.
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// Entry format is "RequestValidationException:at {file}:{member}:{line}".
        /// </summary>
        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            ((List<string>)Messages).Add(string.Format("{0}:at {1}:{2}:{3}",
                nameof(RequestValidationException), callerFilePath, callerName, lineNumber));
        }
    }
}
